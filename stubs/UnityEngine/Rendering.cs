// Stand-in for Unity's rendering and audio (UnityEngine): part of the plain Unity stand-in; nothing is drawn or heard, visibility is worked out from the main camera's view.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An image asset; art is blank here, so a sprite is only a named placeholder.</summary>
	public class Sprite : Object
	{
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public class Renderer : Component
	{
		public bool enabled = true;

		/// <summary>Enabled, on an active object, and inside Camera.main's orthographic view (grown by half the object's scale).</summary>
		public bool isVisible
		{
			get { return VisibleFrom(Camera.main); }
		}

		internal bool VisibleFrom(Camera cam)
		{
			if (cam == null || !enabled || !gameObject.activeInHierarchy)
				return false;
			Vector3 p = transform.position;
			Vector3 s = transform.lossyScale;
			Vector3 c = cam.transform.position;
			float halfH = cam.orthographicSize;
			float halfW = halfH * cam.aspect;
			return System.Math.Abs(p.x - c.x) <= halfW + System.Math.Abs(s.x) / 2f
				&& System.Math.Abs(p.y - c.y) <= halfH + System.Math.Abs(s.y) / 2f;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = new Color(1f, 1f, 1f, 1f);

		// Visibility as of the last frame (a renderer starts unseen).
		bool wasVisible;

		/// <summary>
		/// Called by the core once per frame after LateUpdate: each sprite on an active object whose
		/// visibility changed sends OnBecameVisible or OnBecameInvisible to its object's scripts.
		/// </summary>
		internal static void UpdateVisibility()
		{
			List<SpriteRenderer> changed = new List<SpriteRenderer>();
			Camera cam = Camera.main;
			foreach (SpriteRenderer r in UnityHost.FindAll<SpriteRenderer>())
			{
				if (r == null)
					continue;
				bool now = r.VisibleFrom(cam);
				if (now != r.wasVisible)
				{
					r.wasVisible = now;
					changed.Add(r);
				}
			}
			foreach (SpriteRenderer r in changed)
			{
				// An earlier message may have deactivated or destroyed it.
				if (r == null || !r.gameObject.activeInHierarchy)
					continue;
				r.gameObject.SendToScripts(r.wasVisible ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float aspect = 16f / 9f;

		// The last one found, kept while it still qualifies.
		static Camera cached;

		static Camera()
		{
			UnityHost.OnReset += () => cached = null;
		}

		/// <summary>The enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				if (IsMain(cached))
					return cached;
				cached = null;
				foreach (Camera c in UnityHost.FindAll<Camera>())
				{
					if (IsMain(c))
					{
						cached = c;
						break;
					}
				}
				return cached;
			}
		}

		static bool IsMain(Camera c)
		{
			return c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera";
		}

		/// <summary>The screen (pixels from the bottom left) mapped onto the orthographic view; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float halfH = orthographicSize;
			float halfW = halfH * aspect;
			float x = c.x + (position.x / Screen.width - 0.5f) * 2f * halfW;
			float y = c.y + (position.y / Screen.height - 0.5f) * 2f * halfH;
			return new Vector3(x, y, c.z + position.z);
		}

		/// <summary>A ray from the camera's plane at that screen point, looking along +z.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(p, new Vector3(0f, 0f, 1f));
		}
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Plays nothing: remembers each clip it was asked to play in played.</summary>
	public class AudioSource : Behaviour
	{
		public List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip)
		{
			played.Add(clip);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			played.Add(clip);
		}
	}

	public static class AudioListener
	{
		public static float volume = 1f;

		static AudioListener()
		{
			UnityHost.OnReset += () => volume = 1f;
		}
	}
}
