using Common.Managers.States.UI;
using UnityEngine;


namespace Common.Managers.States
{
	/// <summary>
	/// A state with a UI: StartState creates the UI object and finds its connector T on the root,
	/// freezing hides it (unless hideUiOnPause is false), unfreezing shows it again, and
	/// FinishState destroys it.
	/// </summary>
	public class UIConnectedState<T> : State where T : UIConnector
	{
		public GameObject uiPrefab;
		public string uiPrefabResource;

		protected T connector;
		protected GameObject instantiatedPrefab;

		protected virtual bool hideUiOnPause => true;

		public override void StartState( StartParameter startParameter )
		{
			instantiatedPrefab = CreateConnector();
			if( instantiatedPrefab == null )
			{
				Debug.LogError( GetType().Name + ": no UI prefab to create (uiPrefabResource \"" + uiPrefabResource + "\")" );
				return;
			}

			connector = instantiatedPrefab.GetComponent<T>();
			InitConnector();
		}

		public override void UpdateState()
		{
		}

		public override void FreezeState()
		{
			if( hideUiOnPause && instantiatedPrefab != null )
			{
				instantiatedPrefab.SetActive( false );
			}
		}

		public override void UnfreezeState()
		{
			if( hideUiOnPause && instantiatedPrefab != null )
			{
				instantiatedPrefab.SetActive( true );
			}
		}

		public override void FinishState()
		{
			if( instantiatedPrefab != null )
			{
				Destroy( instantiatedPrefab );
			}
			instantiatedPrefab = null;
		}

		/// <summary>
		/// Creates the UI object: an instance of uiPrefab, loaded from uiPrefabResource when unset.
		/// </summary>
		protected virtual GameObject CreateConnector()
		{
			if( uiPrefab == null )
			{
				uiPrefab = Resources.Load<GameObject>( uiPrefabResource );
			}
			if( uiPrefab == null )
			{
				return null;
			}

			return Instantiate( uiPrefab );
		}

		/// <summary>
		/// Runs once the UI object exists, before the subclass's own start code.
		/// </summary>
		protected virtual void InitConnector()
		{
		}
	}
}
