/*
 * Checks the mission rules end to end. Each test boots the game through Play, sometimes with start
 * data, and enters a stage, sometimes at a named level. It then moves the car or a police car with
 * Play.Place and lets game time run with Play.Wait or Play.Until. Finally it reads the mission
 * texts, which objects are active, the game manager's counters and what was saved. Every test
 * starts with its own Play.Boot, so no progress carries over from another test.
 */
using System.Linq;
using UnityEngine;
using PlayData;
using Mission;
using Xunit;

public class MissionTests
{
	/// <summary>
	/// Police cars are found only by the "Enemy" tag, so the counts below include every object with
	/// that tag.
	/// </summary>
	static GameObject[] Police() { return GameObject.FindGameObjectsWithTag("Enemy"); }
	/// <summary>
	/// Each pickup takes the first active cheese above y = -1 and places the car on its x and z. A
	/// cheese lying lower is skipped. If no cheese qualifies, First throws and the test fails.
	/// </summary>
	static void Collect(int n)
	{
		for (int i = 0; i < n; i++) {
			GameObject cheese = Host.Objects.First(g => g.name == "Cheese(Clone)" && g.activeInHierarchy && g.transform.position.y > -1f);
			Play.Place(Play.Car, cheese.transform.position.x, cheese.transform.position.z);
		}
	}

	[Fact]
	public void TheMissionIsShownAtTheStartWithItsPoliceOrNone()
	{
		Play.Boot();
		Play.Enter(1);
		Assert.True(Play.Seen("MissionInfo"));
		Assert.Equal("チーズを10こ集めろ！", Play.Text("MissionText"));
		Assert.Equal("10", Play.Text("MissionNorm"));
		Assert.StartsWith("0:59:", Play.Text("RealTime"));
		// Stage 1 has exactly one police car, while stage 4 below has none once three seconds have
		// passed.
		Assert.Single(Police());
		Play.Wait(3f);
		Assert.False(Play.Seen("MissionInfo"));

		Play.Boot();
		Play.Enter(4);
		Play.Wait(3f);
		Assert.Empty(Police());

		// An endless run after it has its own police.
		Play.Press("GiveUp");
		Play.Wait(2.5f);
		Play.Press("Home");
		Play.Wait(1f);
		Play.Enter(0);
		Assert.Equal(3, Police().Length);
	}

	[Fact]
	public void CheeseCountsUpToTheNormAndClears()
	{
		Play.Boot();
		Play.Enter(1);
		// Nine pickups show "9" but don't clear. The tenth reaches the norm of 10, and the clear
		// appears after half a second.
		Collect(9);
		Assert.Equal("9", Play.Text("MissionGet"));
		Assert.False(Play.Active("MissionClear"));
		Collect(1);
		Play.Wait(0.5f);
		Assert.True(Play.Active("MissionClear"));
		// The key has the form "stage-level", as in the all-clear test, so "1-0" is stage 1 at
		// level 0.
		Assert.Contains("1-0", UserData.clearStageMission);
	}

	[Fact]
	public void APoliceCarFallingIntoAPitInViewCounts()
	{
		Play.Boot();
		Play.Enter(2);
		Play.Place(Play.Car, -15, 55);
		GameObject police = Police()[0];
		// The police car is put at (0, 60), 0.1 units up, while the car stands at (-15, 55). One
		// second later the fall has counted once: addTimeX is 1 and one of one clears.
		Play.Place(police, 0, 60, 0.1f);
		Play.Wait(1f);
		Assert.Equal(1, Play.Gm.addTimeX);
		Assert.Equal("1", Play.Text("MissionGet"));
		Assert.True(Play.Active("MissionClear"));
	}

	[Fact]
	public void TheBallKickedIntoTheGoalCountsAndComesBack()
	{
		Play.Boot(Play.Coins(0, ",5"));
		Play.Enter(5);
		GameObject ball = Host.Objects.First(g => g.name == "Ball(Clone)");
		Vector3 home = ball.transform.position;
		Play.Wait(2f);
		Assert.Equal("1", Play.Text("MissionGet"));
		Assert.True(Play.Active("MissionClear"));
		Play.Wait(1f);
		// The precision argument 0 compares after rounding to whole units, so the ball only has to
		// be back near its starting z.
		Assert.Equal(home.z, ball.transform.position.z, 0);
	}

	[Fact]
	public void EachLapOfTheMustPassChipsIsRecordedAndTheLastClears()
	{
		Play.Boot(Play.Coins(0, "", ",4-0"));
		Play.Enter(4, "Normal");
		float[][] corners = { new[] { 45f, 0f }, new[] { 45f, 30f }, new[] { 0f, 30f } };
		// Passing the three corners alone counts no lap. Only returning to the start at (0, 0)
		// afterwards counts one.
		foreach (float[] c in corners) Play.Place(Play.Car, c[0], c[1]);
		Assert.Equal("0", Play.Text("MissionGet"));
		Play.Place(Play.Car, 0, 0);
		Assert.Equal(1, Play.Gm.nowLapCount);
		Assert.Equal("1", Play.Text("MissionGet"));
		foreach (float[] c in corners) Play.Place(Play.Car, c[0], c[1]);
		// After the second round of corners the mission is still not cleared. It clears only once
		// the car is back on the start and half a second has passed.
		Assert.False(Play.Active("MissionClear"));
		Play.Place(Play.Car, 0, 0);
		Play.Wait(0.5f);
		Assert.Equal(2, Play.Gm.nowLapCount);
		Assert.True(Play.Active("MissionClear"));
	}

