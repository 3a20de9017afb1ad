// Stand-in for the game engine's API (UnityEngine): cameras, renderers, meshes, materials,
// textures, fonts, GUIText/GUITexture and TextMesh. Nothing is drawn: these keep their values and
// answer the geometry questions the game's scripts ask (projection, screen rects, bounds).
using System;

namespace UnityEngine
{
	// A perspective camera looking along its transform's forward (+z turned by its rotation),
	// covering the whole screen.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		float HalfHeight { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }

		// z of the result is the distance along the camera's forward.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight * l.z;
			if (Math.Abs(h) < 1e-12f) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(0.5f + 0.5f * l.x / (h * aspect), 0.5f + 0.5f * l.y / h, l.z);
		}

		// z of the input is the distance along the camera's forward.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight * v.z;
			var l = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
			return transform.position + transform.rotation * l;
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;

		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		// The art is blank: a unit cube at the object's world position, scaled by its world scale.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public bool updateWhenOffscreen;
		public Mesh sharedMesh;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Mesh : Object { }

	public class Shader : Object
	{
		public static void WarmupAllShaders() { }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		public Vector2 textureOffset, textureScale = new Vector2(1, 1);

		// Only the main texture's offset and scale are kept.
		public void SetTextureOffset(string property, Vector2 offset) { textureOffset = offset; }
		public void SetTextureScale(string property, Vector2 scale) { textureScale = scale; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	public class Font : Object { }

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
	}

	// GUIText and GUITexture: placed in viewport units by the transform's position, sized by its scale.
	public class GUIElement : Behaviour
	{
		public Color color = Color.white;

		// Pixels: centred on the transform's world position, world scale x,y times the screen size.
		public Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.lossyScale;
			float w = s.x * Screen.width, h = s.y * Screen.height;
			return new Rect(p.x * Screen.width - w / 2, p.y * Screen.height - h / 2, w, h);
		}
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
