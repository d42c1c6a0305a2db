/*
 * Scatters count plant particles over an xSize by zSize tile centred on this object and drops each
 * onto the ground layer below. Particles that fail a check keep size 0 and stay invisible. A point
 * is rejected on slopes steeper than normal allows, under a noVegetation collider, or on a
 * MeshCollider whose vertex colours are absent or not white at the hit. Kept plants are tinted
 * shadowColor or lightColor by a ray toward the object named Sun, which Awake needs to find.
 */
using UnityEngine;

// A single tile with a group of plant life.
// Add a VegetationPlacer to the scene to generate the tiles.

public class Vegetation : MonoBehaviour
{
    public float xSize = 10;
    public float zSize = 10;
    public int count = 50;
    public float size = 0.3f;
    /// <summary>
    /// Minimum y of the ground normal; 0.9 allows slopes up to about 26 degrees.
    /// </summary>
    public float normal = 0.9f;
    public LayerMask shadowCasters;
    public LayerMask ground;
    public LayerMask noVegetation;
    public Color lightColor = new Color(1f, 1f, 1f, 1f);
    public Color shadowColor = new Color(0.4f, 0.4f, 0.4f, 1f);

    private Vector3 sunDir;

    public void Awake()
    {
        GameObject sun = GameObject.Find("Sun");
        // Points opposite the Sun's forward axis, so rays cast along it head back toward the
        // light.
        sunDir = sun.transform.TransformDirection(-Vector3.forward);
    }

    public void Place()
    {
        particleEmitter.ClearParticles();
        particleEmitter.Emit(count);
        Particle[] particles = particleEmitter.particles;
        for (int i = 0; i < count; i++)
        {
            // Random.Range takes float bounds here, so dx spans -5 to 5 for a 10-unit tile.
            float dx = Random.Range(0, xSize) - xSize / 2;
            float dz = Random.Range(0, zSize) - zSize / 2;
            Vector3 point = transform.position + new Vector3(dx, 0, dz);

            particles[i].size = 0;

            RaycastHit hitInfo;
            // Casts down from the tile origin's height, so ground must lie below the tile.
            bool hit = Physics.Raycast(
                point,
                -Vector3.up,
                out hitInfo,
                Mathf.Infinity,
                ground.value);
            if (hit)
            {
                if (hitInfo.normal.y < normal)
                {
                    continue;
                }

                RaycastHit obstacleInfo;
                // Limited to the ground hit distance, so only noVegetation colliders between the
                // point and the ground block a plant.
                bool obstacleHit = Physics.Raycast(
                    point,
                    -Vector3.up,
                    out obstacleInfo,
                    hitInfo.distance,
                    noVegetation.value);
                if (obstacleHit)
                {
                    continue;
                }

                MeshCollider collider = hitInfo.collider as MeshCollider;
                if (collider)
                {
                    Mesh mesh = collider.sharedMesh;
                    Color[] colors = mesh.colors;
                    if (colors.Length == 0)
                    {
                        continue;
                    }
                    int[] triangles = mesh.triangles;
                    
                    Color c0 = colors[triangles[hitInfo.triangleIndex * 3]];
                    Color c1 = colors[triangles[hitInfo.triangleIndex * 3 + 1]];
                    Color c2 = colors[triangles[hitInfo.triangleIndex * 3 + 2]];
                    Vector3 b = hitInfo.barycentricCoordinate;
                    // Interpolates the triangle's vertex colours at the hit using barycentric
                    // weights.
                    Color blended = c0 * b.x + c1 * b.y + c2 * b.z;

                    if (blended != Color.white)
                    {
                        continue;
                    }
                }

                particles[i].position =
                    hitInfo.point + Vector3.up * size / 2f;
                particles[i].size = size;

                if (Physics.Raycast(
                    hitInfo.point,
                    sunDir,
                    Mathf.Infinity,
                    shadowCasters.value))
                {
                    particles[i].color = shadowColor;
                }
                else
                {
                    particles[i].color = lightColor;
                }
            }
        }
        // The edited particles reach the emitter only when the array is assigned back.
        particleEmitter.particles = particles;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(
            transform.position, new Vector3(xSize, 1, zSize));
    }
}
