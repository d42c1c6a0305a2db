/*
 * Lets a tile be dragged with the mouse and dropped either onto a spot accepted by the placement
 * logic or back home. The tile moves AtEase -> Dragged on Select and follows the mouse in Drag.
 * Deselect then either settles it at the accepted spot or sets Returning, and FixedUpdate animates
 * it back until it is AtEase again. setPosition keeps the rest point and the drag-depth copy of it
 * in step. While the mini game is stopped, a tile in mid-drag or mid-return snaps to its rest
 * point.
 */
using UnityEngine;

public class F19TitleMovement : MonoBehaviour
{
    public float speed = 400;
    public int valueBlock = 0;
    public AudioClip win;
    public AudioClip lose;
    /// <summary>
    /// Current rest point, updated by setPosition; the tile snaps here when a return ends or the
    /// game stops.
    /// </summary>
    private Vector3 initialPosition;//Posicion original
    [System.NonSerialized]
    public MiniGameManagement miniGameManager = null;
    [System.NonSerialized]
    public F19TileState state = F19TileState.AtEase;
    /// <summary>
    /// Captured once in Start; a failed drop resets the rest point to it, so the tile goes home
    /// rather than to its last placed spot.
    /// </summary>
    private Vector3 originalPosition;
    private Vector3 draggedStartPosition;
    private Vector3 initialMousePosition;
    private Vector3 startingReturnPosition;
    private float totalTime;
    private float time;
    private Color startingColor;
    [System.NonSerialized]
    public int tileId;
    [System.NonSerialized]
    public F19PlacementLogic placementLogic = null;

    void Start()
    {
        originalPosition = transform.position;
        setPosition(transform.position);
        state = F19TileState.AtEase;
    }

    public void Select()//Metodo activado en el momento en que un cubo es "seleccionado"
    {
        if (placementLogic.IsShowing()) return;
        if (state != F19TileState.AtEase) return;
        // Lifts the tile to drag depth before the mouse is sampled, so Drag offsets from
        // draggedStartPosition.
        transform.position = draggedStartPosition;
        Camera camera = Camera.main;
        // Select and Drag project the mouse with the same z value, so their difference is a pure
        // drag offset.
        initialMousePosition =
            camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,
                                                  camera.transform.position.z + 5));
        state = F19TileState.Dragged;
    }

    public void Drag()//Metodo activado en el momento en que un cubo es "movido"
    {
        if (state != F19TileState.Dragged) return;

        Camera camera = Camera.main;
        Vector3 finalMousePosition =
            camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,
                                                  camera.transform.position.z + 5));
        // Example: the mouse moves from (1,2) to (3,5) in world space, so the tile sits at
        // draggedStartPosition + (2,3).
        Vector3 difpos = finalMousePosition - initialMousePosition;
        Vector3 finalpos = draggedStartPosition + difpos;
        transform.position = finalpos;
    }

    public void Deselect()//Metodo activado en el momento en que un cubo es "deseleccionado"
    {
        if (state != F19TileState.Dragged) return;

        Vector3 posbase = placementLogic.CanPlace(tileId, transform);
        // CanPlace signals "no valid spot" with the zero vector.
        if (posbase.magnitude != 0)
        {
            state = F19TileState.AtEase;
            // z goes to 0 and the accepted spot becomes the new rest point.
            transform.position = new Vector3(posbase.x, posbase.y, 0);
            setPosition(transform.position);
            audio.clip = win;
            audio.volume = 0.2f;
            audio.Play();

        }
        else
        {
            // The rest point is reset first, so draggedStartPosition below is already the home
            // position at drag depth.
            setPosition(originalPosition);
            audio.clip = lose;
            audio.volume = 0.2f;
            audio.Play();
            startingReturnPosition = transform.position;
            float totalDistance = (draggedStartPosition - startingReturnPosition).magnitude;
            // Example: 200 units back to home at speed 400 gives 0.5 s of travel.
            totalTime = totalDistance / speed;
            time = 0;
            state = F19TileState.Returning;
        }
    }

    void FixedUpdate()
    {
        // A stopped game cancels drags and returns by snapping to the rest point; settled and
        // assigned tiles are left alone.
        if (miniGameManager != null && miniGameManager.IsStopped())
        {
            if (state != F19TileState.AtEase && state != F19TileState.Asigned)
            {
                transform.position = initialPosition;
                state = F19TileState.AtEase;
            }

            return;
        }
        if (state != F19TileState.Returning) return;
        time += Time.deltaTime;
        // Example: 0.25 s into a 0.5 s return gives ratio 0.5, halfway back. A zero totalTime
        // gives infinity or NaN, neither below 1, so the tile snaps at once.
        float ratio = time / totalTime;
        if (ratio < 1)
        {
            transform.position = Vector3.Lerp(startingReturnPosition, draggedStartPosition, ratio);
        }
        else
        {
            // Ends at the rest point's own z rather than drag depth.
            transform.position = initialPosition;
            state = F19TileState.AtEase;
        }
    }

    void setPosition(Vector3 pos)
    {
        initialPosition = pos;
        // Same x and y as the rest point, at the depth used while dragging.
        draggedStartPosition = new Vector3(initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5);
    }
}
