using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void EncryptedValuesComeBackOnlyUnderTheirKey()
	{
		EncryptedPlayerPrefs.Initialize(Util.GetAndroidID());
		EncryptedPlayerPrefs.SetInt("MP", 4321);
		EncryptedPlayerPrefs.SetString("Hair", "Twin tails");
		Restart();
		EncryptedPlayerPrefs.Initialize(Util.GetAndroidID());
		Assert.True(EncryptedPlayerPrefs.HasKey("MP"));
		Assert.Equal(4321, EncryptedPlayerPrefs.GetInt("MP"));
		Assert.Equal("Twin tails", EncryptedPlayerPrefs.GetString("Hair"));
		string file = File.ReadAllText(Path.Combine(saveDir, "PlayerPrefs.json"));
		Assert.DoesNotContain("4321", file);
		Assert.DoesNotContain("Twin tails", file);
		Assert.DoesNotContain("Hair", file);

		EncryptedPlayerPrefs.Initialize("another device");
		Assert.False(EncryptedPlayerPrefs.HasKey("MP"));
		Assert.Equal(0, EncryptedPlayerPrefs.GetInt("MP"));
		Assert.Equal(string.Empty, EncryptedPlayerPrefs.GetString("Hair"));
	}
}
