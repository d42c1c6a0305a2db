/*
 * Builds a single-sided rectangular mesh as a new GameObject with the given material, and
 * optionally adds a MeshCollider. The alignment chooses which point of the rectangle sits at the
 * local origin, and the repeat counts stretch the UVs so that the texture tiles.
 */
using UnityEngine;

public class COLUtils {

  public static GameObject CreateQuad(string name, 
                              float width, 
                              float height, 
                              Material material,
                              COLAlignment alignment = COLAlignment.MiddleCenter,
                              float horRepeatCount = 1f,
                              float vertRepeatCount = 1f,
                              bool withCollider = false) {
    GameObject o = new GameObject(name);
    MeshFilter filter = o.AddComponent<MeshFilter>();
    MeshRenderer renderer = o.AddComponent<MeshRenderer>();
    renderer.material = material;
    Mesh m = filter.mesh;

    float xLeft = 0;
    float xRight = 0;
    float yTop = 0;
    float yBottom = 0;
    // Horizontal extent: left alignment puts the origin on the left edge (0 to width), and right
    // alignment puts it on the right edge (−width to 0).
    switch (alignment) {
      case COLAlignment.TopLeft:
      case COLAlignment.MiddleLeft:
      case COLAlignment.BottomLeft:
        xRight = width;
        break;
      case COLAlignment.TopCenter:
      case COLAlignment.MiddleCenter:
      case COLAlignment.BottomCenter:
        xRight = width / 2;
        xLeft = -width / 2;
        break;
      case COLAlignment.TopRight:
      case COLAlignment.MiddleRight:
      case COLAlignment.BottomRight:
        xLeft = -width;
        break;
    }
    // Vertical extent: BottomCenter with width 10 and height 8 gives x from −5 to 5 and y from 0
    // to 8.
    switch (alignment) {
      case COLAlignment.TopLeft:
      case COLAlignment.TopCenter:
      case COLAlignment.TopRight:
        yBottom = -height;
        break;
      case COLAlignment.MiddleLeft:
      case COLAlignment.MiddleCenter:
      case COLAlignment.MiddleRight:
        yTop = height/2;
        yBottom = -height/2;
        break;
      case COLAlignment.BottomLeft:
      case COLAlignment.BottomCenter:
      case COLAlignment.BottomRight:
        yTop = height;
        break;
    }

    m.vertices = new Vector3[] {
      new Vector3(xLeft, yBottom, 0),
        new Vector3(xRight, yBottom, 0),
        new Vector3(xRight, yTop, 0),
        new Vector3(xLeft, yTop, 0)
    };
    m.normals = new Vector3[] {
      -Vector3.forward,
        -Vector3.forward,
        -Vector3.forward,
        -Vector3.forward
    };
    // UVs above 1 repeat the texture only when its wrap mode is set to repeat.
    m.uv = new Vector2[] {
      new Vector2(0, 0),
        new Vector2(horRepeatCount, 0),
        new Vector2(horRepeatCount, vertRepeatCount),
        new Vector2(0, vertRepeatCount)
    };
    // Two triangles share the diagonal from 0 to 2. Their winding and the −forward normals make
    // the face visible from −z.
    m.triangles = new int[] { 0, 2, 1, 0, 3, 2 };

    if (withCollider) {
      // The collider reuses the built mesh; COLPiece's mouse events rely on it, which is why
      // ColumnsLogic passes true here.
      MeshCollider collider = o.AddComponent<MeshCollider>();
      collider.sharedMesh = m;
    }

    return o;
  }
}
