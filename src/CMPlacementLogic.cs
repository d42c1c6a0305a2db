/*
 * Connects dragged tiles to ClockMatch_Logic. Placement and showing queries go straight to
 * CMLogic, which must be set in code before any call. Added block transforms are kept so that a
 * value can later lock its block in place.
 */
using UnityEngine;

public class CMPlacementLogic : MonoBehaviour {


	[System.NonSerialized]
	public ClockMatch_Logic CMLogic;
	private Transform[] blocks = new Transform[0];

	public void AddBlock(Transform blockTransform)
	{
		Transform[] tmp = new Transform[blocks.Length + 1];
		for(int i = 0; i < blocks.Length; i++)
		{
			tmp[i] = blocks[i];
		}
		tmp[blocks.Length] = blockTransform;
		blocks = tmp;
	}

	public Vector3 CanPlace(int tileId, Transform tileTransform)
	{
		CMTitleMovement tileMovement = CMLogic.prefabs[tileId].GetComponent<CMTitleMovement>();
		return CMLogic.CanPlace(tileTransform, tileMovement.valueBlock);
	}

	public void ClearBlocks()
	{
		blocks = new Transform[0];
	}

	public bool IsShowing()
	{
		return CMLogic.IsShowing();
	}

	public void PlaceBlockDeprecated(int valueBlock)
	{
		Vector3 position = CMLogic.GetResultPosition(valueBlock);
		// The block for value v is blocks[v-1], so value 1 is the first block added.
		blocks[valueBlock-1].position = new Vector3(position.x, position.y, blocks[valueBlock-1].position.z);
		CMMouseDetection detection = blocks[valueBlock-1].GetComponentInChildren<CMMouseDetection>();
		detection.SetDetect(false);
		Renderer r = blocks[valueBlock-1].GetComponentInChildren<Renderer>();
		r.material.color = Color.gray;
	}
}
