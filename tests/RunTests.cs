/*
 * Plays whole runs through the game's scenes. Each test boots with a fresh save, enters a stage
 * through the stage select, and checks map building, driving, pickups, police, run endings and
 * retry through GameManager state and on-screen texts. Several tests boot more than once, because
 * Boot resets the game's statics and starts a new save, so each section begins from a clean run.
 */
using System.Linq;
using UnityEngine;
using PlayData;
using Xunit;

public class RunTests
{
	/// <summary>
	/// Active MapChip components only; tiles set aside in the pool are skipped.
	/// </summary>
	static MapChip[] Chips() { return Host.Objects.Select(g => g.GetComponent<MapChip>()).Where(c => c != null && c.gameObject.activeSelf).ToArray(); }
	/// <summary>
	/// Police cars are found by their Enemy tag.
	/// </summary>
	static GameObject[] Police() { return GameObject.FindGameObjectsWithTag("Enemy"); }

	[Fact]
	public void EnteringBuildsTheTownAndTheStartButtonAndATouchStartTheRun()
	{
		// Coins(42) seeds 42 masked coins, which must appear in the Coin text.
		Play.Boot(Play.Coins(42));
		Play.Enter(0, "Easy", false);
		Assert.Equal("Vehicle_0(Clone)", Play.Car.name);
		Assert.Equal("42", Play.Text("Coin"));
		MapChip[] chips = Chips();
		// The town starts as a 3x3 block: nine chips whose distinct grid positions are all within
		// one step of the origin.
		Assert.Equal(9, chips.Length);
		Assert.Equal(9, chips.Select(c => c.grid_col + "," + c.grid_line).Distinct().Count(g => g.Split(',').All(n => Mathf.Abs(int.Parse(n)) <= 1)));

		Play.Press("Start");
		Play.Wait(1.5f);
		Assert.True(Play.Seen("TouchText"));
		Assert.True(Play.Active("Heart3") && !Play.Active("Heart4"));
		// A tap near the top edge (y = 100) does not start the run; the default tap at (900, 400)
		// does, which shows GiveUp, turns on the accelerator and plays the stage music.
		Play.Tap(900, 100);
		Play.Wait(0.5f);
		Assert.False(Play.Active("GiveUp"));
		Play.Tap();
		Play.Wait(0.5f);
		Assert.True(Play.Active("GiveUp"));
		Assert.True(Play.Get<PlayerController>(Play.Car.name).accelOn);
		Assert.True(Play.Sounding("bgm0"));
	}

	[Fact]
	public void PlannedMapsAreBuiltFromTheStageData()
	{
		Play.Boot();
		Play.Enter(4, "Easy", false);
		MapChip[] chips = Chips();
		// Stage 4's ten chips carry checkpoint numbers 0 to 9, each once; four are must-pass chips
		// with a Lap.Orbis component, and the car starts facing 90 degrees.
		Assert.Equal(10, chips.Length);
		Assert.Equal(Enumerable.Range(0, 10), chips.Select(c => (int)c.checkPointNo).OrderBy(n => n));
		Assert.Equal(4, chips.Count(c => c.mustPass && c.GetComponent<Lap.Orbis>() != null));
		Assert.Equal(90f, Play.Car.transform.eulerAngles.y, 1);

		// A second boot checks stage 3: three field chips, and every warp has an exit.
		Play.Boot();
		Play.Enter(3, "Easy", false);
		Assert.Equal(3, Chips().Count(c => c.name.StartsWith("fieldChip_")));
		Assert.All(Host.Objects.Select(g => g.GetComponent<StageGadget.WarpZone>()).Where(w => w != null), w => Assert.NotNull(w.exitWarpZone));
	}

	[Fact]
	public void TheCarDrivesAndSteersFromTouchesAndTheClockCounts()
	{
		Play.Boot(Play.Coins(0, ",8"));
		Play.Enter(8);
		Transform car = Play.Car.transform;
		Vector3 from = car.position;
		Play.Wait(2f);
		// Two seconds of driving must cover more than 20 units along z.
		Assert.True(car.position.z - from.z > 20f);
		Assert.StartsWith("0:37:", Play.Text("RealTime"));

		// A 0.3 s touch on the left yaws the car to between -80 and -30 degrees, read through
		// DeltaAngle in -180..180; a touch on the right then turns it back by at least 30 degrees.
		Play.Tap(100, 400, 0.3f);
		float left = Mathf.DeltaAngle(0f, car.eulerAngles.y);
		Assert.InRange(left, -80f, -30f);
		Play.Tap(1000, 400, 0.3f);
		Assert.InRange(Mathf.DeltaAngle(0f, car.eulerAngles.y), left + 30f, 80f);
	}

