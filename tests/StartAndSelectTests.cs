/*
 * Covers the stage select after boot: the save loads and gameselect opens next to the kept scene.
 * Tests then swipe between stage pages, open level menus, unlock stages with coins, confirm a
 * level into its scene, and use the sound, help, ranking and home buttons. Saves are seeded with
 * Play.Coins, whose unlock and passed lists are comma-led strings such as ",5" and ",1-0". One
 * test reboots with keepSave so that saved prefs carry over.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PlayData;
using Xunit;

public class StartAndSelectTests
{
	[Fact]
	public void StartLoadsTheSaveKeepsTheUnitsAndOpensStageSelect()
	{
		Play.Boot(Play.Coins(250, ",5", ",1-0"));
		Assert.Equal(new[] { Host.KeptScene, "gameselect" }, Host.scenes);
		Assert.Equal(250, Play.Unmasked);
		Assert.Equal(",1-0", UserData.clearStageMission);
		Assert.NotNull(ControllerCenter.soundManager);
		Assert.NotNull(GameObject.FindGameObjectWithTag("AdUnit"));
		Assert.NotNull(GameObject.FindGameObjectWithTag("RankingUnit"));
		Assert.False(Play.Obj("Stage5").transform.Find("Locked").gameObject.activeSelf);

		// A plain boot starts with no coins and stage 5 locked.
		Play.Boot();
		Assert.Equal(0, Play.Unmasked);
		Assert.True(Play.Obj("Stage5").transform.Find("Locked").gameObject.activeSelf);
	}

	[Fact]
	public void TheFirstCommandFindsTheStageSelectStartedWithItsMusic()
	{
		// With settle 0 no time passes after start, yet the home music is already playing and the
		// first click raises no errors.
		Play.Boot(settle: 0f);
		Assert.True(Play.Sounding("bgmhome"));
		Program.Run(new[] { "click", "Stage1" });
		Assert.Empty(Host.errors);
		Play.Wait(0.5f);
		Assert.True(Play.Seen("LevelSelect"));
	}

	[Fact]
	public void SwipeMovesByPagesAndSnapsToAStage()
	{
		Play.Boot();
		StageSelectManager select = Play.Get<StageSelectManager>("StageSelectManager");
		Assert.False(Play.Get<Image>("ArrowL").enabled);
		// A 200 px drag to the left moves one page: position 1, left arrow shown, Scroller at x =
		// -480.
		Play.Drag(800, 600);
		Play.Wait(1f);
		Assert.Equal(1, select.currentPos);
		Assert.True(Play.Get<Image>("ArrowL").enabled);
		Assert.Equal(-480f, Play.Obj("Scroller").transform.localPosition.x, 1);
		Assert.Equal(-2f, Play.Obj("Slidee").transform.localPosition.x, 2);

		// A longer drag moves more pages; it stops at the last stage.
		Play.Drag(1000, 100);
		Play.Wait(1f);
		Play.Drag(1000, 100);
		Play.Wait(1f);
		// Two long drags stop at the last position, 8, with the right arrow hidden.
		Assert.Equal(8, select.currentPos);
		Assert.False(Play.Get<Image>("ArrowR").enabled);

		// On the long axis, with the panels stacked downward, a drag up brings the next panels:
		// on release, and when the finger leaves the range.
		GameObject wall = new GameObject("Wall");
		// Three panels stacked 100 apart downward; the range is a 200-square box centred at (100,
		// 100), spanning y 0 to 200.
		for (int i = 0; i < 3; i++) {
			Transform panel = new GameObject("Page" + i).transform;
			panel.SetParent(wall.transform);
			panel.position = new Vector3(0, -100 * i, 0);
		}
		GameObject range = new GameObject("Range");
		range.transform.position = new Vector3(100, 100, 0);
		range.AddComponent<BoxCollider2D>().size = new Vector2(200, 200);
		SwipeManager swipe = new GameObject("LongSwipe").AddComponent<SwipeManager>();
		swipe.scrollWall = wall;
		swipe.scrollRange = range;
		swipe.sideOrLong = 2;
		swipe.active = true;
		Play.Wait(0.1f);
		// A 60 px upward drag, released inside the range, snaps to page 1 with the wall raised to
		// y = 100.
		Program.Run(new[] { "drag", "100", "60", "100", "120" });
		Play.Wait(1f);
		Assert.Equal(1, swipe.currentPoint);
		Assert.Equal(100f, wall.transform.position.y, 1);
		// From 100 to 260 the finger crosses the range's top edge at 200, and the wall snaps to
		// page 2 at y = 200.
		Program.Run(new[] { "drag", "100", "100", "100", "260" });
		Play.Wait(1f);
		Assert.Equal(2, swipe.currentPoint);
		Assert.Equal(200f, wall.transform.position.y, 1);
	}

	[Fact]
	public void LevelMenuShowsMarksMissionsAndShutsUnclearedLevels()
	{
		// Passed ",1-0" marks stage 1 Easy as cleared: Easy shows its clear mark, Normal is
		// unmasked and Hard stays masked.
		Play.Boot(Play.Coins(0, "", ",1-0"));
		Play.Press("Stage1");
		Play.Wait(0.5f);
		Assert.True(Play.Seen("LevelSelect"));
		Assert.True(Play.Get<Image>("ClearEasy").enabled);
		Assert.False(Play.Get<Image>("ClearNormal").enabled);
		Assert.False(Play.Active("MaskNormal"));
		Assert.True(Play.Active("MaskHard"));
		Assert.Equal("チーズ 20こ", Play.Text("MissionNormal"));

		// Hard is shut: its press is ignored; Normal is open.
		Play.Press("Hard");
		Assert.False(Play.Active("ConfirmDialog"));
		Play.Press("Normal");
		Assert.True(Play.Active("ConfirmDialog"));
		Assert.Equal("チーズを20こ集めろ！\nチーズ 20こ (制限時間 60秒)", Play.Text("Description"));
	}

	[Fact]
	public void UnlockTakesCoinsOnlyWhenThereAreEnough()
	{
		// With 150 coins, stage 6 costs 200 so Yes is hidden; stage 5 costs 100, and buying it
		// leaves 50.
		Play.Boot(Play.Coins(150));
		Play.Press("Stage6");
		Assert.True(Play.Active("UnlockDialog"));
		Assert.Equal("200", Play.Text("Cost"));
		Assert.False(Play.Active("Yes"));
		Play.Press("No");

		Play.Press("Stage5");
		Assert.Equal("100", Play.Text("Cost"));
		Play.Press("Yes");
		Assert.False(Play.Obj("Stage5").transform.Find("Locked").gameObject.activeSelf);
		Assert.Equal(50, Play.Unmasked);
		PlayerPrefs.Save();

		// After PlayerPrefs.Save, a keepSave reboot keeps the 50 coins and the ",5" unlock, so
		// stage 5 opens its level menu.
		Play.Boot(null, true);
		Assert.Equal(50, Play.Unmasked);
		Assert.Equal(",5", UserData.unlockStage);
		Play.Press("Stage5");
		Assert.True(Play.Active("LevelSelect"));
	}

	[Fact]
	public void ConfirmedLevelFadesIntoTheRunAndCancelCloses()
	{
		Play.Boot();
		// Moving to page 1 first lets the final check see that the page survives the trip through
		// the run.
		Play.Drag(800, 600);
		Play.Wait(1f);
		Play.Press("Stage1");
		Play.Wait(0.5f);
		Play.Press("Easy");
		// No on the confirm dialog closes the level menu.
		Play.Press("No");
		Assert.False(Play.Active("LevelSelect"));
		Play.Wait(0.5f);

		Play.Enter(1, "Easy", false);
		// Confirming loads stage 1's scene beside the kept scene and records stage 1, level 0.
		Assert.Equal(new[] { Host.KeptScene, "sc1" }, Host.scenes);
		Assert.Equal(1, UserData.select_stageNo);
		Assert.Equal(0, UserData.select_level);
		Assert.NotNull(Play.Car);

		Play.Press("Start");
		Play.Wait(1.5f);
		Play.Tap();
		Play.Wait(1f);
		Play.Press("GiveUp");
		Play.Wait(3f);
		// Home after giving up returns to gameselect on page 1.
		Play.Press("Home");
		Play.Wait(1.5f);
		Assert.Equal("gameselect", Application.loadedLevelName);
		Assert.Equal(1, Play.Get<StageSelectManager>("StageSelectManager").currentPos);
	}

	[Fact]
	public void PanelSwitchesSoundOpensHelpShowsTheBoardAndGoesHome()
	{
		Play.Boot();
		// Sound toggles the volume between 0 and 100, swapping its icon and stopping the home
		// music.
		Play.Press("Sound");
		Assert.Equal(0, UserData.soundVolume);
		Assert.True(Play.Get<Image>("SoundOff").enabled);
		Assert.False(Play.Sounding("bgmhome"));
		Play.Press("Sound");
		Assert.Equal(100, UserData.soundVolume);
		Assert.True(Play.Get<Image>("SoundOn").enabled);

		Play.Press("Help");
		Assert.Equal(960, Play.Get<RawImage>("HelpImage").texture.width);
		Play.Press("CloseHelp");
		Assert.False(Play.Active("HelpPopup"));

		// Ranking prints a leaderboard line to the console; Home from the panel opens the garage.
		Assert.Contains("[leaderboard] stage 0 level 0", Play.Printed(() => Play.Press("Ranking")));
		Play.Press("Home");
		Assert.Equal("garage", Application.loadedLevelName);
	}
}
