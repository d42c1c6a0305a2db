// Stand-in for the Unity engine: Camera and Screen. A camera here is an orthographic view centred
// on its position and looking along its forward axis, so the mappings between screen, viewport and
// world points are exact inverses of each other; OnBecameVisible/OnBecameInvisible follow it.
using UnityEngine;

namespace UnityEngine
{
	/// <summary>HOST: the size of the player's window in pixels.</summary>
	public static class Screen
	{
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
	}

	public class Camera : Behaviour
	{
		/// <summary>HOST: half the height of the view, in world units.</summary>
		public float orthographicSize = 5f;
		/// <summary>The depths that the view covers.</summary>
		internal float nearClipPlane = 0.3f;
		internal float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		/// <summary>The enabled camera tagged "MainCamera", else the first enabled camera.</summary>
		public static Camera main {
			get {
				Camera first = null;
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera))) {
					if (!c.enabled) {
						continue;
					}
					if (c.gameObject.tag == "MainCamera") {
						return c;
					}
					if (first == null) {
						first = c;
					}
				}
				return first;
			}
		}

		float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>x and y in pixels; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		/// <summary>x and y from 0 to 1 across the view; z is the distance in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			return transform.position
				+ r * Vector3.right * ((position.x - 0.5f) * 2f * orthographicSize * aspect)
				+ r * Vector3.up * ((position.y - 0.5f) * 2f * orthographicSize)
				+ r * Vector3.forward * position.z;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Quaternion r = transform.rotation;
			Vector3 d = position - transform.position;
			return new Vector3(
				Vector3.Dot(d, r * Vector3.right) / (2f * orthographicSize * aspect) + 0.5f,
				Vector3.Dot(d, r * Vector3.up) / (2f * orthographicSize) + 0.5f,
				Vector3.Dot(d, r * Vector3.forward));
		}

		/// <summary>HOST: where a world point shows, in pixels, so the host can point the mouse at it.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		/// <summary>Sends OnBecameVisible/OnBecameInvisible when a renderer enters or leaves the main camera's view.</summary>
		internal static void UpdateVisibility()
		{
			Camera cam = main;
			foreach (Renderer r in (Renderer[])FindObjectsOfType(typeof(Renderer))) {
				bool visible = false;
				if (cam != null && r.enabled) {
					Vector3 v = cam.WorldToViewportPoint(r.transform.position);
					visible = v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f && v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane;
				}
				if (visible != r.visible) {
					r.visible = visible;
					r.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
