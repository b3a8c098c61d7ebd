/*
 * Adds touch swipe scrolling to a window. A first touch that begins inside scrollRect, which
 * subclasses record in OnGUI relative to the window, arms scrolling. Each move then shifts
 * scrollPosition.y, and an end or cancel disarms it.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class GUIScrollWindow : GUIWindow
{
	public int swipeState;
	public Vector2 scrollPosition;
	public Rect scrollRect;

	public override void Update()
	{
		base.Update(); 
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			Vector2 position = touch.position;
			// Converts screen pixels with a bottom-left origin into GUI units with a top-left
			// origin, dividing by DB.scaleUI to match the GUI matrix.
			Vector2 point = new Vector2(position.x / DB.scaleUI, (Screen.height - position.y) / DB.scaleUI);
			TouchPhase phase = touch.phase;
			if (phase == TouchPhase.Began)
			{
				Rect rect = new Rect(scrollRect.x + x, scrollRect.y + y, scrollRect.width, scrollRect.height);
				if (rect.Contains(point))
				{
					swipeState = 1;
				}
			}
			else
			{
				if (phase == TouchPhase.Moved)
				{
					if (swipeState == 1)
					{
						// A zero frame time gives zero velocity instead of dividing by zero; an
						// upward swipe raises scrollPosition.y.
						float velocity = (touch.deltaTime <= 0) ? 0 : (touch.deltaPosition.y / touch.deltaTime / DB.scaleUI);
						scrollPosition.y = scrollPosition.y + velocity * Time.deltaTime;
					}
				}
				else
				{
					if (phase == TouchPhase.Canceled || phase == TouchPhase.Ended)
					{
						swipeState = 0;
					}
				}
			}
		}
	}
}
