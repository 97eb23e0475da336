using UnityEngine;

namespace DialogueEngine { 
	/// <summary>
	/// Init must run before Perform, since subclasses reach the canvas through dialog.
	/// </summary>
	public class Action {
		[System.NonSerialized]
		public Color color = new Color(0.8f, 0.8f, 0.8f, 1f);

		protected DialogTraverser dialog;

		public Action(){
		}

		public virtual void Init(DialogTraverser dialog){
			this.dialog = dialog;
		}

		/// <summary>
		/// By default the step finishes at once with result 0.
		/// </summary>
		public virtual void Perform(System.Action<int> onFinish){
			if (onFinish != null)
				onFinish (0);
		}

		public virtual string GetCharacterNeeded(){
			return "";
		}
		public virtual void OnClick(){ }

		public virtual string[] ExportData ()
		{
			return null;
		}

	}
}
