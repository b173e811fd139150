// Stand-in for Unity's UI (UnityEngine.UI): plain components holding their fields. Nothing is
// drawn; a button's click is the host calling the handler that the scene would have wired.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
	}
}

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> vertices = new List<Vector3>();
		public int currentVertCount { get { return vertices.Count; } }
		public void AddVert(Vector3 position, Color color, Vector2 uv0) { vertices.Add(position); }
		public void Clear() { vertices.Clear(); }
	}

	public class Graphic : UnityEngine.EventSystems.UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		/// <summary>The base mesh: a quad over the rect.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
			vh.AddVert(new Vector3(r.x, r.y), color, Vector2.zero);
			vh.AddVert(new Vector3(r.x, r.y + r.height), color, Vector2.zero);
			vh.AddVert(new Vector3(r.x + r.width, r.y + r.height), color, Vector2.zero);
			vh.AddVert(new Vector3(r.x + r.width, r.y), color, Vector2.zero);
		}
		/// <summary>Host-side: the engine's rebuild of this graphic's mesh.</summary>
		public void RebuildMesh(VertexHelper vh) { OnPopulateMesh(vh); }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : UnityEngine.EventSystems.UIBehaviour
	{
		protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		/// <summary>The engine's call on a change of look; the base does nothing visible.</summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
		/// <summary>Host-side: the pointer goes down or up on this control.</summary>
		public void SimulatePress(bool pressed)
		{
			DoStateTransition(!interactable ? SelectionState.Disabled : pressed ? SelectionState.Pressed : SelectionState.Normal, true);
		}
	}

	public class Button : Selectable { }

	public class Slider : Selectable
	{
		public float minValue, maxValue = 1f;
		float current;
		public float value
		{
			get { return current; }
			set
			{
				current = Mathf.Clamp(value, minValue, maxValue);
			}
		}
	}
}
