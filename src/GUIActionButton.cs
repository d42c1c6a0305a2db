using UnityEngine;

/// <summary>
/// On-screen action button: grows from the zero scale ActionZone gives it to the prefab's scale,
/// and forwards a click to whatever delegate was assigned.
/// </summary>
public class GUIActionButton : MonoBehaviour {
	[System.NonSerialized]
	public ButtonClicked buttonClicked;
	
	public float growTime = 0.2f;
	
	private Transform thisTransform;
	private Vector3 scale;
	private float grown;
	
	/// <summary>
	/// Awake runs inside Instantiate, before ActionZone sets the scale to zero, so this keeps the
	/// prefab's scale.
	/// </summary>
	public void Awake () {
		thisTransform = transform;
		scale = thisTransform.localScale;
	}
	
	/// <summary>
	/// grown goes from 0 to 1 over growTime and is clamped there, so the button ends exactly at
	/// full size.
	/// </summary>
	public void Update () {
		grown = Mathf.Min(grown + Time.deltaTime / growTime, 1f);
		thisTransform.localScale = scale * grown;
	}
	
	/// <summary>
	/// Fires on release; buttonClicked must be set first or the call throws.
	/// </summary>
	public void OnMouseUp () {
		buttonClicked();
	}
}
