/*
 * A modal prompt whose text and button labels Init sets; Init is called right after AddComponent,
 * before Start runs. While it is open, the window beneath it slides out the top. A button press
 * sends MessageCallback with its label to the GameObject's components, then closes the prompt and
 * slides that window back.
 */
using UnityEngine;

using System;

[Serializable]
public class GUIMessage : GUIWindow
{
	public UnityScript.Lang.Array buttons;

	public string msg;

	public virtual void Init(string msg, UnityScript.Lang.Array buttons)
	{
		this.msg = msg;
		this.buttons = buttons;
	}

	public virtual void Start()
	{
		Create(DB.width * 0.2f, DB.height * 0.5f - 49, DB.width * 0.6f, 98.0f);
		// Create has just pushed this window, so index 1 is the window it covers.
		GUIWindow window = GUIWindow.GetWindow(1);
		if (window)
		{
			window.TopOut(0.25f);
		}
		BottomIn(0.25f);
	}

	public override void Close()
	{
		GUIWindow window = GUIWindow.GetWindow(1);
		if (window)
		{
			window.TopIn(0.25f);
		}
		BottomOut(0.25f);
		StartCoroutine_Auto(DestroyAfterSeconds(0.25f));
	}

	public virtual void OnGUI()
	{
		BeginGUI();
		GUILayout.BeginVertical("Box");
		GUILayout.Label("提示");
		GUILayout.Label(msg);
		GUILayout.BeginHorizontal();
		foreach (string text in buttons)
		{
			if (GUILayout.Button(text))
			{
				SendMessage("MessageCallback", text);
				Close();
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		EndGUI();
	}
}
