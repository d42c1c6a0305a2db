using UnityEngine;

// Places Vegetation tiles around the level
// The VegetationPlacer knows where the level area is;
// The Vegetation knows how many plants to generate

public class VegetationPlacer : MonoBehaviour
{
    public Vegetation vegetationPrefab;

    public float xSize = 100;
    public float zSize = 100;

    // How many tiles
    public int xCount = 10;
    public int zCount = 10;

    // How many particles each tile
    public int particleCount = 200;

	public void Start()
    {
        float xTileSize = xSize / xCount;
        float zTileSize = zSize / zCount;

        // x and z are the centres of the tiles, starting half a tile in from the lower corner.
        float x = (xTileSize - xSize) / 2f;
        for (int xIndex = 0; xIndex < xCount; xIndex++)
        {
            float z = (zTileSize - zSize) / 2f;
            for (int zIndex = 0; zIndex < zCount; zIndex++)
            {
                Vegetation vegetation = Instantiate(
                    vegetationPrefab,
                    transform.position + new Vector3(x, 0, z),
                    Quaternion.identity) as Vegetation;
                vegetation.xSize = xTileSize;
                vegetation.zSize = zTileSize;
                vegetation.count = particleCount;
                // Place runs on the new instance before its Awake may have set sunDir; shadow
                // results depend on Unity calling Awake inside Instantiate.
                vegetation.Place();

                z += zTileSize;
            }

            x += xTileSize;
        }
	}

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(
            transform.position, new Vector3(xSize, 1, zSize));
    }
}
