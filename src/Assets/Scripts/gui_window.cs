/*
 * Base class for sliding GUI panels, with a static stack of open windows. Create pushes the window
 * and sets where it rests. Each In or Out call places the start one screen width or height away
 * and runs time from 0 to 1 or from 1 to 0, while Update interpolates x and y every frame. Escape
 * closes only the top window, and only when it is not sliding. DestroyAfterSeconds removes the
 * window from the stack after its slide-out.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class GUIWindow : MonoBehaviour
{
	public float x;
	public float y;

	public float startX;
	public float startY;
	public float endX;
	public float endY;

	public float width;
	public float height;
	public float time;
	public float speed;

	/// <summary>
	/// The newest window is last; GetWindow(0) returns it and GetWindow(1) returns the one beneath
	/// it.
	/// </summary>
	[NonSerialized]
	public static UnityScript.Lang.Array windows = new UnityScript.Lang.Array();

	public static GUIWindow GetWindow(int index)
	{
		int count = windows.length;
		GUIWindow result;
		if (count > index)
		{
			// For example, with 3 windows, index 1 reads windows[1]. An index of count or more
			// returns null.
			result = (GUIWindow)windows[count - 1 - index];
		}
		else
		{
			result = null;
		}
		return result;
	}

	public virtual void Create(float x, float y, float w, float h)
	{
		startX = x;
		startY = y;
		endX = x;
		endY = y;
		width = w;
		height = h;
		// time 1 with speed 0 keeps the window resting at its end position until an In or Out
		// call.
		time = 1;
		speed = 0;
		windows.Push(this);
	}

	public virtual void LeftIn(float dura)
	{
		startX = endX - DB.width;
		startY = endY;
		time = 0;
		// A duration of 0.25 gives speed 4, so time goes from 0 to 1 in 0.25 s.
		speed = 1 / dura;
		x = startX;
		y = startY;
	}

	public virtual void LeftOut(float dura)
	{
		startX = endX - DB.width;
		startY = endY;
		time = 1;
		speed = -1 / dura;
		x = endX;
		y = endY;
	}

	public virtual void RightIn(float dura)
	{
		startX = endX + DB.width;
		startY = endY;
		time = 0;
		speed = 1 / dura;
		x = startX;
		y = startY;
	}

	public virtual void RightOut(float dura)
	{
		startX = endX + DB.width;
		startY = endY;
		time = 1;
		speed = -1 / dura;
		x = endX;
		y = endY;
	}

	public virtual void TopIn(float dura)
	{
		startX = endX;
		startY = endY - DB.height;
		time = 0;
		speed = 1 / dura;
		x = startX;
		y = startY;
	}

	public virtual void TopOut(float dura)
	{
		startX = endX;
		startY = endY - DB.height;
		time = 1;
		speed = -1 / dura;
		x = endX;
		y = endY;
	}

	public virtual void BottomIn(float dura)
	{
		startX = endX;
		startY = endY + DB.height;
		time = 0;
		speed = 1 / dura;
		x = startX;
		y = startY;
	}

	public virtual void BottomOut(float dura)
	{
		startX = endX;
		startY = endY + DB.height;
		time = 1;
		speed = -1 / dura;
		x = endX;
		y = endY;
	}

	public virtual void Update()
	{
		// time is not clamped, but Mathf.Lerp clamps its factor, so the window stops at either end
		// while time keeps moving past 0 or 1.
		time += Time.deltaTime * speed;
		x = Mathf.Lerp(startX, endX, time);
		y = Mathf.Lerp(startY, endY, time);
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GUIWindow window = GetWindow(0);
			if (window == this && (time >= 1 || time <= 0))
			{
				Close();
			}
		}
	}

	public virtual IEnumerator DestroyAfterSeconds(float s)
	{
		yield return new WaitForSeconds(s);
		for (int i = 0; i < windows.length; i++)
		{
			if (Equals(windows[i], this))
			{
				windows.RemoveAt(i);
				break;
			}
		}
		Destroy(this);
	}

	/// <summary>
	/// Does nothing here; each subclass decides how it closes.
	/// </summary>
	public virtual void Close()
	{
	}

	public virtual void BeginGUI()
	{
		// Applies the skin and UI scale matrix around every draw; EndGUI restores the identity
		// matrix for later GUI code.
		GUI.skin = (GUISkin)Resources.Load("GUISkin");
		GUI.matrix = DB.matrixUI;
		GUILayout.BeginArea(new Rect(x, y, width, height));
	}

	public virtual void EndGUI()
	{
		GUILayout.EndArea();
		GUI.matrix = Matrix4x4.identity;
	}

	public virtual void PrintStack()
	{
		foreach (GUIWindow window in windows)
		{
			Debug.Log(window);
		}
	}
}
