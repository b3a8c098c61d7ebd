/*
 * A centred help dialog holding a scrollable list of fixed instruction lines. It slides the window
 * beneath it out the top on opening and back in on closing. GetWindow(1) is used without a null
 * check, so a window must already be open under it.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class GUIReadMe : GUIScrollWindow
{
    public virtual void Start()
    {
		Create(DB.width * 0.2f, DB.height * 0.25f, DB.width * 0.6f, DB.height * 0.5f);
		GUIWindow.GetWindow(1).TopOut(0.25f);
		BottomIn(0.25f);
    }

    public override void Close()
    {
		GUIWindow.GetWindow(1).TopIn(0.25f);
		BottomOut(0.25f);
		StartCoroutine_Auto(DestroyAfterSeconds(0.25f));
    }

    public virtual void OnGUI()
    {
		BeginGUI();
		GUILayout.BeginVertical("Box");
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width - 4.0f), GUILayout.Height(height - 34.0f));
		GUILayout.Label("1.跟随音乐节拍点击屏幕，连续4次节拍相同的点击会切换一次镜头。");
		GUILayout.Label("2.每个镜头的得分取决于节拍的准确度和快慢，速度小于30或大于240将不会得分。");
		GUILayout.Label("3.根据最终得分的多少获得相应的经验和奖金，搭配不同的装扮会获得额外的经验和奖金或减少体能的消耗。");
		GUILayout.Label("4.体能值每分钟恢复1点。");
		GUILayout.Label("5.跳舞过程中按后退键可进入自由拍照模式。");
		GUILayout.EndScrollView();
		// Gives the base class the text area for touch scrolling.
		scrollRect = GUILayoutUtility.GetLastRect();
		GUILayout.EndVertical();
		if (GUILayout.Button("返回"))
		{ 
			Close();
		}
		EndGUI();
    }
}
