/*
 * A wardrobe panel for the "Manami" character, with hair, suit and shoe lists that can be tried
 * on, bought from the "MP" balance and, for hair, tinted with colour sliders. SetItems picks the
 * category, resets currentItem to the equipped item and moves the camera, while SetItem dresses
 * the girl and saves to DB only items marked bought. Pressing try-on clears expand, which swaps
 * the list for a buy/back bar and frees the camera every Update. Close or FinishTryItem then
 * re-dresses the girl in the saved item. A purchase opens a GUIMessage on the same GameObject,
 * which answers through MessageCallback.
 */
using UnityEngine;

using System;

[Serializable]
public class GUIMakeup : GUIScrollWindow
{
	/// <summary>
	/// Found on the "Manami" object in Start; every hair, suit, shoe and mood change goes to it.
	/// </summary>
	public Girl girl;
	/// <summary>
	/// Mood applied when the panel closes; Start saves the girl's mood from before "Gimon", and
	/// trying on or buying overwrite it.
	/// </summary>
	public string savedMood;
	/// <summary>
	/// True shows the full category list; false is try-on mode, showing only the buy and back
	/// buttons.
	/// </summary>
	public bool expand = true;
	/// <summary>
	/// Compared by reference with DB.hairs, DB.suits and DB.shoes to pick the category in every
	/// method.
	/// </summary>
	public UnityScript.Lang.Array currentItems;
	/// <summary>
	/// The item worn in the current category, whether equipped or only being tried on.
	/// </summary>
	public Item currentItem;

	public virtual void Start()
	{
		// The panel fills the screen below a 32-unit top strip.
		Create(0.0f, 32.0f, DB.width, DB.height - 32);
		RightIn(0.25f);
		GameObject manami = GameObject.Find("Manami");
		girl = (Girl)manami.GetComponent(typeof(Girl));
		savedMood = girl.mood;
		girl.SetMood("Gimon");
		SetItems(DB.suits);
	}

	/// <summary>
	/// Any list other than the three DB lists only replaces currentItems, leaving currentItem and
	/// the camera as they were.
	/// </summary>
	public virtual void SetItems(UnityScript.Lang.Array items)
	{
		currentItems = items;
		Game cameraControl = (Game)Camera.main.GetComponent(typeof(Game));
		if (items == DB.hairs)
		{
			currentItem = DB.hair;
			cameraControl.HeadView();
		}
		else
		{
			if (items == DB.suits)
			{
				currentItem = DB.suit;
				cameraControl.BodyView();
			}
			else
			{
				if (items == DB.shoes)
				{
					currentItem = DB.shoe;
					cameraControl.FeetView();
				}
			}
		}
	}

	/// <summary>
	/// The model is swapped only when the item differs from the one worn, and DB is written only
	/// when item.buy is set. An unbought item is worn without being saved, so FinishTryItem can put
	/// the saved one back.
	/// </summary>
	public virtual void SetItem(Item item)
	{
		if (currentItems == DB.hairs)
		{
			if (currentItem != item)
			{
				girl.SetHair(item.id);
			}
			if (item.buy)
			{
				DB.hair = item;
				DB.SaveItems();
			}
		}
		else
		{
			if (currentItems == DB.suits)
			{
				if (currentItem != item)
				{
					girl.SetSuit(item.id);
				}
				if (item.buy)
				{
					DB.suit = item;
					DB.SaveItems();
				}
			}
			else
			{
				if (currentItems == DB.shoes)
				{
					if (currentItem != item)
					{
						girl.SetShoe(item.id);
					}
					if (item.buy)
					{
						DB.shoe = item;
						DB.SaveItems();
					}
				}
			}
		}
		// After a repeat call with the same item, such as MessageCallback after a purchase, both
		// the model swap and this unload are skipped.
		if (currentItem != item)
		{
			Resources.UnloadUnusedAssets();
		}
		currentItem = item;
	}

