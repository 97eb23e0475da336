// Stand-in for Unity's UnityEngine.Renderer (engine not available): nothing is drawn; it keeps its materials and
// sorting. As in Unity, reading `material`/`materials` first swaps the shared materials for copies owned by this
// renderer (a blank material when it has none), `sharedMaterials` reads them without copying, and assigning
// `material` uses what is given.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		bool instanced;

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }

		public Material material
		{
			get { return materials[0]; }
			set { shared = new[] { value }; instanced = true; }
		}

		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					if (shared.Length == 0) shared = new[] { new Material() };
					shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
		}

		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } }
	}
}
