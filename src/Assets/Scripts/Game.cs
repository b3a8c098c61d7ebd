/*
 * Runs the main scene. On start it sets up the encrypted saved progress, loads thirteen background
 * textures, spawns the character model and sets a camera transition. Each frame, Update advances
 * the camera transition, and the rectangle it returns is what OnPreCull uses as the source region
 * of the full-screen background; an optional ImageTransition is drawn over it until it finishes.
 * When the character has no DanceManager and no GUIWindow is open, OnGUI shows level, energy and
 * money from the saved prefs with menu buttons, and touch drags orbit the camera. Dialog buttons
 * come back through MessageCallback by their label text.
 */
using System;
using UnityEngine;

[Serializable]
public class Game : MonoBehaviour
{
	public Texture BG;

	public UnityScript.Lang.Array BGS = new UnityScript.Lang.Array();

	public Rect BGRect;

	public GameObject manami;

	public ImageTransition BGTrans;

	public CameraTransition cameraTrans;

	public int frameSum;

	public float timeSum;

	public float fps;

	public virtual void InitializePlayerPrefs()
	{
		// "LV" marks an existing save. When it is absent, defaults are written and the dance and
		// item tables are saved; when it is present, those tables are loaded instead.
		if (!EncryptedPlayerPrefs.HasKey("LV")) {
			EncryptedPlayerPrefs.SetInt("LV", 1);
			EncryptedPlayerPrefs.SetInt("XP", 0);
			EncryptedPlayerPrefs.SetInt("EP", DB.MaxEP(1));
			EncryptedPlayerPrefs.SetInt("MP", 100);
			EncryptedPlayerPrefs.SetString("Hair", "01");
			EncryptedPlayerPrefs.SetString("Suit", "01");
			EncryptedPlayerPrefs.SetString("Shoes", "01");
			EncryptedPlayerPrefs.SetString("Time", DateTime.Now.ToString());
			DB.SaveDances();
			DB.SaveItems();
		} else {
			DB.LoadDances();
			DB.LoadItems();
		}
	}

	public virtual void InitializePlayerPrefs_ForceNew()
	{
		// Overwrites any existing save without checking, starting at level 10 with 1000 money,
		// while energy is still taken from DB.MaxEP(1).
		EncryptedPlayerPrefs.SetInt("LV", 10);
		EncryptedPlayerPrefs.SetInt("XP", 0);
		EncryptedPlayerPrefs.SetInt("EP", DB.MaxEP(1));
		EncryptedPlayerPrefs.SetInt("MP", 1000);
		EncryptedPlayerPrefs.SetString("Hair", "01");
		EncryptedPlayerPrefs.SetString("Suit", "01");
		EncryptedPlayerPrefs.SetString("Shoes", "01");
		EncryptedPlayerPrefs.SetString("Time", DateTime.Now.ToString());
		DB.SaveDances();
		DB.SaveItems();
	}

	public virtual void Design(int lv)
	{
		UnityEngine.Debug.Log("在" + lv + "级时全部解锁");
		// Only logs figures: money is taken as the total XP up to lv, and dance and play time
		// scale it by 6 and 60 seconds, shown in hours by dividing by 3600.
		int money = DB.TotalXPToLevel(lv);
		int total = DB.TotalMoney();
		UnityEngine.Debug.Log("全部商品总价为" + total + "元");
		UnityEngine.Debug.Log("此时有" + money + "元现金，购买全部物品需要支付" + (total - money) + "元虚拟币");
		int danceTime = money * 6;
		int playTime = money * 60;
		UnityEngine.Debug.Log("跳舞时间:" + (danceTime / 3600f) + "小时");
		UnityEngine.Debug.Log("常规游戏时间:" + (playTime / 3600f) + "小时");
		UnityEngine.Debug.Log("如果想尽快完成全部解锁花钱恢复体力的话需要再消费" + (money - danceTime / 60) + "元虚拟币");
	}

	public virtual void Start()
	{
		// -1 is the value of SleepTimeout.NeverSleep, which keeps the screen on.
		Screen.sleepTimeout = -1;
		// Keyed by the Android ID and called before InitializePlayerPrefs, so every prefs access
		// in this class comes after it.
		EncryptedPlayerPrefs.Initialize(Util.GetAndroidID());
		for (int i = 0; i < 13; i++) {
			// Loads BG/00 through BG/12; "D2" pads the index to two digits.
			BGS.Add(UnityEngine.Resources.Load("BG/" + i.ToString("D2")));
		}
		InitializePlayerPrefs();
		gameObject.AddComponent(typeof(AudioSource));
		// BG is still null here, so RandomBG returns its first random pick.
		BG = RandomBG();
		manami = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Body/meshes0"));
		manami.name = "Manami";
		manami.AddComponent(typeof(Girl));
		// Must run before the first Update, which calls cameraTrans.Tick.
		ResetCamera();
	}

