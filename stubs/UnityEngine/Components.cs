// Stand-in for the Unity engine (not rebuilt here): physics, camera, GUI recording and the plain
// components the scripts use. Nothing is rendered or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { LayerMask m; m.value = value; return m; }
	}

	public class Collider : Component { }

	// An axis-aligned box around its object's position.
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		// The nearest live box on a layer in the mask; a ray that starts inside a box does not hit it.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			hitInfo.distance = float.PositiveInfinity;
			foreach (GameObject go in Host.Scene)
			{
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				// Rotation and scale are ignored here, unlike Unity, whose box colliders turn and
				// scale with their transform.
				Vector3 min = go.transform.position + box.center - box.size / 2f, max = min + box.size;
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int a = 0; a < 3; a++)
				{
					float o = ray.origin[a], d = ray.direction[a];
					if (Math.Abs(d) < 1e-9f)
					{
						if (o < min[a] || o > max[a])
							far = -1f;
						continue;
					}
					float t1 = (min[a] - o) / d, t2 = (max[a] - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near >= 0f && near <= far && near <= maxDistance && near < hitInfo.distance)
				{
					hitInfo.distance = near;
					hitInfo.point = ray.origin + ray.direction * near;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect { get { return Screen.width / (float)Screen.height; } }
		float Tan { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = (2f * position.x / Screen.width - 1f) * Tan * aspect, y = (2f * position.y / Screen.height - 1f) * Tan;
			// The ray starts at the camera's position, whereas Unity's ScreenPointToRay starts on
			// the near clip plane.
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((p.x / p.z / (Tan * aspect) + 1f) / 2f * Screen.width, (p.y / p.z / Tan + 1f) / 2f * Screen.height, p.z);
		}
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class Texture : Object { }

	// A named blank placeholder.
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}

	// One GUI call of the frame: its kind, its rect under GUI.matrix and its text or texture name.
	public struct GUIRecord
	{
		public string Kind, Text;
		public Rect Rect;
		public override string ToString() { return Kind + " " + Rect + " " + Text; }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static List<GUIRecord> Drawn = new List<GUIRecord>();

		public static void Box(Rect position, string text) { Record("Box", position, text); }
		/// <summary>
		/// The style is ignored here, whereas Unity draws the label with the style's alignment,
		/// font size and colour.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }
		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("Texture", position, image == null ? "null" : image.name); }

		static void Record(string kind, Rect r, string text)
		{
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f)), b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
			Drawn.Add(new GUIRecord { Kind = kind, Text = text, Rect = new Rect(a.x, a.y, b.x - a.x, b.y - a.y) });
		}
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	// Clips are named by the host; the indexer gives null for a clip the animation lacks.
	public class Animation : Behaviour
	{
		public List<string> Clips = new List<string>();
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		public AnimationState this[string clip]
		{
			get
			{
				if (!Clips.Contains(clip))
					return null;
				if (!states.ContainsKey(clip))
					states[clip] = new AnimationState();
				return states[clip];
			}
		}

		public bool Play(string clip)
		{
			if (!Clips.Contains(clip))
				return false;
			playing = clip;
			return true;
		}

		/// <summary>
		/// A clip counts as playing until another one is played, whereas Unity stops reporting a
		/// non-looping clip once it ends.
		/// </summary>
		public bool IsPlaying(string clip) { return playing == clip; }
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Does nothing in this stub, whereas Unity's Clear removes all the system's particles.
		/// </summary>
		public void Clear() { }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}
}
