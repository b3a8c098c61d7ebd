/*
 * Dance-selection scroll window. On Start it slides in, finds the "Manami" object, saves its mood
 * and shows a different one; Close restores the saved mood. Each frame it lists dances up to one
 * level above the player. A dance one level above shows its unlock level. An unlocked dance shows
 * either a start button or a paid energy-refill button that opens a message. Starting a dance adds
 * a DanceManager to the girl.
 */
using UnityEngine;

[System.Serializable]
public class GUIDance : GUIScrollWindow
{
	public Girl girl;
	public string savedMood;
	
	public virtual void Start() {
		Create(0,32,DB.width,DB.height-32);
		LeftIn(0.25f);
		GameObject go = GameObject.Find("Manami");
		girl = go.GetComponent<Girl>();
		savedMood = girl.mood;
		girl.SetMood("Gimon");
	}
	
	/// <summary>
	/// Only the refill prompt's confirm option changes state. It costs one money per missing energy
	/// point, the same price shown on the button, and brightens the mood that Close restores.
	/// </summary>
	public virtual void MessageCallback(string s) {
		if(s=="好的") {
			int ep = EncryptedPlayerPrefs.GetInt("EP");
			int lv = EncryptedPlayerPrefs.GetInt("LV");
			int needEP = DB.MaxEP(lv) - ep; //需要恢复的体能
			int mp = EncryptedPlayerPrefs.GetInt("MP") - needEP;
			EncryptedPlayerPrefs.SetInt("EP", DB.MaxEP(lv));
			EncryptedPlayerPrefs.SetInt("MP", mp);
			girl.OnEPChanged(1);
			savedMood = "YoroA";
		}
	}
	
	public override void Close() {
		LeftOut(0.25f);
		StartCoroutine(DestroyAfterSeconds(0.25f));
		girl.SetMood(savedMood);
	}
	
	public virtual void OnGUI() {
		BeginGUI();
		GUILayout.BeginHorizontal();
		if(GUILayout.Button("说明"))
			gameObject.AddComponent<GUIReadMe>();
		if(GUILayout.Button("返回"))
			Close();
		GUILayout.EndHorizontal();
		// Height leaves room for the header row above.
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(DB.height-62));
		for (int i = 0; i < DB.dances.length; i++) {
			Dance dance = (Dance)DB.dances[i];
			// Dances more than one level above the player are hidden; exactly one level above
			// shows a locked entry.
			int leftLV = dance.lv - EncryptedPlayerPrefs.GetInt("LV");
			if (leftLV > 1)
			{
				continue;
			} else {
				int needEP = dance.EP();
				GUILayout.BeginVertical("Box");
				GUILayout.BeginHorizontal();
				GUILayout.Label(dance.name,GUI.skin.GetStyle("Text_Left"));
				// Example: length 125.4 rounds to 125, shown as 2 minutes and "05" seconds.
				int seconds = (int)Mathf.Round(dance.length);
				GUILayout.Label(seconds/60+"分"+(seconds%60).ToString("D2")+"秒",GUI.skin.GetStyle("Text_Right"));
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("消耗"+needEP+"点体能");
				GUILayout.Label("最高分"+dance.highScore);
				GUILayout.EndHorizontal();
				if (leftLV <= 0) {
					int ep = EncryptedPlayerPrefs.GetInt("EP");
					if(ep < needEP) {
						int lv = EncryptedPlayerPrefs.GetInt("LV");
						int mp = DB.MaxEP(lv) - ep;
						if(GUILayout.Button(mp+"G恢复体能")) {
							GUIMessage gui = gameObject.AddComponent<GUIMessage>();
							// Offers different options when money can't cover the refill.
							if(EncryptedPlayerPrefs.GetInt("MP")<mp)
								gui.Init("现金不足，您可以选择：", new string[]{"免费获取","充值","算了"});
							else
								gui.Init("体力不足，您愿意花"+mp.ToString()+"G恢复体力吗？", new string[]{"好的","算了"});
						}
					}
					else {
						if(GUILayout.Button("开始")) {
							// Leaves without Close, so the saved mood isn't restored here.
							DanceManager dm = girl.gameObject.AddComponent<DanceManager>();
							dm.StartDance(dance);
							LeftOut(0.25f);
							StartCoroutine(DestroyAfterSeconds(0.25f));
						}
					}
				}
				else {
					GUILayout.Label("("+dance.lv+"级解锁)", GUI.skin.GetStyle("Text_Center"));
				}
				GUILayout.EndVertical();
			}
		}
		GUILayout.EndScrollView();
		scrollRect = GUILayoutUtility.GetLastRect();
		EndGUI();
	}
}