	[Fact]
	public void ReachingTheGoalClearsTheRaceWithItsBonusMarkAndRecord()
	{
		Play.Boot();
		Play.Enter(3);
		// Waits at most 15 seconds for the panel, keeping whatever was printed meanwhile as the
		// ranking board.
		string board = Play.Printed(() => Play.Until(() => Play.Active("Panel"), 15f));
		Assert.True(Play.Active("MissionClear") && Play.Active("FirstClear"));
		Assert.Equal("30", Play.Text("FirstClearBonus"));
		// Saved values are stored XORed with LocalData.MaskCode, so XORing again gives the coin
		// count. It is at least the Easy bonus of 30.
		Assert.InRange(Play.Saved("cheese") ^ LocalData.MaskCode, 30, 40);
		Assert.Contains("3-0", PlayerPrefs.GetString("passed"));
		int record = Play.Gm.currentHighScore100;
		// The record is in hundredths of a second, so 300 to 800 means 3 to 8 seconds. For
		// example, 512 gives record / 100 = 5, and the board text "0:05.".
		Assert.InRange(record, 300, 800);
		Assert.Equal(Play.Text("ClearTime"), Play.Text("CourseRecord"));
		Assert.Contains("stage 3 level 0: 1. local player 0:0" + record / 100 + ".", board);
		Assert.Contains("stage 3 level 0: 1. local player 0:0" + record / 100 + ".", Play.Printed(() => Play.Press("Ranking")));

		// A second clear pays no bonus again.
		Play.Press("Retry");
		Play.Wait(1f);
		Play.Until(() => Play.Active("Panel"), 15f);
		Assert.True(Play.Active("MissionClear"));
		Assert.False(Play.Active("FirstClear"));
		// Only run coins are added on top of the first total, never a second bonus, so 50 is the
		// upper bound.
		Assert.InRange(Play.Saved("cheese") ^ LocalData.MaskCode, 30, 50);

		// The select screen shows the mark and opens Normal.
		Play.Press("Home");
		Play.Wait(1.5f);
		Play.Press("Stage3");
		Play.Wait(0.5f);
		Assert.True(Play.Get<UnityEngine.UI.Image>("ClearEasy").enabled);
		Assert.False(Play.Active("MaskNormal"));
	}

	[Fact]
	public void TheLastMissionClearedSoundsTheAllClear()
	{
		// Builds ",0-0,0-1,…,8-2" for stages 0 to 8 at levels 0 to 2. For example, i = 7 gives
		// ",2-1". Removing ",3-2" leaves stage 3 on Hard as the only uncleared mission.
		string all = string.Concat(Enumerable.Range(0, 27).Select(i => "," + i / 3 + "-" + i % 3)).Replace(",3-2", "");
		Play.Boot(Play.Coins(0, "", all));
		Play.Enter(3, "Hard");
		Play.Until(() => Play.Active("MissionClear"), 15f);
		Assert.True(Play.Active("MissionClear"));
		Assert.True(Play.Sounding("rewardy"));
	}

	[Fact]
	public void TimeUpFailsTheMissionWithoutAMark()
	{
		Play.Boot();
		Play.Enter(4);
		// Held on the start chip and moved about there, never lapping.
		Play.Car.GetComponent<Rigidbody>().isKinematic = true;
		// The kinematic car is moved between x = 3, 6 and 9 (3 + i % 3 * 3) and never reaches x =
		// 0, so no lap is completed. The waits total 61 × 0.9 = 54.9 seconds.
		for (int i = 0; i < 61; i++) {
			Play.Place(Play.Car, 3 + i % 3 * 3, 0);
			Play.Wait(0.9f);
		}
		// If this fails, the reason the game recorded for the end is shown as the message.
		Assert.True(Play.Active("MissionFailed"), Play.Gm.deadByReason);
		Assert.False(Play.Active("MissionClear"));
		Assert.DoesNotContain("4-0", UserData.clearStageMission);
		Assert.True(Play.Active("Panel"));
	}

	[Fact]
	public void EventsCountOnlyForTheirMissionWhileItRuns()
	{
		Play.Boot();
		Play.Enter(1);
		// A cat fall on stage 1, whose mission is cheese, leaves the count at 0. After giving up,
		// even a cheese no longer counts.
		Play.Gm.EmitCatFallEvent(Play.Car.transform.position);
		Assert.Equal("0", Play.Text("MissionGet"));
		Play.Press("GiveUp");
		Play.Gm.GotItem(DropPoint.ItemType.Cheese, 1);
		Assert.Equal("0", Play.Text("MissionGet"));
	}

	[Fact]
	public void ARecordIsKeptOnlyWhenItIsBetter()
	{
		Play.Boot();
		MissionManager missions = Play.Get<MissionManager>("MissionManager");
		// A stage with no record gives 0. A time counts only when it is strictly lower than the
		// kept one: 3000 is accepted first, then 3000 again and 3100 are refused, and 2999 is
		// accepted and kept.
		Assert.Equal(0, missions.LoadRecordTime100(4, 1));
		Assert.True(missions.CompareRecordTime100(4, 1, 3000));
		Assert.False(missions.CompareRecordTime100(4, 1, 3000));
		Assert.False(missions.CompareRecordTime100(4, 1, 3100));
		Assert.True(missions.CompareRecordTime100(4, 1, 2999));
		Assert.Equal(2999, missions.LoadRecordTime100(4, 1));
		Assert.Equal(new[] { 30, 60, 100 }, new[] { MissionLevel.Easy, MissionLevel.Normal, MissionLevel.Hard }.Select(missions.GetMissionClearBonus));
	}
}