	/// <summary>
	/// Ends try-on by re-dressing the girl in the saved DB item; SetItems then resets currentItem
	/// to it. "Kuru" becomes the mood Close applies later.
	/// </summary>
	public virtual void FinishTryItem()
	{
		expand = true;
		if (currentItems == DB.hairs)
		{
			girl.SetHair(DB.hair.id);
		}
		else
		{
			if (currentItems == DB.suits)
			{
				girl.SetSuit(DB.suit.id);
			}
			else
			{
				if (currentItems == DB.shoes)
				{
					girl.SetShoe(DB.shoe.id);
				}
			}
		}
		girl.SetMood("Gimon");
		SetItems(currentItems);
		savedMood = "Kuru";
	}

	/// <summary>
	/// GUIMessage calls this through SendMessage with the pressed label; only the confirm label
	/// does anything, and the other labels are ignored here.
	/// </summary>
	public virtual void MessageCallback(string button)
	{
		if (button == "好的")
		{
			expand = true;
			savedMood = "YoroA";
			currentItem.buy = true;
			// For example, a balance of 500 and a price of 300 stores 200. The confirm button is
			// offered only when the balance covered the price as the dialog opened.
			int money = EncryptedPlayerPrefs.GetInt("MP") - currentItem.price;
			EncryptedPlayerPrefs.SetInt("MP", money);
			// currentItem is already worn, so SetItem skips the swap but now saves it because buy
			// is true.
			SetItem(currentItem);
		}
	}

	public virtual void ResetHair(Item hair)
	{
		// Resets the shared colourable material of the given hair to the fixed tint (0.35, 0.3,
		// 0.25).
		Material material = (Material)Resources.Load("Hair/" + hair.id + "/Materials/Colorable");
		material.color = new Color(0.35f, 0.3f, 0.25f);
	}

	public override void Update()
	{
		base.Update();
		if (!expand)
		{
			Game cameraControl = (Game)Camera.main.GetComponent(typeof(Game));
			cameraControl.FreeCamera();
		}
	}

	public override void Close()
	{
		// From try-on mode, back or Escape only returns to the list; the panel closes only from
		// list mode.
		if (expand)
		{
			Game cameraControl = (Game)Camera.main.GetComponent(typeof(Game));
			cameraControl.ResetCamera();
			RightOut(0.25f);
			StartCoroutine_Auto(DestroyAfterSeconds(0.25f));
			girl.SetMood(savedMood);
		}
		else
		{
			FinishTryItem();
		}
	}