	public virtual Texture2D RandomBG()
	{
		// Starts at a random index and walks forward, wrapping with the modulo, until it reaches a
		// texture other than the current BG. For example, with 13 textures, a start at 12 that
		// equals BG moves on to 13 % 13 = 0.
		int index = UnityEngine.Random.Range(0, BGS.length);
		while (true) {
			Texture2D texture = (Texture2D)BGS[index % BGS.length];
			if (BG != texture) {
				return texture;
			}
			index++;
		}
	}

	public virtual void SetBGTransition()
	{
		// Random.Range with int bounds excludes 7, so types 0 to 6 cover each case of
		// ImageTransition.Create. With speed 1, types 1, 3 and 5 run reversed.
		BGTrans = ImageTransition.Create(UnityEngine.Random.Range(0, 7), 1f);
		Texture2D texture = RandomBG();
		// SetTexture decides which texture becomes BG right away and keeps the other inside the
		// transition, which OnPreCull draws over BG until Fade reports the end.
		BG = BGTrans.SetTexture(texture, (Texture2D)BG);
	}

	public virtual void SetCameraTransition(float dura)
	{
		cameraTrans = CameraTransition.RandomTransition(UnityEngine.Random.Range(0, 9), dura);
	}

	public virtual void Update()
	{
		frameSum++;
		timeSum += Time.deltaTime;
		// FPS is averaged over windows of at least one second; for example, 58 frames in 1.02 s
		// gives about 56.9.
		if (timeSum >= 1f) {
			fps = frameSum / timeSum;
			frameSum = 0;
			timeSum = 0;
		}
		// The rectangle from Tick becomes the source region that OnPreCull samples from the
		// background.
		BGRect = cameraTrans.Tick(transform);
		// While dancing, the camera transition is marked completed every frame and no camera or
		// menu input is taken.
		if (manami.GetComponent(typeof(DanceManager))) {
			cameraTrans.Completed();
		} else {
			if (GUIWindow.windows.length == 0) {
				if (Input.GetKeyDown(KeyCode.Escape)) {
					GUIMessage message = (GUIMessage)gameObject.AddComponent(typeof(GUIMessage));
					// The first label matches the one that MessageCallback answers with
					// Application.Quit.
					message.Init("您要退出游戏吗？", new UnityScript.Lang.Array(new string[2]
					{
						"退出",
						"取消"
					}));
				}
				FreeCamera();
			}
		}
		if (Input.GetKeyDown(KeyCode.Return)) {
			Application.CaptureScreenshot(Time.time + ".png");
		}
	}

	public virtual void ResetCamera()
	{
		// Start and end values are equal, so the camera settles at angle 0, maximum height and
		// minimum distance, centred on (0, 8, 0).
		cameraTrans = new CameraTransition(0, CameraTransition.maxHeight, CameraTransition.minDist, 0, CameraTransition.maxHeight, CameraTransition.minDist, 0.01f);
		cameraTrans.center = new Vector3(0f, 8f, 0f);
	}

	public virtual void CenterView()
	{
		// Needs cameraTrans.target to be set.
		cameraTrans.center = cameraTrans.target.position;
		cameraTrans.endDist = CameraTransition.minDist;
	}

	public virtual void HeadView()
	{
		cameraTrans.endDist = CameraTransition.minDist;
		cameraTrans.endAngle = 0f;
		cameraTrans.endHeight = CameraTransition.maxHeight;
	}

	public virtual void BodyView()
	{
		cameraTrans.endDist = CameraTransition.minDist;
		cameraTrans.endAngle = 0f;
		cameraTrans.endHeight = 12f;
	}

	public virtual void FeetView()
	{
		cameraTrans.endDist = CameraTransition.minDist;
		cameraTrans.endAngle = 0f;
		cameraTrans.endHeight = CameraTransition.minHeight;
	}

