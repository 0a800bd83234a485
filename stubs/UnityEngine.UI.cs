// Stand-in for Unity's UI (UnityEngine.UI), which can't run here: only the members that src/ uses.
using System;

namespace UnityEngine.UI
{
	public class Button : Behaviour
	{
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			private Action m_calls;

			public void AddListener(Action call)
			{
				m_calls += call;
			}

			// A tap on the button; the start makes it.
			public void Invoke()
			{
				m_calls?.Invoke();
			}
		}
	}

	public class Text : Behaviour
	{
		public string text;
	}

	public class CanvasScaler : Behaviour
	{
		public Vector2 referenceResolution;
	}
}