	public virtual void OnGUI()
	{
		BeginGUI();
		if (expand)
		{
			if (GUILayout.Button("返回"))
			{
				Close();
			}
			GUILayout.BeginHorizontal("box");
			if (GUILayout.Button("发型"))
			{
				SetItems(DB.hairs);
			}
			if (GUILayout.Button("服装"))
			{
				SetItems(DB.suits);
			}
			if (GUILayout.Button("鞋"))
			{
				SetItems(DB.shoes);
			}
			GUILayout.EndHorizontal();
			if (currentItems == DB.hairs)
			{
				// The hair list is 90 units shorter to leave room for the colour sliders drawn
				// below it.
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(DB.height - 186.0f));
			}
			else
			{
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(width), GUILayout.Height(DB.height - 96.0f));
			}
			for (int i = 0; i < currentItems.length; i++)
			{
				Item item = (Item)currentItems[i];
				// This is the item level minus the player level. A gap above 1 hides the item, a
				// gap of 1 shows it locked, and 0 or less makes it usable. For a level-5 player, a
				// level-6 item shows "unlock" and a level-7 item is hidden.
				int levelGap = item.lv - EncryptedPlayerPrefs.GetInt("LV");
				if (levelGap > 1)
				{
					continue;
				}
				GUILayout.BeginVertical("Box");
				GUILayout.BeginHorizontal();
				GUILayout.Label(item.name, GUI.skin.GetStyle("Text_Left"));
				GUILayout.Label(item.price + "G", GUI.skin.GetStyle("Text_Right"));
				GUILayout.EndHorizontal();
				// ep, xp and mp are percentages, and the sign chooses the wording. A value of zero
				// prints no line.
				if (item.ep > 0.0f)
				{
					GUILayout.Label("减少" + item.ep.ToString("#.0") + "%体能消耗");
				}
				else
				{
					if (item.ep < 0.0f)
					{
						GUILayout.Label("增加" + (-item.ep).ToString("#.0") + "%体能消耗");
					}
				}
				if (item.xp > 0.0f)
				{
					GUILayout.Label("增加" + item.xp.ToString("#.0") + "%经验奖励");
				}
				else
				{
					if (item.xp < 0.0f)
					{
						GUILayout.Label("减少" + (-item.xp).ToString("#.0") + "%经验奖励");
					}
				}
				if (item.mp > 0.0f)
				{
					GUILayout.Label("增加" + item.mp.ToString("#.0") + "%现金奖励");
				}
				else
				{
					if (item.mp < 0.0f)
					{
						GUILayout.Label("减少" + (-item.mp).ToString("#.0") + "%现金奖励");
					}
				}
				if (levelGap <= 0)
				{
					if (item == currentItem)
					{
						GUILayout.Label("正在使用", GUI.skin.GetStyle("Text_Center"));
					}
					else
					{
						if (item.buy)
						{
							if (GUILayout.Button("使用"))
							{
								SetItem(item);
							}
						}
						else
						{
							if (GUILayout.Button("试穿"))
							{
								// Try-on mode is set before SetItem, which wears the item without
								// saving it because it is not bought.
								expand = false;
								SetItem(item);
								girl.SetMood("YoroA");
							}
						}
					}
				}
				else
				{
					GUILayout.Label("(" + item.lv + "级解锁)", GUI.skin.GetStyle("Text_Center"));
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndScrollView();
			// Records the list area so GUIScrollWindow can test whether a touch began inside it.
			scrollRect = GUILayoutUtility.GetLastRect();
			if (currentItems == DB.hairs)
			{
				// The sliders edit the shared material asset for the worn hair one channel at a
				// time, each channel kept in 0.25 to 0.75. The result is then copied onto the
				// girl's instanced "Colorable" materials so the worn model shows it.
				Material material = (Material)Resources.Load("Hair/" + currentItem.id + "/Materials/Colorable");
				GUILayout.BeginVertical("Box");
				GUILayout.BeginHorizontal();
				GUILayout.Label("红", GUILayout.Width(16.0f));
				float r = GUILayout.HorizontalSlider(material.color.r, 0.25f, 0.75f);
				Color colorR = material.color;
				colorR.r = r;
				material.color = colorR;
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("绿", GUILayout.Width(16.0f));
				float g = GUILayout.HorizontalSlider(material.color.g, 0.25f, 0.75f);
				Color colorG = material.color;
				colorG.g = g;
				material.color = colorG;
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label("蓝", GUILayout.Width(16.0f));
				float b = GUILayout.HorizontalSlider(material.color.b, 0.25f, 0.75f);
				Color colorB = material.color;
				colorB.b = b;
				material.color = colorB;
				GUILayout.EndHorizontal();
				GUILayout.EndVertical();
				foreach (Material hairMaterial in girl.hairMaterials)
				{
					if (hairMaterial.name == "Colorable (Instance)")
					{
						hairMaterial.color = material.color;
					}
				}
			}
		}
		else
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button(currentItem.price + "G购买"))
			{
				GUIMessage message = (GUIMessage)gameObject.AddComponent(typeof(GUIMessage));
				// The balance is checked when the dialog opens. When it falls short, the choices
				// offered are ones MessageCallback ignores.
				if (EncryptedPlayerPrefs.GetInt("MP") < currentItem.price)
				{
					message.Init("现金不足，您可以选择：", new string[]
					{
						"免费获取",
						"充值",
						"算了"
					});
				}
				else
				{
					message.Init("您愿意花" + currentItem.price + "G购买" + currentItem.name + "吗？", new string[]
					{
						"好的",
						"算了"
					});
				}
			}
			if (GUILayout.Button("返回"))
			{
				Close();
			}
			GUILayout.EndHorizontal();
		}
		EndGUI();
	}
}