	public virtual void FreeCamera()
	{
		if (Input.touchCount > 0) {
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Moved) {
				// deltaPosition / deltaTime gives pixels per second, which times Time.deltaTime
				// gives pixels for this frame, divided by DB.scaleUI; a zero touch deltaTime gives
				// no drag instead of a division by zero. For example, 20 px over 0.02 s in a 0.016
				// s frame with scaleUI 2 gives 8, so the angle grows by 2 and the height falls by
				// 0.16.
				Vector2 drag = (touch.deltaTime <= 0f) ? new Vector2(0f, 0f) : (touch.deltaPosition / touch.deltaTime * Time.deltaTime / DB.scaleUI);
				cameraTrans.AddAngle(0.25f * drag.x);
				cameraTrans.AddHeight(-0.02f * drag.y);
			}
		}
	}

	public virtual void EarnMoney(string s, string c)
	{
		// int.Parse throws FormatException on non-numeric input, before anything is saved or sent.
		int amount = int.Parse(s);
		EncryptedPlayerPrefs.SetInt("MP", EncryptedPlayerPrefs.GetInt("MP") + amount);
		MessageBox("您获得了" + amount + "G");
		WWWForm form = new WWWForm();
		form.AddField("identifier", Util.GetAndroidID());
		form.AddField("amount", s);
		form.AddField("channel", c);
		// The raw string s is posted, not the parsed amount. The request object is not kept, so no
		// reply is read.
		new WWW("http://www.dance-server.example/pay.php", form);
	}

	public virtual void EarnMoney_Wall(string s)
	{
		// Each wrapper only fixes the channel tag posted with the amount.
		EarnMoney(s, "WAPS");
	}

	public virtual void EarnMoney_Pay(string s)
	{
		EarnMoney(s, "WiiPay");
	}

	public virtual void MessageBox(string s)
	{
		GUIMessage message = (GUIMessage)gameObject.AddComponent(typeof(GUIMessage));
		message.Init(s, new UnityScript.Lang.Array(new string[1] { "确定" }));
	}

	public virtual void MessageCallback(string button)
	{
		AndroidJavaObject mainActivity = Util.GetMainActivity();
		// This label comes from the money dialog in OnGUI; any label other than the two checked
		// here does nothing.
		if (button == "免费获取") {
			mainActivity.Call("showOffers");
		} else if (button == "退出") {
			Application.Quit();
		}
	}

	public virtual void OnPreCull()
	{
		// Runs before this camera culls and renders, so the background is drawn first and the
		// transition over it. Once Fade reports the end, GetTexture settles the final BG and the
		// transition is dropped.
		Graphics.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), BG, BGRect, 0, 0, 0, 0);
		if (BGTrans != null && BGTrans.Fade(BGRect)) {
			BG = BGTrans.GetTexture((Texture2D)BG);
			BGTrans = null;
		}
	}

	public virtual void BGTest()
	{
		GUILayout.BeginVertical("Box");
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("BG")) {
			SetBGTransition();
		}
		if (GUILayout.Button("前")) {
			manami.transform.position = new Vector3(0f, 0f, -8f);
		}
		if (GUILayout.Button("后")) {
			manami.transform.position = new Vector3(0f, 0f, 8f);
		}
		if (GUILayout.Button("左")) {
			manami.transform.position = new Vector3(-8f, 0f, 0f);
		}
		if (GUILayout.Button("右")) {
			manami.transform.position = new Vector3(8f, 0f, 0f);
		}
		GUILayout.EndHorizontal();
		GUILayout.Label(BGRect.x.ToString("#.00") + "," + BGRect.y.ToString("#.00") + "," + BGRect.width.ToString("#.00") + "," + BGRect.height.ToString("#.00"));
		GUILayout.EndVertical();
	}

	public virtual void OnGUI()
	{
		if (manami.GetComponent(typeof(DanceManager))) {
			return;
		}
		float columnWidth = (DB.width - 8) / 3;
		GUI.skin = (GUISkin)UnityEngine.Resources.Load("GUISkin");
		// The UI matrix scales the layout, and it is reset to identity at the end so later GUI
		// drawing is unaffected.
		GUI.matrix = DB.matrixUI;
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal("Box", GUILayout.Width(DB.width));
		int level = EncryptedPlayerPrefs.GetInt("LV");
		int energy = EncryptedPlayerPrefs.GetInt("EP");
		int money = EncryptedPlayerPrefs.GetInt("MP");
		GUILayout.Label("等级" + level, GUI.skin.GetStyle("Text_Left"), GUILayout.Width(columnWidth));
		GUILayout.Label("体能" + energy + "/" + DB.MaxEP(level), GUI.skin.GetStyle("Text_Center"), GUILayout.Width(columnWidth));
		GUILayout.Label("现金" + money + "G", GUI.skin.GetStyle("Text_Right"), GUILayout.Width(columnWidth));
		GUILayout.EndHorizontal();
		// Menu buttons show only when no GUIWindow is open; each one adds its window component to
		// this object.
		if (GUIWindow.windows.length == 0) {
			GUILayout.BeginHorizontal(GUILayout.Width(DB.width));
			if (GUILayout.Button("跳舞")) {
				gameObject.AddComponent(typeof(GUIDance));
			}
			if (GUILayout.Button("获取G币")) {
				GUIMessage message = (GUIMessage)gameObject.AddComponent(typeof(GUIMessage));
				message.Init("您可以通过以下方式获取：", new UnityScript.Lang.Array(new string[3]
				{
					"免费获取",
					"充值",
					"算了"
				}));
			}
			if (GUILayout.Button("打扮")) {
				gameObject.AddComponent(typeof(GUIMakeup));
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUI.matrix = Matrix4x4.identity;
	}
}
