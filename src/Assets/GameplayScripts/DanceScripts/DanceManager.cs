/*
 * Runs one dance session on the character it is added to. StartDance loads the animation and song
 * named after the dance, drives the animation from the main camera's audio source and deducts the
 * energy cost from saved prefs up front. While the song plays, Update scores taps in groups of
 * four by how evenly they are spaced, and OnGUI draws the live bar. The audio source's isPlaying
 * and time choose the mode: playing, paused (time above zero) or the results panel. The results
 * panel commits level, XP, money and high score before FinishDance removes the component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

[System.Serializable]
public class DanceManager : MonoBehaviour {
	/// <summary>
	/// Largest allowed gap, in seconds, between a tap's interval and the group's average interval;
	/// a larger gap breaks the group and counts a miss.
	/// </summary>
	public float minError = 0.1f;
	public Dance dance;
	/// <summary>
	/// Audio time of the first tap in the current group.
	/// </summary>
	public float startTime = -1;
	public float lastTime;
	/// <summary>
	/// Taps in the current group: 0 before the first tap, 4 when a group is complete.
	/// </summary>
	public int cameraHit;
	public int totalPerfect;
	public int totalGood;
	public int totalBad;
	public int totalMiss;
	public int score;
	/// <summary>
	/// Sum of per-tap scores in the group; a perfect group scores 10+20+30+40 = 100.
	/// </summary>
	public int scoreInGroup;
	/// <summary>
	/// Counts down from 1 in Update; drives the GUI pop effect and the photo flash fade.
	/// </summary>
	public float effectTime;
	public Texture2D flashTexture;
	/// <summary>
	/// startEP and endEP are energy fractions before and after the cost, blended across the song to
	/// animate the energy bar.
	/// </summary>
	public float startEP;
	public float endEP;
	
	public void StartDance(Dance dance) {
		GetComponent<Girl>().EndIdle();
		this.dance = dance;
		AudioSource audio = Camera.main.GetComponent<AudioSource>();
		AnimClip clip= (AnimClip)Resources.Load("Animation/"+dance.name);
		Anim anim = GetComponent<Anim>();
		anim.Clip = clip;
		anim.Follow(audio,-dance.start);
		AudioClip song = (AudioClip)Resources.Load("Songs/"+dance.name);
		audio.clip = song;
		audio.Play();
		
		// Example: ep 80, max 100, cost 30 gives startEP 0.8 and endEP 0.5, and 50 is saved at
		// once.
		int ep = EncryptedPlayerPrefs.GetInt("EP");
		int lv = EncryptedPlayerPrefs.GetInt("LV");
		int maxEP = DB.MaxEP(lv);
		startEP = (float)ep / maxEP;
		ep -= dance.EP();
		endEP = (float)ep / maxEP;
		EncryptedPlayerPrefs.SetInt("EP",ep);
	}
	
	public void FinishDance() {
		GetComponent<Girl>().BeginIdle();
		Camera.main.GetComponent<Game>().ResetCamera();
		// Removes only this component; GUIDance adds a fresh one for each dance.
		Destroy(this);
	}
	
	/// <summary>
	/// Fades the morph in over 0.25 s, holds it for 0.5 s, then fades it out over 0.25 s.
	/// </summary>
	public IEnumerator SetMorph(string name) {
		MorphManager mm = GetComponent<MorphManager>();
		yield return mm.StartCoroutine(mm.Play(name,"",0.25f));
		yield return new WaitForSeconds(0.5f);
		yield return mm.StartCoroutine(mm.Stop(name,"",0.25f));
	}
	
	/// <summary>
	/// True if any touch began this frame, so a held finger scores once.
	/// </summary>
	public bool CheckTouch() {
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Began) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Makes the current tap the first hit of a new group.
	/// </summary>
	public void NewCameraGroup(float time) {
		startTime = time;
		cameraHit = 1;
		scoreInGroup = 0;
	}
	 
	public void Update() {
		AudioSource audio = Camera.main.GetComponent<AudioSource>();
		Game cameraControl = Camera.main.GetComponent<Game>();
		Girl girl = GetComponent<Girl>();
		// Escape toggles pause; pausing also recentres the view.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (!audio.isPlaying) {
				audio.Play();
			}
			else {
				audio.Pause();
				cameraControl.CenterView();
			}
		}
		else {
			// When the countdown ends, the flash texture is destroyed, which returns the paused
			// GUI from the photo label to the menu.
			if (effectTime != 0) {
				effectTime -= Time.deltaTime;
				if (effectTime <= 0) {
					effectTime = 0;
					if (flashTexture) {
						Destroy(flashTexture);
						flashTexture = null;
					}
				}
			}
			// Not playing: a time above zero means paused, which allows the double-tap photo and
			// free camera.
			if (!audio.isPlaying) {
				if (Input.touchCount > 0) {
					Touch t = Input.touches[0];
					if (t.tapCount == 2 && t.phase == TouchPhase.Ended) {
						StartCoroutine(TakePhoto());
					}
				}
				if (audio.time > 0) {
					cameraControl.FreeCamera();
				}
			}
			else {
				float time = audio.time;
				girl.OnEPChanged(Mathf.Lerp(startEP,endEP,time/dance.length));
				if(CheckTouch()) {
					float deltaTime = time - lastTime;
					int hitScore = 10;
					// No group yet, or the last one is complete, so this tap starts a new group
					// worth 10.
					if(cameraHit==0 || cameraHit==4) {
						NewCameraGroup(time);
					}
					else {
						// cameraHit taps so far span cameraHit intervals. Example: taps at 0 and
						// 0.5, now 1.0: average (1.0-0)/2 = 0.5, deltaTime 0.5, error 0.
						float averageDeltaTime = (time - startTime)/cameraHit;
						float averageError = Mathf.Abs(averageDeltaTime - deltaTime);
						// The breaking tap starts the next group, and its base 10 is added there.
						if(averageError > minError) {
							NewCameraGroup(time);
							girl.SetMood("Defo");
							totalMiss ++;
						}
						else {
							cameraHit ++;
							// Error up to 0.025 s scores 10 per hit, up to 0.05 s scores 8,
							// otherwise 6, each times the new hit count.
							if(averageError <= 0.05f) {
								if(averageError<=0.025f)
									hitScore = 10*cameraHit;
								else
									hitScore = 8*cameraHit;
							}
							else
								hitScore = 6*cameraHit;
						}
					}
					
					effectTime = 1;
					scoreInGroup += hitScore;
					// Four taps span three intervals. Example: 0.5 s intervals give 120 bpm, and a
					// 100-point group adds 100*0.5 = 50 to score; outside 30 to 240 bpm nothing is
					// added.
					if(cameraHit==4) {
						float deltaTimeInGroup = time - startTime;
						float averageDeltaTime = deltaTimeInGroup/(4-1);
						float bpm = 60/averageDeltaTime;
						if(bpm>=30 && bpm<=240)
							score = (int)(score + scoreInGroup * averageDeltaTime);
						if(scoreInGroup==100) {
							girl.SetMood("YoroA");
							StartCoroutine(SetMorph("YoroB"));
							totalPerfect ++;
							// Every fourth perfect group triggers a background transition.
							if(totalPerfect % 4 == 0)
								cameraControl.SetBGTransition();
						}
						else if(scoreInGroup>=90) {
							girl.SetMood("YoroA");
							totalGood ++;
						}
						else {
							girl.SetMood("Defo");
							totalBad ++;
						}
						cameraControl.SetCameraTransition(deltaTimeInGroup);
					}
					lastTime = time;
				}
			}
		}
	}
	
	public IEnumerator TakePhoto() {
		// The first frame wait creates the flash texture, which makes the paused GUI show only the
		// title box. The second wait lets that frame render before the screen is read. Setting
		// effectTime then fades the flash out.
		yield return new WaitForEndOfFrame();
		flashTexture = new Texture2D(4,4,TextureFormat.RGB24,false);
		for(int i=0; i<4; i++)
			for(int j=0; j<4; j++)
				flashTexture.SetPixel(i,j,Color.white);
		flashTexture.Apply();
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
		tex.ReadPixels(new Rect( 0, 0, Screen.width, Screen.height ), 0, 0);
		tex.Apply();
		byte[] bytes = tex.EncodeToPNG();
		Destroy(tex);
		// Saves a PNG to the Android camera folder, named by local time to the second.
		Directory.CreateDirectory("/mnt/sdcard/DCIM/Camera/");
		File.WriteAllBytes("/mnt/sdcard/DCIM/Camera/"+DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")+".png",bytes);
		effectTime = 1;
	}
	
	public void OnGUI() {
		GUI.skin = (GUISkin)Resources.Load("GUISkin");
		GUI.matrix = DB.matrixUI;
		AudioSource audio = Camera.main.GetComponent<AudioSource>();
		if(audio.isPlaying) {
			float w = DB.width/3;
			GUILayout.BeginHorizontal("Box");
			string s = null;
			// Tempo from completed intervals: 3 hits over 1.0 s gives 60/1.0*2 = 120.
			if(cameraHit>1)
				s = "节拍:"+((60/(lastTime - startTime)*(cameraHit-1)).ToString("#"));
			else
				s = "节拍:--";
			GUILayout.Label(s,GUILayout.Width(w));
			GUILayout.Label("得分:"+score,GUILayout.Width(w));
			string hit = null;
			if(cameraHit==0)
				hit=string.Empty;
			else if(cameraHit==4) {
				if(scoreInGroup==100)
					hit="完美";
				else if(scoreInGroup>=90)
					hit="不错";
				else
					hit="一般";
			}
			else
				hit="HIT"+cameraHit;
			GUILayout.Label(hit,GUILayout.Width(w));
			GUILayout.EndHorizontal();
			// Pop effect: labels are redrawn over the bar at each column's offset, growing from 1x
			// toward 2x as effectTime falls and fading with it.
			if(effectTime != 0) {
				Rect r = new Rect(0,0,w,24);
				float scale = 2 - effectTime;
				Vector3 scaleV = new Vector3(scale,scale,1);
				float alpha = effectTime*1;
				Color c = GUI.color;
				c.a = alpha;
				GUI.color = c;
				GUI.matrix = DB.matrixUI * Matrix4x4.TRS(new Vector3(4,4,0),Quaternion.identity,scaleV);
				GUI.Label(r,s);
				GUI.matrix = DB.matrixUI * Matrix4x4.TRS(new Vector3(8+w,4,0),Quaternion.identity,scaleV);
				GUI.Label(r,"得分:"+score);
				GUI.matrix = DB.matrixUI * Matrix4x4.TRS(new Vector3(12+w*2,4,0),Quaternion.identity,scaleV);
				GUI.Label(r,hit);
			}
		}
		else if (audio.time > 0)
		{
			if (flashTexture)
			{
				if (effectTime > 0)
				{
					float alpha = effectTime;
					Color c = GUI.color;
					c.a = alpha;
					GUI.color = c;
					GUI.DrawTexture(new Rect(0, 0, DB.width, DB.height), flashTexture);
				}
				else
				{
					GUILayout.BeginHorizontal("Box", GUILayout.Width(DB.width));
					GUILayout.Label("萌舞V1.0", GUI.skin.GetStyle("Text_Right"));
					GUILayout.EndHorizontal();
				}
			}
			else
			{
				GUILayout.BeginHorizontal("Box", GUILayout.Width(DB.width));
				GUILayout.Label("双击屏幕可拍照", GUI.skin.GetStyle("Text_Center"));
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal(GUILayout.Width(DB.width));
				if (GUILayout.Button("继续跳舞")) audio.Play();
				if (GUILayout.Button("结束跳舞")) FinishDance();
				GUILayout.EndHorizontal();
			}
		}
		else {
			// Results are recomputed every frame from saved prefs and only written when the button
			// is pressed.
			Rect r = new Rect(DB.width*0.15f,DB.height*0.25f,DB.width*0.7f,DB.height*0.5f);
			GUILayout.BeginArea(r);
			GUILayout.BeginVertical("Box");
			bool levelUp = false;
			int level = EncryptedPlayerPrefs.GetInt("LV");
			int addXP = dance.XP(score);
			int addMP = dance.MP(score);
			int xp = EncryptedPlayerPrefs.GetInt("XP") + addXP;
			int maxXP = DB.MaxXP(level);
			// At most one level is gained per dance, and the excess carries over. Example: 90 + 30
			// XP against a max of 100 gives level+1 and 20 XP.
			if(xp >= maxXP) {
				level ++;
				levelUp = true;
				xp -= maxXP;
			}
			// An empty label keeps the layout row, and the pulsing label drawn below covers that
			// spot.
			if(levelUp)
				GUILayout.Label(string.Empty);
			else
				GUILayout.Label("等级:"+level+" "+xp+"/"+DB.MaxXP(level));
			if(dance.highScore < score)
				GUILayout.Label(string.Empty);
			else
				GUILayout.Label("总分:"+score);
			GUILayout.Label("完美:"+totalPerfect);
			GUILayout.Label("不错:"+totalGood);
			GUILayout.Label("一般:"+totalBad);
			GUILayout.Label("失误:"+totalMiss);
			GUILayout.Label("金钱+"+addMP);
			GUILayout.Label("经验+"+addXP);
			GUILayout.EndVertical();
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("结束")) {
				int mp = EncryptedPlayerPrefs.GetInt("MP")+addMP;
				EncryptedPlayerPrefs.SetInt("LV",level);
				EncryptedPlayerPrefs.SetInt("XP",xp);
				EncryptedPlayerPrefs.SetInt("MP",mp);
				if(dance.highScore < score) {
					dance.highScore = score;
					DB.SaveDances();
				}
				FinishDance();
			}
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			
			// Pulses between 1x and 1.125x scale.
			float scale = 1.0625f + Mathf.Sin(Time.time * 8) * 0.0625f;
			Rect r2 = new Rect(0,0,160,24);
			Vector3 scaleV = new Vector3(scale,scale,1);
			if(levelUp) {
				GUI.matrix = DB.matrixUI * Matrix4x4.TRS(new Vector3(r.x+4,r.y+4,0),Quaternion.identity,scaleV);
				GUI.Label(r2,"等级:"+level+" "+xp+"/"+DB.MaxXP(level));
			}
			if(dance.highScore<score) {
				GUI.matrix = DB.matrixUI * Matrix4x4.TRS(new Vector3(r.x+4,r.y+30,0),Quaternion.identity,scaleV);
				GUI.Label(r2,"新纪录:"+score);
			}
		}
		// Reset so later GUI drawing is not scaled or offset.
		GUI.matrix = Matrix4x4.identity;
	}
}