	[Fact]
	public void TheTownGrowsRoundTheCarAndReusesFarTiles()
	{
		Play.Boot();
		Play.Enter(0);
		int robots = GameObject.FindGameObjectsWithTag("Roomba").Length;
		// Moves the car forward one row at a time, 60 units per row, at the x of a floor-level
		// chip in that row; each move must place new chips and lay at least two in the row beyond.
		for (int line = 1; line <= 6; line++) {
			int placed = Play.Gm.mapPlacedCount;
			MapChip next = Chips().First(c => c.grid_line == line && c.transform.position.y == 0f);
			Play.Place(Play.Car, next.transform.position.x, 60 * line);
			Play.Wait(1f);
			// The row ahead is laid (the pool's last resort may move one of them elsewhere).
			Assert.True(Play.Gm.mapPlacedCount > placed);
			Assert.True(Chips().Count(c => c.grid_line == line + 1 && c.transform.position.y == 0f) >= 2);
		}
		Assert.True(Play.Gm.mapPlacedCount >= 18);
		// After the six moves there are exactly 30 MapChip objects, active or not.
		Assert.Equal(30, Host.Objects.Count(g => g.GetComponent<MapChip>() != null));
		// Rows two chips behind are gone, but for the first tile, which is never listed for reuse.
		Assert.DoesNotContain(Chips(), c => c.isActive && c.grid_line < 4 && c.serialNo != 1);
		// The growing town has also brought more Roomba-tagged robots.
		Assert.True(GameObject.FindGameObjectsWithTag("Roomba").Length > robots);
	}

	[Fact]
	public void CheeseAddsCoinsAndEnoughOfItBringsACheckpointWorthAHeart()
	{
		Play.Boot();
		Play.Enter(0);
		// For each cheese up to checkPointNorma, the gas checkpoint stays hidden; the car is
		// placed on an active cheese above y = -1, which must vanish and raise the coin text to
		// the count so far.
		for (int n = 1; n <= WorldData.GlobalParams.checkPointNorma; n++) {
			Assert.False(Play.Active("Gas(Clone)"));
			GameObject cheese = Host.Objects.First(g => g.name == "Cheese(Clone)" && g.activeInHierarchy && g.transform.position.y > -1f);
			Play.Place(Play.Car, cheese.transform.position.x, cheese.transform.position.z);
			Assert.False(cheese.activeSelf);
			Assert.Equal(n.ToString(), Play.Text("Coin"));
		}
		// Once enough cheese is taken, a CheckPoint-tagged object exists; driving onto it adds one
		// heart and shows its icon.
		GameObject gas = GameObject.FindGameObjectWithTag("CheckPoint");
		int hearts = Play.Gm.heart_now;
		Play.Place(Play.Car, gas.transform.position.x, gas.transform.position.z);
		Assert.Equal(hearts + 1, Play.Gm.heart_now);
		Assert.True(Play.Active("Heart" + (hearts + 1)));
	}

