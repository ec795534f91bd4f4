// Stand-in for the curve line renderer (CurveLineRenderer): it keeps its width and vertices and
// draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class CurveLineRenderer : MonoBehaviour
{
	public float width;
	public List<Vector3> vertices = new List<Vector3>();

	public void Invalidate()
	{
	}
}
