// Stand-in for the Unity engine: what draws, kept as plain data (nothing is drawn): renderers,
// materials, meshes, textures, texts, GUI elements, particles and the editor's gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool enabledFlag = true;
		internal Material sharedMat;
		[NonSerialized] bool ownsMaterial;
		[NonSerialized] internal bool visible;

		public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
		public bool castShadows = true;
		public bool receiveShadows = true;

		/// <summary>This renderer's own material: a shared one is copied on first use, as in Unity.</summary>
		public Material material {
			get {
				if (!ownsMaterial && sharedMat != null) {
					sharedMat = new Material(sharedMat);
					ownsMaterial = true;
				}
				return sharedMat;
			}
			set {
				sharedMat = value;
				ownsMaterial = true;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Projector : Behaviour { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Matrix4x4> matrices = new Dictionary<string, Matrix4x4>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		/// <summary>HOST: a blank material.</summary>
		public Material() { }

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			floats = new Dictionary<string, float>(source.floats);
			matrices = new Dictionary<string, Matrix4x4>(source.matrices);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetMatrix(string propertyName, Matrix4x4 matrix) { matrices[propertyName] = matrix; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }

		/// <summary>HOST: what the scripts set, for the host to read.</summary>
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public Matrix4x4 GetMatrix(string propertyName) { Matrix4x4 v; return matrices.TryGetValue(propertyName, out v) ? v : new Matrix4x4(); }
		public Texture GetTexture(string propertyName) { Texture v; return textures.TryGetValue(propertyName, out v) ? v : null; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
	}

	public class Texture : Object
	{
		internal int w, h;

		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			w = width;
			h = height;
		}
	}

	public class Mesh : Object
	{
		Vector3[] v = new Vector3[0];
		Vector2[] u = new Vector2[0];
		Vector3[] n = new Vector3[0];
		int[] t = new int[0];
		Color[] c = new Color[0];

		/// <summary>The arrays are copied in and out, as Unity does.</summary>
		public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])u.Clone(); } set { u = (Vector2[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])n.Clone(); } set { n = (Vector3[])value.Clone(); } }
		public int[] triangles { get { return (int[])t.Clone(); } set { t = (int[])value.Clone(); } }
		public Color[] colors { get { return (Color[])c.Clone(); } set { c = (Color[])value.Clone(); } }

		internal Vector3[] vertexArray { get { return v; } }
		internal int[] triangleArray { get { return t; } }
	}

	public class MeshFilter : Component
	{
		internal Mesh sharedMesh;
		[NonSerialized] bool ownsMesh;

		/// <summary>This filter's own mesh: a new one when there is none, a copy of a shared one on first use.</summary>
		public Mesh mesh {
			get {
				if (sharedMesh == null) {
					sharedMesh = new Mesh();
					ownsMesh = true;
				} else if (!ownsMesh) {
					Mesh copy = new Mesh();
					copy.vertices = sharedMesh.vertices;
					copy.uv = sharedMesh.uv;
					copy.normals = sharedMesh.normals;
					copy.triangles = sharedMesh.triangles;
					copy.colors = sharedMesh.colors;
					sharedMesh = copy;
					ownsMesh = true;
				}
				return sharedMesh;
			}
			set {
				sharedMesh = value;
				ownsMesh = true;
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class GUIElement : Behaviour { }

	/// <summary>A text drawn over the view at its transform's viewport position.</summary>
	public class GUIText : GUIElement
	{
		public string text = "";
	}

	/// <summary>A picture drawn over the view: centred on its transform's viewport position, its scale in viewport units.</summary>
	public class GUITexture : GUIElement { }

	public struct Particle
	{
		public Vector3 position;
		public float size;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		[NonSerialized] Particle[] live = new Particle[0];

		/// <summary>Copies in and out, as Unity does.</summary>
		public Particle[] particles { get { return (Particle[])live.Clone(); } set { live = (Particle[])value.Clone(); } }

		public void ClearParticles() { live = new Particle[0]; }

		/// <summary>Adds count particles at the emitter's position.</summary>
		public void Emit(int count)
		{
			Particle[] more = new Particle[live.Length + count];
			live.CopyTo(more, 0);
			for (int i = live.Length; i < more.Length; i++) {
				more[i].position = transform.position;
				more[i].size = 1f;
				more[i].color = Color.white;
			}
			live = more;
		}
	}

	/// <summary>The editor's drawing aids: nothing to draw outside the editor.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
