// Stand-in for Unity's UnityEngine.Shader (engine not available): a shader known by its name, and the global
// shader properties kept as values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();

		/// <summary>Any name is found: there are no shader files to miss.</summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}

		public static void SetGlobalFloat(string name, float value)
		{
			globalFloats[name] = value;
		}

		public static float GetGlobalFloat(string name)
		{
			float value;
			return globalFloats.TryGetValue(name, out value) ? value : 0f;
		}

		/// <summary>Nothing to compile.</summary>
		public static void WarmupAllShaders()
		{
		}
	}
}
