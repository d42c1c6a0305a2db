/*
 * Lets a sphere be dragged on the z = 0 plane while its SlidersMultiplication allows it. Hovering
 * tints the sphere. Dragging moves it by the pointer's world offset from the press, clamped to the
 * bounds the SlidersMultiplication reports. Releasing snaps it to the nearest grid point. Every
 * move is reported through SphereMoved. SetSlidersMultiplication must be called before any input
 * arrives, because every handler calls into it.
 */
using UnityEngine;

public class SMSphere : MonoBehaviour {
	// Configurable Variables
	public Color onColor;
	public Color offColor;
    // Private variables
	private Transform thisTransform;
	private Camera mainCamera;
	private Material material;
    private Vector3 mouseStart;
    private Vector3 sphereStart;
    private SlidersMultiplication sm;
	
	// Initializations
	public void Awake()
	{
		thisTransform = transform;
		mainCamera = Camera.main;
		MeshRenderer mesh = GetComponent<MeshRenderer>();
		// Reading .material gives this renderer its own material instance, so colour changes
		// affect only this sphere.
		material = mesh.material;
		material.color = offColor;
	}
	
    public void SetSlidersMultiplication(SlidersMultiplication sm)
    {
        this.sm = sm;
        // Reports the starting position at once, before any drag.
        sm.SphereMoved(thisTransform.position);
    }

	// input Events
	public void OnMouseEnter()
	{
        if (!sm.SphereEnabled()) { return; }
		material.color = onColor;
	}
		
	public void OnMouseExit()
	{
        if (!sm.SphereEnabled()) { return; }
		material.color = offColor;
	}
		
	public void OnMouseDown()
	{
        if (!sm.SphereEnabled()) { return; }
		mouseStart = GetMouseWorldPosition();
		sphereStart = thisTransform.position;
	}
	
	public void OnMouseUp()
	{
        if (!sm.SphereEnabled()) { return; }
        thisTransform.position = sm.NearestOnGrid(thisTransform.position);
        sm.SphereMoved(thisTransform.position);
        sm.SphereReleased();
	}
	
	public void OnMouseDrag()
	{
        if (!sm.SphereEnabled()) { return; }
        Vector3 newMousePos = GetMouseWorldPosition();
        // New position = press-time position + pointer movement; e.g. a sphere at (1,0) with the
        // pointer moved by (2,1) goes to (3,1) before clamping.
        Vector3 delta = newMousePos - mouseStart + sphereStart;
		thisTransform.position = new Vector3(
            Mathf.Clamp(delta.x, sm.SphereMinX(), sm.SphereMaxX()),
            Mathf.Clamp(delta.y, sm.SphereMinY(), sm.SphereMaxY()),
            0
        );
        sm.SphereMoved(thisTransform.position);

	}

	
	// Utility methods
	private Vector3 GetMouseWorldPosition()
	{
		Vector3 mousePosition = Input.mousePosition;
		mousePosition = mainCamera.ScreenToWorldPoint(mousePosition);
		// z is forced to 0 so pointer positions stay in the spheres' plane.
		mousePosition.z = 0;
		return mousePosition;
	}
	
}