	[Fact]
	public void PoliceHitTakeHeartsAndTheLastOneEndsTheRunWithItsResult()
	{
		Play.Boot();
		Play.Enter(0);
		Assert.NotEmpty(Police());
		Assert.All(Police(), p => Assert.Matches("^Police[01]", p.name));
		PlayerController player = Play.Car.GetComponent<PlayerController>();
		// Three hits, one per police car, each 20 units further along z: the car moves at 10
		// units/s toward a police car 2.2 units ahead that faces it, and each hit costs a heart.
		// While hearts remain the player cries, and 2.5 s pass before the next hit.
		for (int hearts = 2; hearts >= 0; hearts--) {
			GameObject police = Police()[2 - hearts];
			Play.Car.transform.position = new Vector3(0f, 0.1f, 20f * (2 - hearts));
			Play.Car.GetComponent<Rigidbody>().velocity = Play.Car.transform.forward * 10f;
			Vector3 ahead = Play.Car.transform.position + Play.Car.transform.forward * 2.2f;
			police.transform.position = new Vector3(ahead.x, 0.1f, ahead.z);
			police.transform.LookAt(Play.Car.transform);
			Play.Wait(0.3f);
			Assert.Equal(hearts, Play.Gm.heart_now);
			if (hearts > 0) {
				Assert.True(player.IsCrying());
				Play.Wait(2.5f);
			}
		}
		// With no hearts left, the run ends as Arrested and its time becomes the result, the best
		// and the saved high score.
		Play.Wait(2f);
		Assert.Equal("Arrested", Play.Gm.deadByReason);
		Assert.True(Play.Active("ResultUnit") && Play.Active("Panel"));
		Assert.Equal(Play.Text("Time"), Play.Text("Result"));
		Assert.Equal(Play.Text("Result"), Play.Text("Best"));
		Assert.Equal(1, Play.Saved("playcount") ^ LocalData.MaskCode);
		Assert.Equal(int.Parse(Play.Text("Result")), Play.Saved("highscore"));
		Assert.Equal(30, Play.Saved("cheese") ^ LocalData.MaskCode);
		Assert.Contains("0-0", PlayerPrefs.GetString("passed"));
	}

	[Fact]
	public void EndlessPoliceTurnTougherEvery15Seconds()
	{
		Play.Boot();
		// Vehicle 4 is chosen before entering, so the run uses it.
		UserData.current_vehicle = 4;
		Play.Enter(0);
		// After 15 s the label reads LEVEL 2 while Gm.level is 1: the label shows the zero-based
		// level plus one.
		Play.Wait(15f);
		Assert.Equal("LEVEL 2", Play.Text("Level"));
		Assert.Equal(1, Play.Gm.level);

		// A police car spawned at the car's side is moved ten ahead along the car's heading.
		Play.Car.transform.position = new Vector3(0.5f, 0.25f, 0f);
		Play.Car.transform.rotation = Quaternion.identity;
		bool ahead = false;
		// Up to 50 spawns: with the car at (0.5, 0.25, 0) facing +z, one spawn must land at (0,
		// 0.25, 10), within 0.01.
		for (int i = 0; i < 50 && !ahead; i++) {
			Vector3 at = ControllerCenter.enemyManager.CreateEnemy(Play.Gm.enemyPrefabs[0], 0, 0, 1).transform.position;
			ahead = Vector3.Distance(at, new Vector3(0f, 0.25f, 10f)) < 0.01f;
		}
		Assert.True(ahead);
	}

	[Fact]
	public void ARunEndsOnGivingUpFallingOrGettingStuck()
	{
		Play.Boot();
		Play.Enter(0);
		Play.Press("GiveUp");
		Assert.Equal("SelfDestruct", Play.Gm.deadByReason);

		Play.Boot();
		Play.Enter(2);
		// On stage 2, placing the car one unit up at (0, 60) ends the run as Naraku within a
		// second.
		Play.Place(Play.Car, 0, 60, 1f);
		Play.Wait(1f);
		Assert.Equal("Naraku", Play.Gm.deadByReason);

		// Walled in on four sides: busted.
		Play.Boot();
		Play.Enter(3);
		Vector3 at = Play.Car.transform.position;
		// Four copies of the first field object box the car in, 2.5 ahead and behind and 1.5 to
		// each side, scaled to 4 across or 6 along so the corners close.
		foreach (Vector3 wall in new[] { new Vector3(0, 0, 2.5f), new Vector3(0, 0, -2.5f), new Vector3(1.5f, 0, 0), new Vector3(-1.5f, 0, 0) }) {
			GameObject w = (GameObject)Object.Instantiate(Play.Gm.fieldObjects[0], at + wall + Vector3.up, Quaternion.identity);
			w.transform.localScale = new Vector3(wall.x == 0 ? 4 : 1, 2, wall.z == 0 ? 6 : 1);
		}
		Play.Wait(3f);
		Assert.Equal("busted", Play.Gm.deadByReason);

		// Not moving for the clock's five-second check: out of gas.
		Play.Boot();
		Play.Enter(3);
		// A kinematic body cannot move, so by 10 s the run ends as Empty GAS.
		Play.Car.GetComponent<Rigidbody>().isKinematic = true;
		Play.Wait(10f);
		Assert.Equal("Empty GAS", Play.Gm.deadByReason);
	}

