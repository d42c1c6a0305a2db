// Stand-in for the Unity engine: Input, which the host sets each frame (HOST), and the mouse
// messages that Unity sends to the collider or GUI texture under the pointer.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> held = new HashSet<string>();
		static HashSet<string> heldBefore = new HashSet<string>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseHeldBefore;
		static GameObject hovered, pressed;

		/// <summary>HOST: where the pointer is, in pixels from the bottom left of the Screen.</summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>HOST: an axis from -1 to 1; it keeps its value until set again.</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

		/// <summary>HOST: holds or releases a button.</summary>
		public static void SetButton(string buttonName, bool down)
		{
			if (down) {
				held.Add(buttonName);
			} else {
				held.Remove(buttonName);
			}
		}

		/// <summary>HOST: holds or releases the left mouse button.</summary>
		public static void SetMouseButton(bool down) { mouseHeld = down; }

		/// <summary>HOST: the key goes down in the next frame.</summary>
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return held.Contains(buttonName) && !heldBefore.Contains(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool anyKeyDown {
			get {
				if (keysDown.Count > 0 || (mouseHeld && !mouseHeldBefore)) {
					return true;
				}
				foreach (string b in held) {
					if (!heldBefore.Contains(b)) {
						return true;
					}
				}
				return false;
			}
		}

		internal static void Reset()
		{
			axes.Clear();
			held.Clear();
			heldBefore.Clear();
			keysDown.Clear();
			mouseHeld = mouseHeldBefore = false;
			hovered = pressed = null;
			mousePosition = Vector3.zero;
		}

		internal static void EndFrame()
		{
			heldBefore = new HashSet<string>(held);
			keysDown.Clear();
			mouseHeldBefore = mouseHeld;
		}

		/// <summary>
		/// OnMouseEnter/Exit as the pointer crosses an object, OnMouseDown on a press over it,
		/// OnMouseDrag while held and OnMouseUp on release, to the object that was pressed.
		/// </summary>
		internal static void SendMouseMessages()
		{
			GameObject hit = Pick();
			if (hit != hovered) {
				if (hovered) {
					hovered.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
				}
				if (hit) {
					hit.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
				}
				hovered = hit;
			}
			if (mouseHeld && !mouseHeldBefore) {
				pressed = hit;
				if (hit) {
					hit.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
				}
			} else if (mouseHeld && pressed) {
				pressed.SendMessage("OnMouseDrag", null, SendMessageOptions.DontRequireReceiver);
			}
			if (!mouseHeld && mouseHeldBefore) {
				if (pressed) {
					pressed.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
				}
				pressed = null;
			}
		}

		/// <summary>The GUI texture under the pointer, the nearest in front; else the collider that Camera.main's ray meets first.</summary>
		static GameObject Pick()
		{
			Camera cam = Camera.main;
			if (cam == null) {
				return null;
			}
			Vector3 vp = new Vector3(mousePosition.x / Screen.width, mousePosition.y / Screen.height, 0f);
			GUITexture top = null;
			foreach (GUITexture g in (GUITexture[])Object.FindObjectsOfType(typeof(GUITexture))) {
				Vector3 p = g.transform.position;
				Vector3 s = g.transform.lossyScale;
				if (g.enabled && Mathf.Abs(vp.x - p.x) <= Mathf.Abs(s.x) / 2f && Mathf.Abs(vp.y - p.y) <= Mathf.Abs(s.y) / 2f
					&& (top == null || p.z > top.transform.position.z)) {
					top = g;
				}
			}
			if (top != null) {
				return top.gameObject;
			}
			RaycastHit hit;
			Vector3 origin = cam.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, 0f));
			if (Physics.Cast(origin, cam.transform.TransformDirection(Vector3.forward), cam.farClipPlane, Physics.DefaultRaycastLayers, true, out hit)) {
				return hit.collider.gameObject;
			}
			return null;
		}
	}
}
