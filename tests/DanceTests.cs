using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DanceTests : GameTest
{
	static void OpenDances()
	{
		Engine.Click("跳舞");
		Engine.Step(10);
	}

	// A tap, then the given frames; each gap follows the tap before it.
	static void Taps(params int[] gaps)
	{
		foreach (int gap in gaps) {
			Engine.QueueTouch(TouchPhase.Began, new Vector2(240, 400));
			Engine.Step(gap);
		}
	}

	// The beat line's last word: the last group's rating.
	static string Hit() => Engine.ScreenText.Split('\n')[0].Split(' ').Last();

	[Fact]
	public void DanceListShowsUnlockedDancesReadMeAndStartsADance()
	{
		StartGame();
		OpenDances();
		string list = Engine.ScreenText;
		Assert.Contains("Tell Your World 0分10秒\n消耗2点体能 最高分0\n[开始]", list);
		Assert.Contains("恋爱循环 0分10秒\n消耗2点体能 最高分0\n(2级解锁)", list);
		Assert.DoesNotContain("Sweet Magic", list);
		Engine.Click("说明");
		Engine.Step(10);
		Assert.Contains("4.体能值每分钟恢复1点。", Engine.ScreenText);
		Engine.Click("返回", 1);
		Engine.Step(10);
		Assert.DoesNotContain("4.体能值每分钟恢复1点。", Engine.ScreenText);
		Engine.Click("开始", 1);
		Engine.Step(10);
		Assert.Equal("Galaxias", ((DanceManager)GameObject.Find("Manami").GetComponent(typeof(DanceManager))).dance.name);
		Assert.Equal(48, EncryptedPlayerPrefs.GetInt("EP"));
		Assert.Empty(GUIWindow.windows);
	}

	[Fact]
	public void TooLittleEnergyIsRestoredForMoneyOrOffersWaysToGetMoney()
	{
		StartGame();
		EncryptedPlayerPrefs.SetInt("EP", 1);
		OpenDances();
		Assert.DoesNotContain("[开始]", Engine.ScreenText);
		Engine.Click("49G恢复体能");
		Engine.Step(10);
		Assert.Contains("体力不足，您愿意花49G恢复体力吗？\n[好的] [算了]", Engine.ScreenText);
		Engine.Click("好的");
		Engine.Step(10);
		Assert.Equal(50, EncryptedPlayerPrefs.GetInt("EP"));
		Assert.Equal(51, EncryptedPlayerPrefs.GetInt("MP"));
		Assert.Contains("[开始]", Engine.ScreenText);

		EncryptedPlayerPrefs.SetInt("EP", 1);
		EncryptedPlayerPrefs.SetInt("MP", 10);
		Engine.Step(1);
		Engine.Click("49G恢复体能");
		Engine.Step(10);
		Assert.Contains("现金不足，您可以选择：\n[免费获取] [充值] [算了]", Engine.ScreenText);
	}

	[Fact]
	public void ADanceFollowsTheSongScoresTheBeatPausesAndPaysAtTheEnd()
	{
		Game game = StartGame();
		EncryptedPlayerPrefs.SetInt("XP", 99);
		OpenDances();
		Engine.Click("开始");
		Engine.Step(5);
		GameObject manami = GameObject.Find("Manami");
		DanceManager dm = (DanceManager)manami.GetComponent(typeof(DanceManager));
		Anim anim = (Anim)manami.GetComponent(typeof(Anim));
		AudioSource audio = (AudioSource)game.GetComponent(typeof(AudioSource));
		Assert.True(audio.isPlaying);
		Assert.Equal(audio.time - 0.06f, anim.time, 4);
		Texture background = game.BG;
		Taps(15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15, 40);
		Assert.Equal(4, dm.totalPerfect);
		Assert.Equal("YoroA", ((Girl)manami.GetComponent(typeof(Girl))).mood);
		Assert.NotSame(background, game.BG);
		Assert.Contains("完美", Engine.ScreenText);

		Engine.QueueKey(KeyCode.Escape);
		Engine.Step(1);
		Assert.False(audio.isPlaying);
		Assert.Equal(GameObject.Find("o01_J_Hip").transform.position.y, game.cameraTrans.center.y, 3);
		Assert.Equal("双击屏幕可拍照\n[继续跳舞] [结束跳舞]", Engine.ScreenText);
		string photos = "/mnt/sdcard/DCIM/Camera/";
		string[] before = Directory.Exists(photos) ? Directory.GetFiles(photos) : new string[0];
		Engine.QueueTouch(TouchPhase.Ended, new Vector2(240, 400), tapCount: 2);
		Engine.Step(2);
		string photo = Directory.GetFiles(photos).Except(before).Single();
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(photo)[..4]);
		File.Delete(photo);
		Engine.QueueKey(KeyCode.Escape);
		Engine.Step(1);
		Assert.True(audio.isPlaying);

		Engine.Step(300);
		Assert.Matches(@"^\n\n完美:4\n不错:0\n一般:0\n失误:0\n金钱\+2\n经验\+2\n\[结束\]\n等级:2 1/150\n新纪录:\d+$", Engine.ScreenText);
		Engine.Click("结束");
		Engine.Step(2);
		Assert.Equal(new[] { 2, 1, 102 }, new[] { "LV", "XP", "MP" }.Select(EncryptedPlayerPrefs.GetInt));
		Assert.Equal(dm.score, ((Dance)DB.dances[0]).highScore);
		Assert.StartsWith(dm.score + ",", EncryptedPlayerPrefs.GetString("Dances"));
		Assert.False(manami.GetComponent(typeof(DanceManager)));
		Assert.Same(Resources.Load("Animation/Idle"), anim.clip);
		Assert.StartsWith("等级2 体能48/60 现金102G", Engine.ScreenText);
	}

	[Fact]
	public void GroupsOfFourTapsScoreByTheirEvennessAndTempo()
	{
		StartGame();
		OpenDances();
		Engine.Click("开始");
		Engine.Step(5);
		DanceManager dm = (DanceManager)GameObject.Find("Manami").GetComponent(typeof(DanceManager));
		Girl girl = (Girl)dm.GetComponent(typeof(Girl));
		Taps(15, 15, 15, 15);
		Assert.Equal("完美", Hit());
		Taps(15, 15, 17, 15);
		Assert.Equal("不错", Hit());
		Assert.Equal("YoroA", girl.mood);
		Taps(15, 15, 19, 15);
		Assert.Equal("一般", Hit());
		Assert.Equal("Defo", girl.mood);
		int score = dm.score;
		Taps(15, 15, 22, 5, 5, 5, 5);
		Assert.Equal(new[] { 2, 1, 1, 1 }, new[] { dm.totalPerfect, dm.totalGood, dm.totalBad, dm.totalMiss });
		Assert.Equal(score, dm.score);
		Assert.InRange(score, 140, 150);
	}

	[Fact]
	public void EachBackgroundTransitionRunsToItsEndDuringADance()
	{
		Game game = StartGame();
		OpenDances();
		Engine.Click("开始");
		Engine.Step(5);
		for (int kind = 0; kind <= 6; kind++) {
			Texture2D old = (Texture2D)game.BG, next = game.RandomBG();
			game.BGTrans = ImageTransition.Create(kind, 1f);
			game.BG = game.BGTrans.SetTexture(next, old);
			Engine.Step(15);
			Assert.NotNull(game.BGTrans);
			Engine.Step(17);
			Assert.Null(game.BGTrans);
			Assert.Same(next, game.BG);
		}
	}
}
