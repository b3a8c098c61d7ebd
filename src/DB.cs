/*
 * Holds the game's shared static state: screen-scaled UI dimensions, the catalogues of dances,
 * hairs, suits and shoes, and the currently equipped hair, suit and shoe. The static constructor
 * builds all of this on first use and equips the first entry of each item catalogue. Level curves
 * and equipment multipliers are computed from this state. The Load and Save methods persist high
 * scores and item ownership as comma-separated strings under four keys, with one entry per
 * catalogue index, so catalogue order must stay stable between a save and a later load.
 */
using UnityEngine;

[System.Serializable]
public class DB : object {
	[System.NonSerialized]
	public static System.Single width;
	[System.NonSerialized]
	public static System.Single scaleUI;
	[System.NonSerialized]
	public static System.Single height;
	[System.NonSerialized]
	public static UnityEngine.Matrix4x4 matrixUI;
	[System.NonSerialized]
	public static UnityScript.Lang.Array dances;
	[System.NonSerialized]
	public static UnityScript.Lang.Array hairs;
	[System.NonSerialized]
	public static UnityScript.Lang.Array suits;
	[System.NonSerialized]
	public static UnityScript.Lang.Array shoes;
	[System.NonSerialized]
	public static Item hair;
	[System.NonSerialized]
	public static Item suit;
	[System.NonSerialized]
	public static Item shoe;
	public DB() {}
	/// <summary>
	/// The UI is laid out on a virtual 320-unit-wide canvas. Screen.width is an int divided by a
	/// float, so scaleUI is fractional; for example, a 960x540 screen gives a scaleUI of 3 and a
	/// virtual height of 180.
	/// </summary>
	static DB() {
		DB.width = 320;
		DB.scaleUI = UnityEngine.Screen.width / DB.width;
		DB.height = UnityEngine.Screen.height / DB.scaleUI;
		// Scales x and y by scaleUI and leaves z alone, so GUI drawn in 320-wide virtual
		// coordinates fills the real screen width.
		DB.matrixUI = UnityEngine.Matrix4x4.TRS(UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, new UnityEngine.Vector3(DB.scaleUI, DB.scaleUI, 1));
		// Entries are saved and loaded by position, so inserting or reordering entries shifts
		// stored high scores onto other dances.
		DB.dances = new UnityScript.Lang.Array(new Dance[] { new Dance("Tell Your World", 1, 0.06f), new Dance("Galaxias", 1, 0.1f), new Dance("Heart Catch", 1, 4.1f), new Dance("把你MikuMiku掉", 1, 0.03f), new Dance("恋爱中的Vocaloid", 1, 0.09f), new Dance("Go My Way", 1, 0.15f), new Dance("恋爱定会急速上升", 1, 0.1f), new Dance("晴天", 1, 0), new Dance("Byeby Baby Sayounara", 2, 0.11f), new Dance("恋爱循环", 2, 0), new Dance("Sweet Magic", 3, 0.03f), new Dance("Yellow", 3, 0), new Dance("快乐合成器", 4, 0.1f), new Dance("猫耳开关", 4, 0.1f), new Dance("Freely Tomorrow", 5, -5.25f), new Dance("LukaLuka狂欢夜", 5, 0), new Dance("Wave File", 6, 0), new Dance("Bye-Bye", 6, 0.1f), new Dance("Electronic Love", 7, 0.15f), new Dance("拍拍屁股樱桃", 7, 0.2f) });
		// Item ownership is also persisted by index, so the order of the hairs, suits and shoes
		// must not change once saves exist.
		DB.hairs = new UnityScript.Lang.Array(new Item[] { new Item("01", "双麻花", 1, 0, 0, 0, 0, true), new Item("04", "短发01", 1, 10, 0, 0, 100, false), new Item("02", "长发01", 1, 0, 0, 10, 100, false), new Item("03", "双马尾", 1, 0, 10, 0, 100, false), new Item("05", "短发02", 2, 10, 5, 5, 200, false), new Item("09", "长发02", 2, 5, 5, 15, 250, false), new Item("10", "马尾辫01", 3, 5, 10, 15, 300, false), new Item("08", "羊角", 3, 10, 20, 5, 350, false), new Item("07", "短发03", 4, 15, 15, 10, 400, false), new Item("11", "长发03", 4, 0, 20, 25, 450, false), new Item("12", "马尾辫02", 5, 5, 15, 30, 500, false), new Item("06", "麻花辫", 5, 5, 15, 35, 550, false), new Item("13", "短发04", 6, 15, 35, 10, 600, false), new Item("14", "短发05", 6, 10, 35, 20, 650, false) });
		DB.suits = new UnityScript.Lang.Array(new Item[] { new Item("02", "校服01", 1, 5, 0, -5, 0, true), new Item("01", "校服02", 1, 15, 5, 0, 200, false), new Item("12", "制服01", 1, -5, 30, 10, 350, false), new Item("06", "宴会01", 1, -5, 15, 30, 400, false), new Item("17", "女仆", 2, 0, 20, 20, 400, false), new Item("20", "校服03", 2, 25, 10, 5, 400, false), new Item("07", "制服02", 3, 0, 45, 15, 600, false), new Item("13", "模特01", 3, 5, 30, 30, 650, false), new Item("11", "宴会02", 4, 0, 20, 45, 650, false), new Item("05", "制服03", 4, 5, 60, 20, 850, false), new Item("14", "模特02", 5, 10, 40, 40, 900, false), new Item("04", "旗袍", 5, 5, 25, 60, 900, false), new Item("15", "模特03", 6, 15, 50, 50, 1150, false), new Item("19", "牛仔", 6, 40, 50, 50, 1400, false), new Item("09", "EVA Cosplay", 7, 20, 100, 50, 1700, false), new Item("08", "FFX Cosplay", 7, 20, 50, 100, 1700, false) });
		DB.shoes = new UnityScript.Lang.Array(new Item[] { new Item("02", "运动鞋01", 1, 10, 0, 0, 100, true), new Item("01", "皮鞋01", 1, -5, 15, 15, 250, false), new Item("04", "短靴01", 1, 10, 10, 10, 300, false), new Item("13", "布鞋01", 1, 5, 25, 10, 400, false), new Item("08", "运动鞋02", 2, 20, 10, 10, 400, false), new Item("03", "皮鞋02", 2, -5, 25, 25, 450, false), new Item("00", "光脚", 3, -50, 40, 10, 0, true), new Item("14", "凉鞋", 3, 0, 25, 25, 500, false), new Item("06", "短靴02", 4, 15, 20, 20, 550, false), new Item("05", "皮鞋03", 4, -5, 35, 35, 650, false), new Item("12", "布鞋02", 5, 5, 45, 20, 700, false), new Item("09", "运动鞋03", 5, 30, 20, 20, 700, false), new Item("07", "长靴01", 6, 0, 30, 40, 700, false), new Item("11", "短靴03", 6, 20, 30, 30, 800, false), new Item("10", "长靴02", 7, 0, 40, 60, 1000, false), new Item("15", "布鞋03", 7, 5, 65, 30, 1000, false), new Item("16", "短靴04", 7, 25, 40, 40, 1050, false) });
		// These are the default equipment; LoadItems replaces them when a saved entry is marked as
		// equipped.
		DB.hair = (Item)DB.hairs[0];
		DB.suit = (Item)DB.suits[0];
		DB.shoe = (Item)DB.shoes[0];
	}
	/// <summary>
	/// This is the XP needed to finish level lv: level 1 needs 100 and level 3 needs 200.
	/// </summary>
	public static System.Int32 MaxXP(System.Int32 lv) {
		return 50 * (lv + 1);
	}
	/// <summary>
	/// Level 1 gives 50 and level 5 gives 90.
	/// </summary>
	public static System.Int32 MaxEP(System.Int32 lv) {
		return 40 + lv * 10;
	}
	/// <summary>
	/// Sums MaxXP for every level below lv. For lv 3 that is 100 + 150 = 250; for lv 1 or less the
	/// loop never runs and the result is 0.
	/// </summary>
	public static System.Int32 TotalXPToLevel(System.Int32 lv) {
		var xp = 0;
		for (var i = 1; i < lv; i++) xp += DB.MaxXP(i);
		return xp;
	}
	/// <summary>
	/// Adds every price in all three catalogues, whether or not the item is owned.
	/// </summary>
	public static System.Int32 TotalMoney() {
		var money = 0;
		Item item = null;
		foreach (var entry in DB.hairs) {
			item = (Item)entry;
			money += item.price;
		}
		foreach (var entry in DB.suits) {
			item = (Item)entry;
			money += item.price;
		}
		foreach (var entry in DB.shoes) {
			item = (Item)entry;
			money += item.price;
		}
		return money;
	}
	/// <summary>
	/// The equipped items' ep values act as percentages that reduce the multiplier. A combined ep
	/// of 30 gives 0.7, and a negative total pushes the result above 1.
	/// </summary>
	public static System.Single EPMultiplier() {
		return 1 - (DB.hair.ep + DB.suit.ep + DB.shoe.ep) * 0.01f;
	}
	/// <summary>
	/// With a combined xp of 25 the multiplier is 1.25. MPMultiplier below follows the same rule
	/// using mp.
	/// </summary>
	public static System.Single XPMultiplier() {
		return 1 + (DB.hair.xp + DB.suit.xp + DB.shoe.xp) * 0.01f;
	}
	public static System.Single MPMultiplier() {
		return 1 + (DB.hair.mp + DB.suit.mp + DB.shoe.mp) * 0.01f;
	}
	public static void LoadDances() {
		// Every entry must parse as an integer, and there must be no more entries than dances. If
		// there are fewer, the remaining dances keep their current high scores.
		var strs = EncryptedPlayerPrefs.GetString("Dances");
		var strs_array = strs.Split(new char[] { ',' });
		for (var i = 0; i < strs_array.Length; i++) {
			var score = System.Int32.Parse(strs_array[i]);
			var dance = (Dance)DB.dances[i];
			dance.highScore = score;
		}
	}
	public static void LoadItems() {
		System.String strs = null;
		System.String[] strs_array = null;
		var idx = 0;
		var bought = 0;
		Item item = null;
		strs = EncryptedPlayerPrefs.GetString("Hairs");
		strs_array = strs.Split(new char[] { ',' });
		idx = 0;
		// Each code means 0 for not owned, 1 for owned, and 2 or more for owned and equipped. If
		// several entries are 2 or more, the last one becomes equipped; if none are, the current
		// equipment stays.
		while (idx < strs_array.Length) {
			bought = System.Int32.Parse(strs_array[idx]);
			item = (Item)DB.hairs[idx];
			if (bought > 0) item.buy = true;
			else item.buy = false;
			if (bought > 1) DB.hair = item;
			idx++;
		}
		strs = EncryptedPlayerPrefs.GetString("Suits");
		strs_array = strs.Split(new char[] { ',' });
		idx = 0;
		while (idx < strs_array.Length) {
			bought = System.Int32.Parse(strs_array[idx]);
			item = (Item)DB.suits[idx];
			if (bought > 0) item.buy = true;
			else item.buy = false;
			if (bought > 1) DB.suit = item;
			idx++;
		}
		strs = EncryptedPlayerPrefs.GetString("Shoes");
		strs_array = strs.Split(new char[] { ',' });
		idx = 0;
		while (idx < strs_array.Length) {
			bought = System.Int32.Parse(strs_array[idx]);
			item = (Item)DB.shoes[idx];
			if (bought > 0) item.buy = true;
			else item.buy = false;
			if (bought > 1) DB.shoe = item;
			idx++;
		}
	}
	public static void SaveDances() {
		var strs = System.String.Empty;
		for (var i = 0; i < DB.dances.length; i++) {
			var dance = (Dance)DB.dances[i];
			strs += dance.highScore + ",";
		}
		// Substring removes the trailing comma, which requires at least one dance; with an empty
		// catalogue the length argument would be -1.
		EncryptedPlayerPrefs.SetString("Dances", strs.Substring(0, strs.Length - 1));
	}
	public static void SaveItems() {
		System.String strs = null;
		var idx = 0;
		Item item = null;
		strs = System.String.Empty;
		idx = 0;
		while (idx < DB.hairs.length) {
			item = (Item)DB.hairs[idx];
			// Compares references, so the equipped item is written as 2 even when its buy flag is
			// false, and LoadItems then reads it back as owned.
			if (item == DB.hair) strs += "2,";
			else if (item.buy) strs += "1,";
			else strs += "0,";
			idx++;
		}
		EncryptedPlayerPrefs.SetString("Hairs", strs.Substring(0, strs.Length - 1));
		strs = System.String.Empty;
		idx = 0;
		while (idx < DB.suits.length) {
			item = (Item)DB.suits[idx];
			if (item == DB.suit) strs += "2,";
			else if (item.buy) strs += "1,";
			else strs += "0,";
			idx++;
		}
		EncryptedPlayerPrefs.SetString("Suits", strs.Substring(0, strs.Length - 1));
		strs = System.String.Empty;
		idx = 0;
		while (idx < DB.shoes.length) {
			item = (Item)DB.shoes[idx];
			if (item == DB.shoe) strs += "2,";
			else if (item.buy) strs += "1,";
			else strs += "0,";
			idx++;
		}
		EncryptedPlayerPrefs.SetString("Shoes", strs.Substring(0, strs.Length - 1));
	}
}
