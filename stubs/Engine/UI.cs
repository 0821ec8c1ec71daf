// Stand-in for Unity's engine: UnityEngine.UI (nothing is drawn; the values the scripts set are kept).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Button : UIBehaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class InputField : UIBehaviour
	{
		public Text textComponent;
		[SerializeField] string m_Text = "";
		public string text
		{
			get { return m_Text; }
			set
			{
				var v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				if (textComponent != null) textComponent.text = v;
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		[SerializeField] Vector2 m_Pos = new Vector2(0, 1);
		/// <summary>
		/// Here the value is only stored; in Unity the getter is computed from the content's bounds
		/// and the setter moves the content.
		/// </summary>
		public float verticalNormalizedPosition { get { return m_Pos.y; } set { m_Pos = new Vector2(m_Pos.x, value); } }
	}

}
