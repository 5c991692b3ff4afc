/*
 * Checks the game-over panel and the free gift. A run is ended by giving up, after which the tests
 * press panel buttons or tap the screen and let time pass. They then check what is shown, the
 * sound, the scene stack and the coins, both in memory and saved with the XOR mask. Which extras
 * the panel offers depends on the stored play count, so the tests either count plays within one
 * boot or seed the count through Play.Boot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PlayData;
using Xunit;

public class PanelAndGiftTests
{
	/// <summary>
	/// Giving up and waiting 2.5 seconds is the game over used throughout. The panel has risen
	/// within that time.
	/// </summary>
	static void GameOver()
	{
		Play.Press("GiveUp");
		Play.Wait(2.5f);
	}

	[Fact]
	public void ThePanelComesUpWithFlagsFromThePlayCount()
	{
		Play.Boot();
		Play.Enter(0);
		float down = Play.Obj("Panel").transform.position.y;
		string shared = Play.Printed(GameOver);
		Assert.True(Play.Seen("Retry") && Play.Seen("Home") && Play.Seen("Ranking"));
		// The panel stands 50 units higher than before, compared to two decimal places.
		Assert.Equal(down + 50f, Play.Obj("Panel").transform.position.y, 2);
		Assert.False(Play.Active("AdMovie") || Play.Active("Gift"));
		Assert.DoesNotContain("[share]", shared);

		// The second play: the gift (every 2nd) and the share sheet (before every 3rd).
		Play.Press("Retry");
		Play.Wait(1f);
		shared = Play.Printed(GameOver);
		Assert.True(Play.Seen("Gift"));
		Assert.False(Play.Active("AdMovie"));
		Assert.Contains("[share] SelfDestruct【アプリ版マリカー？】", shared);

		// The third: the movie would be offered, but no movie is ever ready here; the gift not
		// taken is still there.
		Play.Press("Retry");
		Play.Wait(1f);
		GameOver();
		Assert.False(Play.Active("AdMovie"));
		Assert.True(Play.Seen("Gift"));
	}

	[Fact]
	public void PanelButtonsSoundHelpAndHome()
	{
		Play.Boot();
		Play.Enter(0);
		GameOver();
		Play.Press("Sound");
		Assert.Equal(0, UserData.soundVolume);
		Assert.True(Play.Get<Image>("SoundOff").enabled && !Play.Get<Image>("SoundOn").enabled);
		Assert.False(Play.Sounding("bgm0"));
		Play.Press("Sound");
		Assert.Equal(100, UserData.soundVolume);
		Assert.True(Play.Get<Image>("SoundOn").enabled);

		Play.Press("Help");
		Assert.True(Play.Seen("HelpImage"));
		Play.Press("Help");
		Assert.False(Play.Active("HelpPopup"));

		Play.Press("Home");
		Assert.True(Play.Sounding("push_hi"));
		Play.Wait(1f);
		Assert.Equal("gameselect", Application.loadedLevelName);
		Assert.True(Play.Sounding("bgmhome"));
	}

	[Fact]
	public void RatingPaysItsRewardOnceAndStopsAsking()
	{
		Play.Boot();
		Play.Enter(0);
		GameOver();
		int coins = Play.Unmasked;
		// Setting isRate to 1 stands for a rating. Within 0.6 seconds it turns into 2 and 100
		// coins are added and saved. A second 1 stays 1 and pays nothing more.
		PlayerPrefs.SetInt("isRate", 1);
		Play.Wait(0.6f);
		Assert.Equal(2, PlayerPrefs.GetInt("isRate"));
		Assert.Equal(coins + 100, Play.Unmasked);
		Assert.Equal(coins + 100, Play.Saved("cheese") ^ LocalData.MaskCode);
		PlayerPrefs.SetInt("isRate", 1);
		Play.Wait(1f);
		Assert.Equal(1, PlayerPrefs.GetInt("isRate"));
		Assert.Equal(coins + 100, Play.Unmasked);
	}

	[Fact]
	public void TheFreeGiftOpensOnATouchAndAddsItsCoins()
	{
		// The play count is seeded as "i" followed by 1 XORed with LocalData.MaskCode, in the same
		// masked form as the other saved numbers, so this game over brings up the gift.
		Play.Boot(new System.Collections.Generic.Dictionary<string, string> { { "playcount", "i" + (1 ^ LocalData.MaskCode) } });
		Play.Enter(0);
		GameOver();
		Play.Press("Gift");
		Play.Wait(0.1f);
		// The gift opens the "freegift" scene on top of "sc1". Its removal after the second tap is
		// checked below.
		Assert.Equal(new[] { Host.KeptScene, "sc1", "freegift" }, Host.scenes);
		Assert.False(Play.Seen("Retry"));
		Assert.True(Play.Seen("GiftTouch"));
		Play.Tap(500, 300);
		Play.Wait(3.5f);
		int gift = int.Parse(Play.Text("GiftValue"));
		// The gift value lies between 50 and 59 inclusive.
		Assert.InRange(gift, 50, 59);
		Assert.True(Play.Get<ParticleSystem>("Confetti").isPlaying);
		int before = Play.Unmasked;

		Play.Tap(500, 300);
		Play.Wait(1.5f);
		Assert.Equal(new[] { Host.KeptScene, "sc1" }, Host.scenes);
		Assert.Equal(before + gift, Play.Unmasked);
		Assert.Equal(before + gift, Play.Saved("cheese") ^ LocalData.MaskCode);
		// The stored gift time is saved masked and matches the in-memory UserData.lastGiftTime.
		Assert.Equal(UserData.lastGiftTime, Play.Saved("lastgiftdate") ^ LocalData.MaskCode);
		Assert.Equal((before + gift).ToString(), Play.Text("Coin"));
		Assert.True(Play.Seen("Retry"));
		Assert.False(Play.Active("Gift"));
	}
}
