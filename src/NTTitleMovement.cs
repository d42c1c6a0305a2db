/*
 * Moves a tile with the mouse through the AtEase, Dragged and Returning states and reports the
 * tile to mainLogic on every release. Start records the resting spot. Select snaps the tile there
 * at a z five units past the camera's z and stores the mouse's world point, and Drag then shifts
 * the tile by the mouse movement since Select. Releasing after a drag resets the stored spots to
 * the original position and enters Returning from the drop point.
 */
using UnityEngine;

public class NTTitleMovement : MonoBehaviour {

  public int valueBlock;
  public float speed = 400f;

  [System.NonSerialized]
  public MiniGameManagement miniGameManager;
  [System.NonSerialized]
  public NTTileState state;
  private Vector3 initialPosition;
  private Vector3 originalPosition;
  private Vector3 draggedStartPosition;
  private Vector3 initialMousePosition;
  private Vector3 startingReturnPosition;
  private Color startingColor;
  [System.NonSerialized]
  public int tileId;
  [System.NonSerialized]
  public NumberTwins_Logic mainLogic;

  void Start ()
  {
    originalPosition = transform.position;
    setPosition(transform.position);
    state = NTTileState.AtEase;
  }

  public void Select()
  {
    if (state != NTTileState.AtEase)
      return;

    transform.position = draggedStartPosition;

    //Get the current mouse position
    Camera cam = Camera.main;
    // Select and Drag convert the mouse with the same z, so the delta between them measures only
    // the mouse movement.
    Vector3 vec = new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.transform.position.z + 5f);
    initialMousePosition = cam.ScreenToWorldPoint(vec);

    state = NTTileState.Dragged;
  }

  public void Drag()
  {
    if (state != NTTileState.Dragged)
      return;

    Camera cam = Camera.main;
    Vector3 vec = new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.transform.position.z + 5f);
    Vector3 pos = cam.ScreenToWorldPoint(vec);
    Vector3 delta = pos - initialMousePosition;

    //Destination must be relative to the camera.
    Vector3 dest = draggedStartPosition + delta;

    transform.position = dest;

  }

  public void Deselect()
  {
      // Reports tileId before the state check, so a release counts even when no drag started.
      mainLogic.SelectElement(tileId);
    if (state != NTTileState.Dragged)
      return;

    Vector3 vec = new Vector3 (0,0,0);

    if (vec.magnitude != 0)
    {
      state = NTTileState.AtEase;
      transform.position = new Vector3(vec.x, vec.y, 0f);
      setPosition(transform.position);
      return;
    }
      
    setPosition(originalPosition);

    startingReturnPosition = transform.position;
    state = NTTileState.Returning;
  }

  /// <summary>
  /// Keeps the resting spot and a copy of it with the drag z, which is where Select moves the tile.
  /// </summary>
  private void setPosition(Vector3 pos)
  {
    initialPosition = pos;
    draggedStartPosition = new Vector3(initialPosition.x, initialPosition.y, Camera.main.transform.position.z + 5f);
  }

}
