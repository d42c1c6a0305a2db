using UnityEngine;

public class TCUtils {
    /// <summary>
    /// Create a new quad with the specified parameters.
    /// ‘name’ specifies the game object name; 'width' and 'height' define the shape;
    /// 'material' and the optional 'alignment' specifies the material to use, and where is the width/height measured from;
    /// 'horRepeatCount' and 'vertRepeatCount' specify how many times the material is repeated;
    /// and 'withCollider' determines if the gameObject is to be given a MeshCollider component.
    /// </summary>
    public static GameObject CreateQuad(string name, float width, float height, Material material, TCAlignment alignment = TCAlignment.MiddleCenter, float horRepeatCount = 1, float vertRepeatCount = 1, bool withCollider = false) {
        // The MeshFilter and MeshRenderer are added before the mesh is read, so meshFilter.mesh
        // yields a fresh per-object mesh to fill in.
        GameObject gO = new GameObject(name);
        MeshFilter meshFilter = gO.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gO.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
        
        Mesh mesh = meshFilter.mesh;
        
        float left = 0;
        float right = 0;
        float top = 0;
        float bottom = 0;
        // Horizontal extent from the alignment: left-aligned quads span 0..width, centred ones
        // -width/2..width/2 and right-aligned ones -width..0, so the pivot sits at the named edge.
        switch(alignment) {
            case TCAlignment.TopLeft:
            case TCAlignment.MiddleLeft:
            case TCAlignment.BottomLeft:
                right = width;
                break;
            case TCAlignment.TopCenter:
            case TCAlignment.MiddleCenter:
            case TCAlignment.BottomCenter:
                right = width / 2;
                left = -width / 2;
                break;
            case TCAlignment.TopRight:
            case TCAlignment.MiddleRight:
            case TCAlignment.BottomRight:
                left = -width;
                break;
        }    
        // Vertical extent follows the same rule: top-aligned quads hang below the pivot and
        // bottom-aligned ones rise above it.
        switch(alignment) {
            case TCAlignment.TopLeft:
            case TCAlignment.TopCenter:
            case TCAlignment.TopRight:
                bottom = -height;
                break;
            case TCAlignment.MiddleLeft:
            case TCAlignment.MiddleCenter:
            case TCAlignment.MiddleRight:
                top = height/2;
                bottom = -height / 2;
                break;
            case TCAlignment.BottomLeft:
            case TCAlignment.BottomCenter:
            case TCAlignment.BottomRight:
                top = height;
                break;
        }   

        // Vertices run counter-clockwise from bottom-left; the uv and triangle arrays index this
        // order, so the three must change together.
        mesh.vertices = new Vector3[] {
            new Vector3(left, bottom, 0),
            new Vector3(right, bottom, 0),
            new Vector3(right, top, 0),
            new Vector3(left, top, 0)
        };
        
        // All normals face -Z, toward a camera looking down +Z.
        mesh.normals = new Vector3[] {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward
        };
        // UVs above 1 tile the texture; horRepeatCount 3 repeats it three times across, which
        // needs the texture's wrap mode set to repeat.
        mesh.uv = new Vector2[] {
            new Vector2 (0, 0),
            new Vector2 (horRepeatCount, 0),
            new Vector2 (horRepeatCount, vertRepeatCount),
            new Vector2 (0, vertRepeatCount)        
        };
        // Winding 0-2-1 and 0-3-2 is clockwise seen from -Z, the side Unity renders, so the quad
        // shows toward the camera.
        mesh.triangles = new int[] {
            0, 2, 1,
            0, 3, 2
        };
        
        // The collider shares the same mesh, so clicks and raycasts hit exactly the drawn shape.
        if (withCollider) {
            MeshCollider collider = gO.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
        }
        
        return gO;
    }
    
    /// <summary>
    /// Create an extended quad, that is, a simple quad with an horitzontal extention (eg to expand any horizontal dimension in a 9-slice). 
    /// ‘name’ specifies the game object name; 'width' and 'height' define the shape;'material' and the optional 'alignment' specifies the material to use, and where is the width/height measured from;
    /// 'borderWidth' and 'borderProportion' define the extent (in world and image proportion resp.) of the extension;
    /// and 'withCollider' determines if the gameObject is to be given a MeshCollider component.
    /// </summary>
    public static GameObject CreateExtendedQuad(string name, float width, float height, Material material, float borderWidth, float borderProportion, TCAlignment alignment = TCAlignment.MiddleCenter, bool withCollider = false) {
        GameObject gO = new GameObject(name);
        MeshFilter meshFilter = gO.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = gO.AddComponent<MeshRenderer>();
        meshRenderer.material = material;
        
        Mesh mesh = meshFilter.mesh;
        
        float left = 0;
        float right = 0;
        float top = 0;
        float bottom = 0;
        // Same alignment rules as CreateQuad.
        switch(alignment) {
            case TCAlignment.TopLeft:
            case TCAlignment.MiddleLeft:
            case TCAlignment.BottomLeft:
                right = width;
                break;
            case TCAlignment.TopCenter:
            case TCAlignment.MiddleCenter:
            case TCAlignment.BottomCenter:
                right = width / 2;
                left = -width / 2;
                break;
            case TCAlignment.TopRight:
            case TCAlignment.MiddleRight:
            case TCAlignment.BottomRight:
                left = -width;
                break;
        }    
        switch(alignment) {
            case TCAlignment.TopLeft:
            case TCAlignment.TopCenter:
            case TCAlignment.TopRight:
                bottom = -height;
                break;
            case TCAlignment.MiddleLeft:
            case TCAlignment.MiddleCenter:
            case TCAlignment.MiddleRight:
                top = height/2;
                bottom = -height / 2;
                break;
            case TCAlignment.BottomLeft:
            case TCAlignment.BottomCenter:
            case TCAlignment.BottomRight:
                top = height;
                break;
        }    
        
        // Inner seams sit borderWidth in from each edge; if 2*borderWidth exceeds width they cross
        // and the middle strip flips.
        float borderLeft = left + borderWidth;
        float borderRight = right - borderWidth;
                
        // Bottom row runs left to right and the top row right to left, so vertex 7 sits above 0, 6
        // above 1, 5 above 2 and 4 above 3.
        mesh.vertices = new Vector3[] {
            new Vector3(left, bottom, 0),
            new Vector3(borderLeft, bottom, 0),
            new Vector3(borderRight, bottom, 0),
            new Vector3(right, bottom, 0),
            
            new Vector3(right, top, 0),
            new Vector3(borderRight, top, 0),
            new Vector3(borderLeft, top, 0),
            new Vector3(left, top, 0)
        };
        
        mesh.normals = new Vector3[] {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward
        };
        // The borders keep a fixed texture share (borderProportion) while only the middle strip
        // stretches with width, as in one row of a 9-slice.
        mesh.uv = new Vector2[] {
            new Vector2 (0, 0),
            new Vector2 (borderProportion, 0),
            new Vector2 (1 - borderProportion, 0),
            new Vector2 (1, 0),
            
            new Vector2 (1, 1),
            new Vector2 (1 - borderProportion, 1),
            new Vector2 (borderProportion, 1),
            new Vector2 (0, 1)       
        };
        // Three quads of two triangles each: left border, stretched middle and right border, all
        // with the same clockwise winding.
        mesh.triangles = new int[] {
            0, 6, 1,
            0, 7, 6,
            1, 5, 2,
            1, 6, 5,
            2, 4, 3,
            2, 5, 4
        };
        
        if (withCollider) {
            MeshCollider collider = gO.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
        }
        
        return gO;
    }
}
