// Stand-in for Unity's engine: UnityEngine.EventSystems. Nothing is hit by a UI raycast here:
// taps on buttons come in as clicks (onClick.Invoke).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;
		public static EventSystem current { get { return _current != null ? _current : (_current = new EventSystem()); } set { _current = value; } }
		void OnEnable() { _current = this; }
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position;
	}

	public struct RaycastResult { }
}