	[Fact]
	public void RetryStartsANewRunFromTheTop()
	{
		Play.Boot();
		Play.Enter(0);
		Play.Wait(2f);
		Play.Press("GiveUp");
		Play.Wait(2f);
		Play.Press("Retry");
		// Retry hides the end panels at once and restarts the clock at 0, which reads 1 after 1.5
		// s, with three hearts and the accelerator on.
		Assert.False(Play.Active("Panel") || Play.Active("GameOver") || Play.Active("ResultUnit"));
		Assert.Equal("0", Play.Text("Time"));
		Play.Wait(1.5f);
		Assert.Equal("1", Play.Text("Time"));
		Assert.Equal(3, Play.Gm.heart_now);
		Assert.Equal(string.Empty, Play.Gm.deadByReason);
		Assert.True(Play.Car.GetComponent<PlayerController>().accelOn);
		Play.Wait(1f);
		Assert.True(Play.Car.transform.position.z > 5f);

		// Each run checks its own way from the start: the last run's five-second spot is not the mark.
		Play.Wait(4f);
		Play.Press("GiveUp");
		Play.Wait(2f);
		Play.Press("Retry");
		// Six seconds into the second run, past the five-second check, it must still be alive.
		Play.Wait(6f);
		Assert.Equal(string.Empty, Play.Gm.deadByReason);
	}

	[Fact]
	public void SpecialSkillsBoostBlowPoliceAwayAndSurf()
	{
		Play.Boot();
		Play.Enter(3);
		// Stage 3's default vehicle boosts past 20 units/s; pressing again 5.5 s later does not
		// start a new skill.
		Play.Press("Special");
		Play.Wait(1f);
		Assert.True(Play.Car.GetComponent<Rigidbody>().velocity.magnitude > 20f);
		Play.Wait(4.5f);
		Play.Press("Special");
		Assert.False(Play.Car.GetComponent<PlayerController>().nowOnSkill);

		Play.Boot();
		// Vehicle 1's skill throws a police car 4 units to the side more than 2 units further
		// away.
		UserData.current_vehicle = 1;
		Play.Enter(0);
		GameObject police = Police()[0];
		Play.Place(police, Play.Car.transform.position.x + 4f, Play.Car.transform.position.z);
		Vector3 before = police.transform.position;
		Play.Press("Special");
		Play.Wait(0.3f);
		Assert.True(police.transform.position.x - before.x > 2f);

		Play.Boot(Play.Coins(0, ",7"));
		// Vehicle 2 on stage 7 survives at (0, 60) while its skill lasts; six seconds later the
		// same spot ends the run as Water.
		UserData.current_vehicle = 2;
		Play.Enter(7);
		Play.Press("Special");
		Play.Place(Play.Car, 0, 60);
		Play.Wait(1f);
		Assert.Equal(string.Empty, Play.Gm.deadByReason);
		Play.Wait(5f);
		Play.Place(Play.Car, 0, 60);
		Assert.Equal("Water", Play.Gm.deadByReason);
	}

	[Fact]
	public void HeartsStayBetweenNoneAndFiveAndTheRunEndsOnce()
	{
		Play.Boot();
		Play.Enter(0);
		// HeartUpDown clamps: +4 from the starting 3 gives 5, and -9 gives 0, with the heart icons
		// following.
		Assert.Equal(5, Play.Gm.HeartUpDown(4));
		Assert.True(Play.Active("Heart5"));
		Assert.Equal(0, Play.Gm.HeartUpDown(-9));
		Assert.False(Play.Active("Heart1"));
		PlayerController player = Play.Car.GetComponent<PlayerController>();
		// Of two Fatal calls in a row, only the first reason is kept, and playcount is saved once.
		player.Fatal("busted");
		player.Fatal("dead end");
		Play.Wait(2f);
		Assert.Equal("busted", Play.Gm.deadByReason);
		Assert.Equal(1, Play.Saved("playcount") ^ LocalData.MaskCode);
	}
}
