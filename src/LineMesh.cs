/*
 * Builds a flat mesh for a polyline. Each pair of consecutive points becomes one axis-aligned
 * rectangle, stretched along whichever axis the segment covers farther. GenerateMesh first
 * collects the rectangles as Quad bounds. It then writes four vertices and two triangles per
 * rectangle into the mesh of a new GameObject that uses the given material.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineMesh
{
	/// <summary>
	/// Axis-aligned bounds of one segment's rectangle in the x-y plane.
	/// </summary>
	public class Quad
	{
		public float xmin;
		public float xmax;
		public float ymin;
		public float ymax;
	}

	public static GameObject GenerateMesh(Vector3[] points, float width, Material material)
	{
		List<Quad> quads = new List<Quad>();
		for(int cont = 0; cont < points.Length - 1; cont++)
		{
			Vector3 p1 = points[cont];
			Vector3 p2 = points[cont + 1];
			float dx = p2.x - p1.x;
			float dy = p2.y - p1.y;
			Quad q = new Quad();
			// A segment counts as horizontal only when its x change is strictly larger, and a tie
			// counts as vertical. For example, p1 (0,0), p2 (10,2) and width 2 give x from -1 to
			// 11 and y from -1 to 1 around p1.y, so p2's y is ignored.
			if(Mathf.Abs(dx) > Mathf.Abs(dy))
			{
				if(p1.x < p2.x)
				{
					q.xmin = p1.x - width / 2.0f;
					q.xmax = p2.x + width / 2.0f;
				}
				else
				{
					q.xmin = p2.x - width / 2.0f;
					q.xmax = p1.x + width / 2.0f;
				}
				q.ymin = p1.y - width / 2.0f;
				q.ymax = p1.y + width / 2.0f;
			}
			else
			{
				if(p1.y < p2.y)
				{
					q.ymin = p1.y - width / 2.0f;
					q.ymax = p2.y + width / 2.0f;
				}
				else
				{
					q.ymin = p2.y - width / 2.0f;
					q.ymax = p1.y + width / 2.0f;
				}
				q.xmin = p1.x - width / 2.0f;
				q.xmax = p1.x + width / 2.0f;
			}
			quads.Add(q);
		}
		GameObject line = new GameObject("Line");
		MeshFilter fltr = line.AddComponent<MeshFilter>();
		MeshRenderer mr = line.AddComponent<MeshRenderer>();
		mr.material = material;
		Mesh meshInstance = fltr.mesh;
		// With fewer than two points there are no quads, so the mesh receives empty arrays.
		Vector3[] vertices = new Vector3[quads.Count * 4];
		Vector3[] normals = new Vector3[quads.Count * 4];
		Vector2[] uvs = new Vector2[quads.Count * 4];
		int[] triangles = new int[quads.Count * 6];
		for(int i = 0; i < quads.Count; i++)
		{
			// Every vertex sits at z -1 with normal -Vector3.forward. The UVs repeat world x and
			// y, so texture coordinates follow position instead of spanning 0 to 1 per quad.
			vertices[i * 4] = new Vector3(quads[i].xmin, quads[i].ymin, -1f);
			vertices[i * 4 + 1] = new Vector3(quads[i].xmax, quads[i].ymin, -1f);
			vertices[i * 4 + 2] = new Vector3(quads[i].xmax, quads[i].ymax, -1f);
			vertices[i * 4 + 3] = new Vector3(quads[i].xmin, quads[i].ymax, -1f);
			normals[i * 4] = -Vector3.forward;
			normals[i * 4 + 1] = -Vector3.forward;
			normals[i * 4 + 2] = -Vector3.forward;
			normals[i * 4 + 3] = -Vector3.forward;
			uvs[i * 4] = new Vector2(quads[i].xmin, quads[i].ymin);
			uvs[i * 4 + 1] = new Vector2(quads[i].xmax, quads[i].ymin);
			uvs[i * 4 + 2] = new Vector2(quads[i].xmax, quads[i].ymax);
			uvs[i * 4 + 3] = new Vector2(quads[i].xmin, quads[i].ymax);
			
			// Corners run bottom-left, bottom-right, top-right, top-left, so the triangles 0,2,1
			// and 0,3,2 wind clockwise as seen from negative z.
			triangles[i * 6 + 0] = i * 4 + 0;
			triangles[i * 6 + 1] = i * 4 + 2;
			triangles[i * 6 + 2] = i * 4 + 1;
			triangles[i * 6 + 3] = i * 4 + 0;
			triangles[i * 6 + 4] = i * 4 + 3;
			triangles[i * 6 + 5] = i * 4 + 2;
		}
		meshInstance.vertices = vertices;
		meshInstance.normals = normals;
		meshInstance.uv = uvs;
		meshInstance.triangles = triangles;
		return line;
	}
}
