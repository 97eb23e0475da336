// Stand-in for the community UI effect ModifiedShadow (library not available): a UI.Shadow whose mesh
// pass hands the vertex list to ModifyVertices, for subclasses (such as CircleOutline) to rewrite.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModifiedShadow : Shadow
{
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
			return;
		List<UIVertex> verts = new List<UIVertex>();
		vh.GetUIVertexStream(verts);
		ModifyVertices(verts);
		vh.Clear();
		vh.AddUIVertexTriangleStream(verts);
	}

	public virtual void ModifyVertices(List<UIVertex> verts)
	{
	}
}
