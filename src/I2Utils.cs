/*
 * Builds a single-quad mesh object whose face points to negative z. The alignment places its
 * pivot, and the object can have optional texture tiling and a collider. Ralteza2Logic builds each
 * piece and result tile with it.
 */
using UnityEngine;

public class I2Utils {

	// Creates a plane with the image used as background.
	public static GameObject CreateQuad(string name, float width, float height, Material material,
	                                     I2Alignment alignment = I2Alignment.MiddleCenter, 
	                                     float horRepeatCount = 1.0f, float vertRepeatCount = 1.0f,
	                                     bool withCollider = false) {
		// Create the new object and add the components to build a regular mesh with a material assigned to it.
		GameObject quad = new GameObject(name);
		MeshFilter meshFilter = quad.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = quad.AddComponent<MeshRenderer>();
		meshRenderer.material = material;

		// Set up the mesh and the vertices according to the alignment.
		Mesh mesh = meshFilter.mesh;

		// Bounds are relative to the object's origin, and the two switches pick horizontal and
		// vertical placement separately. TopLeft with width 4 and height 2 gives x 0..4 and y
		// -2..0, which puts the origin at the top-left corner.
		float left = 0.0f, right = 0.0f, top = 0.0f, bottom = 0.0f;

		switch (alignment) {
		case I2Alignment.TopLeft:
		case I2Alignment.MiddleLeft:
		case I2Alignment.BottomLeft:
			right = width;
			break;
		case I2Alignment.TopCenter:
		case I2Alignment.MiddleCenter:
		case I2Alignment.BottomCenter:
			right = width / 2.0f;
			left = -width / 2.0f;
			break;
		case I2Alignment.TopRight:
		case I2Alignment.MiddleRight:
		case I2Alignment.BottomRight:
			left = -width;
			break;
		}

		switch (alignment) {
		case I2Alignment.TopLeft:
		case I2Alignment.TopCenter:
		case I2Alignment.TopRight:
			bottom = -height;
			break;
		case I2Alignment.MiddleLeft:
		case I2Alignment.MiddleCenter:
		case I2Alignment.MiddleRight:
			top = height / 2.0f;
			bottom = -height / 2.0f;
			break;
		case I2Alignment.BottomLeft:
		case I2Alignment.BottomCenter:
		case I2Alignment.BottomRight:
			top = height;
			break;
		}

		mesh.vertices = new Vector3[] {
			new Vector3(left,  bottom, 0), new Vector3(right, bottom, 0),
			new Vector3(right, top,    0), new Vector3(left,  top,    0)
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
		};
		// Coordinates above 1 repeat the texture across the face when its wrap mode is Repeat, so
		// horRepeatCount 3 shows it three times across.
		mesh.uv = new Vector2[] {
			new Vector2(0, 0),                   new Vector2(horRepeatCount, 0),
			new Vector2(horRepeatCount, vertRepeatCount), new Vector2(0, vertRepeatCount)
		};
		// Both triangles wind clockwise as seen from negative z, so the front face is on the side
		// the normals point to.
		mesh.triangles = new int[] {
			0, 2, 1,
			0, 3, 2
		};

		if (withCollider) {
			MeshCollider collider = quad.AddComponent<MeshCollider>();
			collider.sharedMesh = mesh;
		}
		return quad;
	}
}
