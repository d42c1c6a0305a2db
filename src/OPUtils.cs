using UnityEngine;



/// <summary>
/// Componete con algunas funciones de utilería para el juego miniOperaciones
/// </summary>
public class OPUtils{
	/// <summary>
	/// Crea un rectangulo quad con el material recibido de acuerdo a los parámetros recibidos
	/// </summary>
	/// <returns>El game object con el rectangulo creado.</returns>
	/// <param name="name">Nombre del rectangulo.</param>
	/// <param name="width">Ancho del rectangulo.</param>
	/// <param name="height">Alto del rectangulo.</param>
	/// <param name="material">Material a mostrar en el rectangulo.</param>
	/// <param name="alignment">Posición del pivot del rectangulo</param>
	/// <param name="horRepeatCount">Número de veces que el material se repite en el eje x.</param>
	/// <param name="vertRepeatCount">Número de veces que el materila se repite en el eje y.</param>
	/// <param name="withCollider">Beleano de si se asigna o no el colliger del objeto.</param>
	public static GameObject CreateQuad(string name, float width, float height, Material material,
	                                    OPAlignment alignment = OPAlignment.MiddleCenter,
	                                    float horRepeatCount = 1f, float vertRepeatCount = 1f,
	                                    bool withCollider = false) {
		GameObject newObject = new GameObject(name);
		MeshFilter meshFilter = newObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = newObject.AddComponent<MeshRenderer>();
		meshRenderer.material = material;
		
		Mesh mesh = meshFilter.mesh;
		
		float x1 = 0f;
		float x2 = 0f;
		float y1 = 0f;
		float y2 = 0f;
		
		// X coordinates
		switch (alignment) {
		// With a left pivot the quad extends from 0 to width on x.
		case OPAlignment.TopLeft:
		case OPAlignment.MiddleLeft:
		case OPAlignment.BottomLeft:
			x2 = width;
			break;
		case OPAlignment.TopCenter:
		case OPAlignment.MiddleCenter:
		case OPAlignment.BottomCenter:
			x2 = width / 2f;
			x1 = -width / 2f;
			break;
		case OPAlignment.TopRight:
		case OPAlignment.MiddleRight:
		case OPAlignment.BottomRight:
			x1 = -width;
			break;
		}
		
		// Y coordinates
		switch (alignment) {
		case OPAlignment.TopLeft:
		case OPAlignment.TopCenter:
		case OPAlignment.TopRight:
			// With a top pivot the quad hangs below the origin; y1 stays 0 and y2 is negative.
			y2 = -height;
			break;
		case OPAlignment.MiddleLeft:
		case OPAlignment.MiddleCenter:
		case OPAlignment.MiddleRight:
			y1 = height / 2f;
			y2 = -height / 2f;
			break;
		case OPAlignment.BottomLeft:
		case OPAlignment.BottomCenter:
		case OPAlignment.BottomRight:
			y1 = height;
			break;
		}
		
		// Vertices run counterclockwise starting at the lower left corner, with y2 as the low edge
		// and y1 as the high edge.
		mesh.vertices = new Vector3[] {
			new Vector3(x1, y2, 0),
			new Vector3(x2, y2, 0),
			new Vector3(x2, y1, 0),
			new Vector3(x1, y1, 0),
		};
		mesh.normals = new Vector3[] {
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
			-Vector3.forward,
		};
		// UVs above 1 repeat the texture if the material uses a wrap mode that repeats.
		mesh.uv = new Vector2[] {
			new Vector2(0, 0),
			new Vector2(horRepeatCount, 0),
			new Vector2(horRepeatCount, vertRepeatCount),
			new Vector2(0, vertRepeatCount),
		};
		// The winding faces -z, matching the normals, so the quad is seen from a camera looking
		// toward +z.
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		
		if (withCollider) {
			// Colider is required to have UI
			MeshCollider collider = newObject.AddComponent<MeshCollider>();
			// The collider uses the same mesh, so clicks line up with the visible shape.
			collider.sharedMesh = mesh;
		}

		return newObject;
	}
}
