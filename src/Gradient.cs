/*
 * Recolors a UI element's mesh with a vertical gradient: ModifyMesh pulls the vertex stream,
 * ModifyVertices blends each vertex from bottomColor to topColor by its height, and the stream is
 * written back as triangles.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
	[SerializeField]
	public Color32 topColor = Color.white;
	[SerializeField]
	public Color32 bottomColor = Color.black;
	
	public Gradient()
	{}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}
		
		List<UIVertex> vertexList = new List<UIVertex> ();
		vh.GetUIVertexStream (vertexList);
		
		ModifyVertices (vertexList);
		vh.Clear();
		vh.AddUIVertexTriangleStream (vertexList);
	}
	
	public void ModifyVertices(List<UIVertex> vertexList)
	{
		if (!IsActive())
		{
			return;
		}
		
		var count = vertexList.Count;
		if (count == 0)
		{
			return;
		}
		
		float bottomY,topY;
		
		bottomY = vertexList[0].position.y;

		topY = vertexList[0].position.y;
		
		for (int i=1; i<count; i++)
		{
			float y = vertexList[i].position.y;

			if (y > topY)
			{
				topY = y;
			}
			else if (y < bottomY)
			{
				bottomY = y;
			}
		}
		
		// Span between the lowest and highest vertex; for y running from -50 to 50 it is 100, so a
		// vertex at y = 0 gets t = 0.5, halfway between the two colors.
		float uiElementHeight = topY - bottomY;

		for (int i=0; i<count; i++)
		{
			UIVertex uiVertex = vertexList[i];
			uiVertex.color = Color32.Lerp (bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
			vertexList[i] = uiVertex;
		}
	}
}
