/*
 * Builds mesh quads whose faces point to negative z, with the pivot set by an alignment.
 * CreateQuad makes a plain two-triangle quad with optional tiling. CreateExtendedQuad makes a
 * three-strip quad whose ends keep a fixed width while the centre stretches. Both can attach a
 * MeshCollider that shares the mesh, which is what lets the object receive mouse events.
 */
using UnityEngine;


public class MULUtils {
	// Creates a plane with the image used as background.
	public static GameObject CreateQuad( string name, float width, float height,
	                                    Material material,
	                                    MULAlignment alignment = MULAlignment.MiddleCenter,
	                                    float horRepeatCount = 1.0f,
	                                    float vertRepeatCount = 1.0f,
	                                    bool withCollider = false ) {
		
		// Create the new object and add the components to build a regular mesh with a material assigned to it.
		GameObject quad = new GameObject( name);
		MeshFilter meshFilter = quad.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = quad.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		
		// Set up the mesh and the vertices according to the alignment.
		Mesh mesh = meshFilter.mesh;
		
		// Bounds are relative to the origin: BottomRight with width 6 and height 2 gives x -6..0
		// and y 0..2, so the origin is the bottom-right corner.
		float left = 0.0f, right = 0.0f, top = 0.0f, bottom = 0.0f;
		
		switch( alignment ) {
		case MULAlignment.TopLeft: 
		case MULAlignment.MiddleLeft: 
		case MULAlignment.BottomLeft: 
			right = width;
			break;
		case MULAlignment.TopCenter: 
		case MULAlignment.MiddleCenter: 
		case MULAlignment.BottomCenter:
			right = width / 2.0f;
			left = -width / 2.0f;
			break;
		case MULAlignment.TopRight: 
		case MULAlignment.MiddleRight: 
		case MULAlignment.BottomRight:
			left = -width;
			break;
		}
		
		switch( alignment ) {
		case MULAlignment.TopLeft: 
		case MULAlignment.TopCenter: 
		case MULAlignment.TopRight: 
			bottom = -height;
			break;
		case MULAlignment.MiddleLeft: 
		case MULAlignment.MiddleCenter: 
		case MULAlignment.MiddleRight:
			top = height / 2.0f;
			bottom = -height / 2.0f;
			break;
		case MULAlignment.BottomLeft: 
		case MULAlignment.BottomCenter: 
		case MULAlignment.BottomRight:
			top = height;
			break;
		}
		
		mesh.vertices = new Vector3[] {
			new Vector3( left,  bottom, 0), new Vector3( right, bottom, 0), 
			new Vector3( right, top,    0), new Vector3( left,  top,    0) 
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
		};
		// Repeat counts above 1 tile the texture when its wrap mode is Repeat.
		mesh.uv = new Vector2[] { 
			new Vector2( 0,               0),                   new Vector2( horRepeatCount, 0), 
			new Vector2( horRepeatCount, vertRepeatCount),      new Vector2( 0,              vertRepeatCount) 
		};
		// Clockwise as seen from negative z, matching the normals, so the front face is on the
		// side the normals point to.
		mesh.triangles = new int[] {  
			0, 2, 1, 
			0, 3, 2 
		};
		
		if( withCollider ) {
			MeshCollider collider = quad.AddComponent<MeshCollider>();
			// The collider reuses the render mesh, so mouse hits match the drawn quad exactly.
			collider.sharedMesh = mesh;
		}
		return quad;
	}

	// Creates a plane split into two side borders and a stretched center.
	public static GameObject CreateExtendedQuad( string name, float width, float height,
	                                    Material material, float borderWidth, float borderProportion,
	                                    MULAlignment alignment = MULAlignment.MiddleCenter,
	                                    bool withCollider = false ) {
		
		// Create the new object and add the components to build a regular mesh with a material assigned to it.
		GameObject quad = new GameObject( name);
		MeshFilter meshFilter = quad.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = quad.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		
		// Set up the mesh and the vertices according to the alignment.
		Mesh mesh = meshFilter.mesh;
		
		float left = 0.0f, right = 0.0f, top = 0.0f, bottom = 0.0f;
		
		switch( alignment ) {
		case MULAlignment.TopLeft: 
		case MULAlignment.MiddleLeft: 
		case MULAlignment.BottomLeft: 
			right = width;
			break;
		case MULAlignment.TopCenter: 
		case MULAlignment.MiddleCenter: 
		case MULAlignment.BottomCenter:
			right = width / 2.0f;
			left = -width / 2.0f;
			break;
		case MULAlignment.TopRight: 
		case MULAlignment.MiddleRight: 
		case MULAlignment.BottomRight:
			left = -width;
			break;
		}
		
		switch( alignment ) {
		case MULAlignment.TopLeft: 
		case MULAlignment.TopCenter: 
		case MULAlignment.TopRight: 
			bottom = -height;
			break;
		case MULAlignment.MiddleLeft: 
		case MULAlignment.MiddleCenter: 
		case MULAlignment.MiddleRight:
			top = height / 2.0f;
			bottom = -height / 2.0f;
			break;
		case MULAlignment.BottomLeft: 
		case MULAlignment.BottomCenter: 
		case MULAlignment.BottomRight:
			top = height;
			break;
		}

		// Inner edges of the side strips, borderWidth in from each end; MiddleCenter with width 10
		// and borderWidth 1 puts x at -5, -4, 4 and 5.
		float borderLeft = left + borderWidth;
		float borderRight = right - borderWidth;
		
		// Vertices run along the bottom from left to right (0 to 3), then along the top from right
		// to left (4 to 7), so bottom vertex i sits below top vertex 7 - i.
		mesh.vertices = new Vector3[] {
			new Vector3( left,        bottom, 0), 
			new Vector3( borderLeft,  bottom, 0), new Vector3( borderRight, bottom, 0), 
			new Vector3( right,       bottom, 0), 
			new Vector3( right,       top,    0), 
			new Vector3( borderRight, top,    0), new Vector3( borderLeft,  top,    0), 
			new Vector3( left,        top,    0)
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
		};
		// borderProportion is the share of texture width each end strip shows, so the ends keep
		// their look as width changes and only the middle stretches; with 0.2 the left strip maps
		// u 0..0.2 and the centre u 0.2..0.8.
		mesh.uv = new Vector2[] { 
			new Vector2( 0, 0), 
			new Vector2( borderProportion, 0), new Vector2( 1.0f - borderProportion, 0), 
			new Vector2( 1, 0),                
			new Vector2( 1, 1), 
			new Vector2( 1.0f - borderProportion, 1), new Vector2( borderProportion, 1), 
			new Vector2( 0, 1)              
		};
		// Two triangles per strip: the left strip uses vertices 0,1,6,7, the middle 1,2,5,6 and
		// the right 2,3,4,5, all wound to match the normals.
		mesh.triangles = new int[] {  
			0, 6, 1, 0, 7, 6, 
			1, 5, 2, 1, 6, 5,
			2, 4, 3, 2, 5, 4
		};
		
		if( withCollider ) {
			MeshCollider collider = quad.AddComponent<MeshCollider>();
			collider.sharedMesh = mesh;
		}
		return quad;
	}

}
