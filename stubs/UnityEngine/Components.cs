// Stand-in for the Unity engine's built-in components and assets that the scripts touch:
// plain holders of their fields. Nothing is drawn, no sound is played and no physics is
// simulated (the host delivers OnTriggerEnter2D and OnCollisionEnter2D itself).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public int positionCount;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public struct AnimatorStateInfo
	{
		internal int hash;
		internal float time;
		public int fullPathHash { get { return hash; } }
		public int shortNameHash { get { return hash; } }
		public float normalizedTime { get { return time; } }
		public bool IsName(string name) { return hash == Animator.StringToHash(name); }
	}

	/// <summary>No animation controller exists, so the state changes only on Play; triggers and
	/// parameters are recorded.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public readonly List<string> Triggers = new List<string>();
		public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
		int state;
		float stateTime;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}
		public void SetTrigger(string name) { Triggers.Add(name); }
		public void SetTrigger(int id) { Triggers.Add(id.ToString()); }
		public void SetFloat(string name, float value) { Floats[name] = value; }
		public void Play(string stateName) { Play(StringToHash(stateName), 0, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, 0, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { state = stateNameHash; stateTime = normalizedTime; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { hash = state, time = stateTime }; }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
	}
	public class BoxCollider2D : Collider2D { public Vector2 size = new Vector2(1, 1); }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	/// <summary>What the host hands OnCollisionEnter2D: the other object.</summary>
	public class Collision2D
	{
		public Collision2D(GameObject other) { gameObject = other; }
		public GameObject gameObject { get; private set; }
		public Transform transform { get { return gameObject.transform; } }
		public Collider2D collider { get { return gameObject.GetComponent<Collider2D>(); } }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop, playOnAwake;
		/// <summary>Nothing is heard: a clip "plays" until the host stops it.</summary>
		public bool isPlaying { get; private set; }
		public readonly List<AudioClip> Played = new List<AudioClip>();
		public void Play() { isPlaying = true; Played.Add(clip); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) { Played.Add(c); }
		public void Stop() { isPlaying = false; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		/// <summary>Orthographic projection of a screen pixel onto the world, centred on the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unitsPerPixel = orthographicSize * 2f / (Screen.height * rect.height);
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width * (rect.x + rect.width / 2f)) * unitsPerPixel,
				c.y + (p.y - Screen.height * (rect.y + rect.height / 2f)) * unitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float pixelsPerUnit = Screen.height * rect.height / (orthographicSize * 2f);
			Vector3 c = transform.position;
			return new Vector3(Screen.width * (rect.x + rect.width / 2f) + (p.x - c.x) * pixelsPerUnit,
				Screen.height * (rect.y + rect.height / 2f) + (p.y - c.y) * pixelsPerUnit, p.z - c.z);
		}
	}

	/// <summary>Immediate-mode GUI: draws nothing; the host can read the last label's text.</summary>
	public static class GUI
	{
		public static string LastLabel;
		public static void Label(Rect position, string text) { LastLabel = text; }
		public static void Box(Rect position, string text) { }
	}
}
