/*
 * Keeps the block transforms and passes placement checks and result positions to From1To9_Logic.
 * PlaceBlock moves a block to its result spot and freezes it there.
 */
using UnityEngine;

public class F19PlacementLogic : MonoBehaviour
{
    [System.NonSerialized]
    public From1To9_Logic f19Logic = null;
    private Transform[] blocks = new Transform[0];

    /// <summary>
    /// Grows the array by one on each call. PlaceBlock indexes blocks as valueBlock - 1, so the
    /// block for value v must be the v-th one added.
    /// </summary>
    public void AddBlock(Transform blockTransform)
    {
        Transform[] aux = new Transform[blocks.Length + 1];
        for (int i = 0; i < blocks.Length; i++)
        {
            aux[i] = blocks[i];
        }
        aux[blocks.Length] = blockTransform;
        blocks = aux;
    }
    public Vector3 CanPlace(int tileId, Transform tileTransform)
    {
        // The value comes from the prefab chosen by tileId, not from the dragged tile's own
        // component.
        F19TitleMovement tileMovement = f19Logic.prefabs[tileId].GetComponent<F19TitleMovement>();
        return f19Logic.CanPlace(tileTransform, tileMovement.valueBlock);
    }

    public void ClearBlocks()
    {
        blocks = new Transform[0];
    }

    public bool IsShowing()
    {
        return f19Logic.IsShowing();
    }

    public void PlaceBlock(int valueBlock)
    {
        Vector3 pos = f19Logic.GetResultPosition(valueBlock);
        // Keeps the block's current z, so only x and y move.
        blocks[valueBlock - 1].position = new Vector3(pos.x, pos.y, blocks[valueBlock - 1].position.z);
        F19MouseDetection detection = blocks[valueBlock - 1].GetComponentInChildren<F19MouseDetection>();
        // Turning detection off and graying the material leave the placed block inert and mark it
        // as done.
        detection.SetDetect(false);
        Renderer rend = blocks[valueBlock - 1].GetComponentInChildren<Renderer>();
        rend.material.color=Color.gray;
    }
}
