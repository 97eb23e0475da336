// Stand-in for Unity's UnityEngine.Material (engine not available): a shader and its property values kept in a
// dictionary (nothing is drawn). A blank placeholder uses the "Standard" shader.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Shader shader { get; set; }

		/// <summary>For Resources.Load's blank placeholder.</summary>
		public Material() : this(Shader.Find("Standard")) { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		/// <summary>A copy with the same shader and property values.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			values = new Dictionary<string, object>(source.values);
		}

		/// <summary>The "_Color" property; white until set, as the default of Unity's shaders.</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }

		T Get<T>(string name, T unset)
		{
			object value;
			return values.TryGetValue(name, out value) ? (T)value : unset;
		}
	}
}
