using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DesignerTests : GameTest
{
	// The designer's panel: the game's own test GUI, drawn by a script of the designer's.
	public class Panel : MonoBehaviour
	{
		public void OnGUI()
		{
			Game game = (Game)GetComponent(typeof(Game));
			game.BGTest();
			game.cameraTrans.OnGUI();
		}
	}

	[Fact]
	public void DesignFiguresAndForcedSave()
	{
		Game game = StartGame();
		string log = Log(() => game.Design(5));
		Assert.Contains("在5级时全部解锁\n全部商品总价为26350元\n此时有700元现金，购买全部物品需要支付25650元虚拟币", log);
		Assert.Contains("跳舞时间:1.1666666小时", log);
		game.InitializePlayerPrefs_ForceNew();
		Assert.Equal(new[] { 10, 1000 }, new[] { "LV", "MP" }.Select(EncryptedPlayerPrefs.GetInt));
	}

	[Fact]
	public void BackgroundAndCameraTestPanelsDrawAndAct()
	{
		Game game = StartGame();
		game.gameObject.AddComponent<Panel>();
		Engine.Step(1);
		Assert.Contains("[BG] [前] [后] [左] [右]", Engine.ScreenText);
		Assert.EndsWith("<0.00>\n<18.00>\n<16.00>", Engine.ScreenText);
		Engine.Click("左");
		Engine.SetSlider(0, 30);
		Engine.Step(1);
		Assert.Equal(-8, game.manami.transform.position.x);
		Assert.Equal(30, game.cameraTrans.endAngle);
		Engine.Click("BG");
		Engine.Step(1);
		Assert.NotNull(game.BGTrans);
	}

	[Fact]
	public void WindowStackPrints()
	{
		StartGame();
		Engine.Click("跳舞");
		Engine.Step(10);
		Assert.Equal("Main Camera (GUIDance)\n", Log(() => GUIWindow.GetWindow(0).PrintStack()));
	}

	[Fact]
	public void ItemsCheckTheirPriceAndSort()
	{
		Item plain = (Item)DB.hairs[0], shortHair = (Item)DB.hairs[1], overpriced = new Item("04", "短发01", 1, 10, 0, 0, 150, false);
		Assert.Equal(string.Empty, Log(plain.Check) + Log(shortHair.Check));
		Assert.Equal("短发01有毛病\n", Log(overpriced.Check));
		List<Item> suits = DB.suits.Cast<Item>().ToList();
		suits.Sort(Item.SortByPrice);
		Assert.Equal(new[] { 1700, 0 }, new[] { suits.First().price, suits.Last().price });
		suits.Sort(Item.SortByXP);
		Assert.Equal("EVA Cosplay", suits.First().name);
		suits.Sort(Item.SortByEP);
		Assert.Equal("牛仔", suits.First().name);
		suits.Sort(Item.SortByMP);
		Assert.Equal("FFX Cosplay", suits.First().name);
	}
}
