// Stand-in for Unity's engine: UnityEngine.EventSystems. Nothing is hit by a UI raycast here:
// taps on buttons come in as clicks (Button.OnPointerClick / onClick.Invoke).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;
		public static EventSystem current { get { return _current != null ? _current : (_current = new EventSystem()); } set { _current = value; } }
		public GameObject currentSelectedGameObject { get; private set; }
		void OnEnable() { _current = this; }
		public void SetSelectedGameObject(GameObject go) { currentSelectedGameObject = go; }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position, delta, pressPosition;
		public int pointerId, clickCount = 1;
		public InputButton button;
		public GameObject pointerPress, pointerEnter;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance, index;
		public int depth, sortingLayer, sortingOrder;
		public Vector3 worldPosition, worldNormal;
		public Vector2 screenPosition;
		public bool isValid { get { return gameObject != null; } }
	}
}
