/*
 * Holds a list of LineRenderers and a list of point lists; nothing here fills or links them.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineRenderContainer : MonoBehaviour
{
	
	public List<LineRenderer> lineRenderers = new List<LineRenderer>();

	
	public List<List<Vector3>> points = new List<List<Vector3>>();
}
