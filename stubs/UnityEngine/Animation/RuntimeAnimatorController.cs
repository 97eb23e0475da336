// Stand-in for Unity's UnityEngine.RuntimeAnimatorController (engine not available): an animator controller read
// from a JSON file under Resources/Animators/ named after the controller: its default state and its transitions
// (from a state or "Any", on a trigger or a bool's value, to a state), the states that switch the object off, and
// the animation events of a state's clip (state -> the names of the methods called on the object's components
// when the state is entered). A controller without a file, and an Animator without a controller, use
// Resources/Animators/Default.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		internal class Transition
		{
			public string from;
			public string trigger;
			[JsonProperty("bool")] public string boolName;
			public bool value;
			public string to;
		}

		internal class Data
		{
			public string defaultState;
			public List<Transition> transitions = new List<Transition>();
			/// <summary>States whose clip ends by switching the GameObject off.</summary>
			public List<string> inactive = new List<string>();
			public Dictionary<string, List<string>> events = new Dictionary<string, List<string>>();
		}

		static readonly Dictionary<string, Data> loaded = new Dictionary<string, Data>();

		internal Data data { get { return Load(name); } }

		internal static Data Load(string controllerName)
		{
			string path = string.IsNullOrEmpty(controllerName) ? "Animators/Default"
				: controllerName.Contains("/") ? controllerName : "Animators/" + controllerName;
			Data data;
			if (loaded.TryGetValue(path, out data)) return data;
			var file = Resources.Load<TextAsset>(path);
			if (file == null || string.IsNullOrEmpty(file.text))
			{
				if (path == "Animators/Default")
				{
					Debug.LogError("Animator controller Resources/Animators/Default is missing");
					data = new Data { defaultState = "Shown" };
				}
				else data = Load(null);
			}
			else data = JsonConvert.DeserializeObject<Data>(file.text);
			loaded[path] = data;
			return data;
		}
	}
}
