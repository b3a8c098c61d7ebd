/*
 * Collects the distinct Morph names from loaded resources, sorts them and plays one at a time on
 * Manami's MorphManager. SetMorph stops the previous morph and then plays the new one, each over
 * 0.25 s. Close passes null, which only stops the current morph. The collapse button hides the
 * list but keeps the bar.
 */
using UnityEngine;
using System.Collections;

using System;
using Boo.Lang.Runtime;

[Serializable]
public class GUIMorph : GUIScrollWindow
{
	public string playing;

	public UnityScript.Lang.Array names = new UnityScript.Lang.Array();
	public bool expand = true;

	public virtual void Start()
	{
		Create(0.0f, 32.0f, DB.width, DB.height - 32);
		BottomIn(0.25f);
		foreach (Morph morph in Resources.FindObjectsOfTypeAll(typeof(Morph)))
		{
			// Morphs that share a name appear in the list once.
			if (!RuntimeServices.op_Member(morph.Name, names))
			{
				names.Add(morph.Name);
			}
		}
		names.Sort();
	}

	public virtual IEnumerator SetMorph(string name)
	{
		GameObject manami = GameObject.Find("Manami");
		MorphManager mm = (MorphManager)manami.GetComponent(typeof(MorphManager));
		// playing is updated before any wait, so a click made during the stop fade treats this new
		// name as the one to stop.
		string stopping = playing;
		playing = name;
		if (!string.IsNullOrEmpty(stopping))
		{
			yield return mm.StartCoroutine_Auto(mm.Stop(stopping, string.Empty, 0.25f));
		}
		if (!string.IsNullOrEmpty(name))
		{
			yield return mm.StartCoroutine_Auto(mm.Play(name, string.Empty, 0.25f));
		}
	}

	public override void Close()
	{
		StartCoroutine_Auto(SetMorph(null));
		BottomOut(0.25f);
		StartCoroutine_Auto(DestroyAfterSeconds(0.25f));
	}

	public virtual void OnGUI()
	{
		BeginGUI();
		GUILayout.BeginHorizontal("box");
		if (GUILayout.Button("返回"))
		{
			Close();
		}
		if (expand)
		{
			if (GUILayout.Button("收起"))
			{
				expand = false;
			}
			GUILayout.EndHorizontal();
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(height));
			foreach (string text in names)
			{
				if (GUILayout.Button(text))
				{
					StartCoroutine_Auto(SetMorph(text));
				}
			}
			GUILayout.EndScrollView();
			scrollRect = GUILayoutUtility.GetLastRect();
		}
		else
		{
			if (GUILayout.Button("展开"))
			{
				expand = true;
			}
			GUILayout.EndHorizontal();
		}
		EndGUI();
	}
}
