/*
 * Exercises single stage pieces and small UI helpers inside a running game. Most tests call
 * Play.Boot for a fresh save and reset statics, enter a stage with Play.Enter, then advance
 * simulated time with Play.Wait or Play.Until and assert on positions, states and texts. Objects
 * under test are found among Host.Objects, spawned from GameManager prefab lists, or built on
 * their own with Make. Enter presses buttons of the stage select that Boot opens, so Boot must
 * come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using PlayData;
using StageGadget;
using Xunit;

public class PartsTests
{
	/// <summary>
	/// Creates a bare GameObject with a RectTransform at the given world position and adds T, so UI
	/// components can run without a scene; the object has no parent.
	/// </summary>
	static T Make<T>(string name, Vector3 at) where T : Component
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		g.transform.position = at;
		return g.AddComponent<T>();
	}

	[Fact]
	public void TheRivalDrivesFromCheckpointToCheckpointInOrder()
	{
		Play.Boot();
		Play.Enter(4);
		Play.Wait(0.8f);
		// Spawns a rival from the first rival prefab; the next check expects it to appear behind
		// the player along x.
		RivalCar rival = ControllerCenter.enemyManager.CreateRivalEnemy(Play.Gm.rivalPrefabs[0]);
		Assert.True(rival.transform.position.x < Play.Car.transform.position.x);
		List<int> route = new List<int>();
		// Samples the rival's target checkpoint every 0.05 s, for at most 300 samples (15
		// simulated seconds), and records a number only when it differs from the last one, so the
		// loop stops once four successive targets are seen.
		for (int i = 0; i < 300 && route.Count < 4; i++) {
			int no = (int)rival._target.GetComponent<MapChip>().checkPointNo;
			if (route.Count == 0 || route[route.Count - 1] != no) route.Add(no);
			Play.Wait(0.05f);
		}
		Assert.Equal(new[] { 1, 2, 3, 4 }, route);
		// Its lifetime leaves out the time it is paused, however often.
		float life = rival.TotalLifetime;
		// Two one-second pauses: if paused time were counted, TotalLifetime would grow by about 2
		// s, far outside the ±0.1 range.
		for (int i = 0; i < 2; i++) {
			rival.Pause();
			Play.Wait(1f);
			rival.Wakeup();
		}
		Assert.InRange(rival.TotalLifetime, life - 0.1f, life + 0.1f);

		// Dropping the rival to y = -0.5 must destroy it within 0.1 s; Unity's overloaded == makes
		// a destroyed object compare equal to null.
		rival.transform.position = new Vector3(rival.transform.position.x, -0.5f, rival.transform.position.z);
		Play.Wait(0.1f);
		Assert.True(rival == null);
	}

	[Fact]
	public void RobotsTurnAwayFromWhatTheyBumpPauseAndGoWhenTheyFall()
	{
		Play.Boot();
		Play.Enter(3);
		foreach (GameObject prefab in Play.Gm.roombaPrefab) {
			// Each robot prefab is spawned at (20, 0.1, 4) and put through the same checks.
			Roomba robot = ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(20, 0.1f, 4), Quaternion.identity)).GetComponent<Roomba>();
			Play.Wait(0.05f);
			// Facing identity sends the robot along +z; it must bump something and switch to Turn
			// within 2 s while still short of z = 12, then return to Run facing a new heading.
			robot.transform.rotation = Quaternion.identity;
			Play.Until(() => robot.status == Roomba.RoombaState.Turn, 2f);
			Assert.Equal(Roomba.RoombaState.Turn, robot.status);
			Assert.True(robot.transform.position.z < 12f);
			Play.Until(() => robot.status == Roomba.RoombaState.Run, 5f);
			Assert.NotEqual(0f, robot.transform.eulerAngles.y);

			// Pause(true) makes the rigidbody kinematic, so the position holds for half a second;
			// Pause(false) resumes in Run.
			robot.Pause(true);
			Assert.True(robot.GetComponent<Rigidbody>().isKinematic);
			Vector3 still = robot.transform.position;
			Play.Wait(0.5f);
			Assert.Equal(still, robot.transform.position);
			robot.Pause(false);
			Assert.Equal(Roomba.RoombaState.Run, robot.status);

			// Far below the field, the robot must be destroyed within 0.1 s.
			robot.transform.position = new Vector3(0, -2f, -200f);
			Play.Wait(0.1f);
			Assert.True(robot == null);
		}
	}

	[Fact]
	public void TheTrainShuttlesBetweenItsEndsAndAOneShotTrainStops()
	{
		Play.Boot();
		// Spawns the special chip at index 3 at y = -100, away from any stage, so its rail runs on
		// its own.
		GameObject chip = (GameObject)UnityEngine.Object.Instantiate(Prefabs.special[3], new Vector3(0, -100, 0), Quaternion.identity);
		LinearRailCar rail = chip.GetComponentInChildren<LinearRailCar>();
		Transform train = rail.train.transform;
		Play.Wait(0.05f);
		// The train starts 30% of the way along a 54-unit track from x = -27, that is -27 + 16.2 =
		// -10.8, allowing up to one unit of travel in the first frames.
		Assert.InRange(train.position.x, -27 + 54 * 0.3f, -27 + 54 * 0.3f + 1f);
		// Once it reaches the far end near x = 27, half a second later it must already be heading
		// back below 26.
		Play.Until(() => train.position.x >= 26.9f, 5f);
		Play.Wait(0.5f);
		Assert.True(train.position.x < 26f);

		// With oneShot set, within four seconds the train is back at x = -27 (rounded to whole
		// units) and move is false; one more second shows it stays there.
		rail.oneShot = true;
		Play.Wait(4f);
		Assert.False(rail.move);
		Assert.Equal(-27f, train.position.x, 0);
		Play.Wait(1f);
		Assert.Equal(-27f, train.position.x, 0);
	}

	[Fact]
	public void TheBallScoresOnlyAfterThePlayerTouchedItAndComesBackAfterFalling()
	{
		// The ",5" unlock list opens stage 5 so Enter(5) can select it.
		Play.Boot(Play.Coins(0, ",5"));
		Play.Enter(5);
		Transform ball = Host.Objects.First(g => g.name == "Ball(Clone)").transform;
		Vector3 home = ball.localPosition;
		// Moved there by the test and not by the player, the ball at z = 26 must not score: the
		// mission count stays "0" and the ball stays beyond z = 24.
		ball.position = new Vector3(0, 1, 26);
		Play.Wait(1.5f);
		Assert.Equal("0", Play.Text("MissionGet"));
		Assert.True(ball.position.z > 24f);

		// Dropped to y = -11, the ball must be back at its starting local x and z within 5.5 s;
		// its height is not compared.
		ball.position = new Vector3(0, -11, 0);
		Play.Wait(5.5f);
		Assert.Equal(new Vector2(home.x, home.z), new Vector2(ball.localPosition.x, ball.localPosition.z));
		// Back home, it can be kicked away again.
		ball.position = new Vector3(0, 1, 20);
		Play.Wait(0.5f);
		Assert.True(ball.position.z > 18f);
	}

	[Fact]
	public void DropPointsHoldTheirItemsAndAChipTakesOneItemBox()
	{
		Play.Boot();
		Play.Enter(0);
		MapChip chip = Play.Gm.currentMapChip;
		// Enumerating a Transform yields only its direct children, so these are the DropPoints
		// placed straight under the current chip.
		DropPoint[] points = chip.transform.Cast<Transform>().Select(t => t.GetComponent<DropPoint>()).Where(d => d != null).ToArray();
		Assert.All(points.Where(p => p.itemType == DropPoint.ItemType.Cheese), p => Assert.Equal("Cheese(Clone)", p.itemObject.name));
		// Single needs exactly one checkpoint point; its item is tagged CheckPoint and starts
		// inactive.
		GameObject gas = points.Single(p => p.itemType == DropPoint.ItemType.CheckPoint).itemObject;
		Assert.Equal("CheckPoint", gas.tag);
		Assert.False(gas.activeSelf);

		// A standalone Toy point: InstantiateItem puts the item one unit above the point,
		// inactive; with percentage 100, WakeItem shows it and SleepItem hides it again.
		DropPoint toy = Make<DropPoint>("Toy", Vector3.zero);
		toy.itemType = DropPoint.ItemType.Toy;
		toy.InstantiateItem();
		Assert.Equal(new Vector3(0, 1, 0), toy.itemObject.transform.localPosition);
		Assert.False(toy.itemObject.activeSelf);
		toy.percentage = 100;
		toy.WakeItem();
		Assert.True(toy.itemObject.activeSelf);
		toy.SleepItem();
		Assert.False(toy.itemObject.activeSelf);

		// The chip takes one item box: the first call returns a Heart box parented to the chip,
		// and a second call returns null even for another type.
		GameObject box = chip.SpawnItemBox(DropItemType.Heart);
		Assert.Equal(DropItemType.Heart, box.GetComponent<ItemBox>().type);
		Assert.Same(chip.transform, box.transform.parent);
		Assert.Null(chip.SpawnItemBox(DropItemType.Cheese));
	}

	[Fact]
	public void WarpsCarryTheCarOverAndHiddenWallsStillStopIt()
	{
		Play.Boot();
		Play.Enter(3);
		// Placing the car at (0, 20) on stage 3 puts it near x = 60 at once, and it is still there
		// a second later.
		Play.Place(Play.Car, 0, 20);
		Assert.InRange(Play.Car.transform.position.x, 59f, 61f);
		Play.Wait(1f);
		Assert.InRange(Play.Car.transform.position.x, 59f, 61f);

		WarpZone[] warps = Host.Objects.Select(g => g.GetComponent<WarpZone>()).Where(w => w != null).ToArray();
		// Taken in Host.Objects order, the exits' ids are 2, 1, 4, 3, so the warps pair off two by
		// two.
		Assert.Equal(new[] { 2, 1, 4, 3 }, warps.Select(w => w.exitWarpZone.GetComponent<WarpZone>().id));
		// Of six invisible walls, two keep their renderer enabled and four are hidden.
		Renderer[] walls = Host.Objects.Where(g => g.GetComponent<InvisibleWall>() != null).Select(g => g.GetComponent<Renderer>()).ToArray();
		Assert.Equal(2, walls.Count(w => w.enabled));
		Assert.Equal(4, walls.Count(w => !w.enabled));
		// Driven into the hidden wall at the edge, the car stays on the field.
		Play.Car.transform.rotation = Quaternion.identity;
		Play.Place(Play.Car, 100, 10);
		Play.Wait(2f);
		Assert.InRange(Play.Car.transform.position.z, 25f, 30f);
		Assert.Equal(string.Empty, Play.Gm.deadByReason);
	}

	[Fact]
	public void ACarPressedIntoABuildingsCornerIsPushedOutSidewaysNotDownThroughTheFloor()
	{
		Play.Boot();
		Play.Enter(0);
		Transform block = Play.Gm.currentMapChip.transform.Find("Block");
		float half = block.GetComponent<BoxCollider>().size.x / 2;
		// The car sits 0.02 inside the block's +x face and 0.16 inside its -z face at y = 0.05, so
		// it overlaps the corner; the physics push-out must keep y above -0.01.
		Play.Place(Play.Car, block.position.x + half - 0.02f, block.position.z - half + 0.16f, 0.05f);
		Assert.True(Play.Car.transform.position.y > -0.01f);
	}

	[Fact]
	public void TheCatalogueRatesBuysAndDescribesItsCars()
	{
		VehicleInfo info = new VehicleInfo();
		// Grip stars rise as the value falls: 0.4 gives 2, 0.24 gives 3, 0.1 gives 4 and 0.08
		// gives 5.
		Assert.Equal(new[] { 2, 3, 4, 5 }, new[] { 0.4f, 0.24f, 0.1f, 0.08f }.Select(v => info.CalcStar("grip", v)));
		float max = WorldData.GlobalParams.mycar_maxThrustBase;
		// Speed is rated against mycar_maxThrustBase: 0.8 times it gives 0 stars, 1.15 gives 2,
		// 1.325 gives 4 and 1.5 gives 5.
		Assert.Equal(new[] { 0, 2, 4, 5 }, new[] { 0.8f, 1.15f, 1.325f, 1.5f }.Select(r => info.CalcStar("speed", max * r)));
		Assert.Equal(4, info.CalcStar("hp", 4.9f));
		Assert.Equal(1, info.CalcStar("luck", 9f));

		Spec dragon = info.GetVehicleData(9);
		Assert.Equal("Dragon", dragon.name);
		Assert.Equal(SkillType.Bomber, dragon.skill);
		Assert.Equal("敵をふき飛ばす！ ✕ 2", info.GetSkillText(dragon));
		Assert.Equal("5秒間、水の上を走ることができる！", info.GetSkillText(info.GetVehicleData(2)));
		// Index 15 has no vehicle, so GetVehicleData returns null and BuyIt returns false, while
		// buying 9 sets its own count to 1.
		Assert.Null(info.GetVehicleData(15));
		Assert.True(info.BuyIt(9));
		Assert.Equal(1, info.GetVehicleData(9).own);
		Assert.False(info.BuyIt(15));

		// With both words cleared, bit 3 alone gives 8, and 33 lands in the second word as bit 33
		// - 32 = 1, giving 2.
		UserData.garageBit1 = UserData.garageBit2 = 0;
		Assert.Equal(1 << 3, UserData.SetGarageBit(3));
		Assert.Equal(2, UserData.SetGarageBit(33));
		// Coins are stored XOR-masked with LocalData.MaskCode; TestAddSubCoin(-30) on 100 returns
		// 70 but leaves the stored value at 100.
		UserData.maskedCoin = 100 ^ LocalData.MaskCode;
		Assert.Equal(70, UserData.TestAddSubCoin(-30));
		Assert.Equal(100, UserData.maskedCoin ^ LocalData.MaskCode);
	}

	[Fact]
	public void TheSpecGaugeLightsItsStarsOneByOne()
	{
		Play.Boot();
		SpecGauge gauge = Make<SpecGauge>("Gauge", Vector3.zero);
		gauge.stars = Enumerable.Range(0, 5).Select(i => new GameObject("Star" + i)).ToArray();
		Play.Wait(0.05f);
		// SetValue(3, 1) lights stars in turn: after 0.03 s only the first is on, and 0.3 s later
		// the first three are.
		gauge.SetValue(3, 1);
		Play.Wait(0.03f);
		Assert.Equal(new[] { true, false, false, false, false }, gauge.stars.Select(s => s.activeSelf));
		Play.Wait(0.3f);
		Assert.Equal(new[] { true, true, true, false, false }, gauge.stars.Select(s => s.activeSelf));
		// After SetValue(1, 1) the third star is still lit 0.3 s later; SetValue(5, 2) then lights
		// all five.
		gauge.SetValue(1, 1);
		Play.Wait(0.3f);
		Assert.True(gauge.stars[2].activeSelf);
		gauge.SetValue(5, 2);
		Play.Wait(0.3f);
		Assert.All(gauge.stars, s => Assert.True(s.activeSelf));
	}

	[Fact]
	public void WidgetsDragHideAndCallBack()
	{
		Play.Boot();
		uTools.uDragObject drag = Make<uTools.uDragObject>("Handle", Vector3.zero);
		drag.target = (RectTransform)Make<UnityEngine.UI.Image>("Card", new Vector3(100, 100, 0)).transform;
		// A drag delta of (10, -5) moves the target card from (100, 100) to (110, 95), while the
		// handle itself stays at the origin.
		drag.OnDrag(new PointerEventData { delta = new Vector2(10, -5) });
		Play.Wait(0.1f);
		Assert.Equal(new Vector3(110, 95, 0), drag.target.localPosition);
		Assert.Equal(Vector3.zero, drag.transform.localPosition);

		MissionInfoBar bar = Make<MissionInfoBar>("Bar", Vector3.zero);
		// A second ShowInSecond at 0.6 s restarts the one-second timer: the bar is still shown at
		// 1.2 s and hidden by 1.7 s.
		bar.ShowInSecond(1f);
		Play.Wait(0.6f);
		bar.ShowInSecond(1f);
		Play.Wait(0.6f);
		Assert.True(bar.gameObject.activeSelf);
		Play.Wait(0.5f);
		Assert.False(bar.gameObject.activeSelf);

		ConfirmDialog confirm = Make<ConfirmDialog>("Confirm", Vector3.zero);
		confirm.description = confirm.gameObject.AddComponent<UnityEngine.UI.Text>();
		bool? answer = null;
		// Besides the answer, the callback records whether the dialog was already hidden when it
		// ran.
		confirm.Init("Go?", yes => answer = yes && !confirm.gameObject.activeSelf);
		confirm.OnPressYes();
		Assert.True(answer);
		Popup popup = Make<Popup>("Popup", Vector3.zero);
		popup.costText = confirm.description;
		popup.yesButton = new GameObject("Yes");
		// A cost of 300 with false as the last argument shows the cost in red; pressing No must
		// report false after the popup is hidden.
		popup.Init(300, yes => answer = !yes && !popup.gameObject.activeSelf, false);
		Assert.Equal(Color.red, popup.costText.color);
		popup.OnPressNo();
		Assert.True(answer);

		TimeUtil time = new TimeUtil();
		// Whole seconds format as minutes and padded seconds with spaced colons, while 65.437
		// gives minutes, seconds and hundredths with plain colons.
		Assert.Equal("2 : 05", time.MakeMinSecFormatTime(125));
		Assert.Equal("1:05:43", time.MakeMinSecFormatTime(65.437f));
		// FloatToInt100 scales by 100 and rounds down: 104.321 gives 104, and -104.3 gives -105.
		Assert.Equal(104, time.FloatToInt100(1.04321f));
		Assert.Equal(-105, time.FloatToInt100(-1.043f));
		// GetNowOriginalSec counts seconds from a fixed UTC epoch; it must match the current clock
		// to within one second.
		Assert.InRange(time.GetNowOriginalSec() - (long)(DateTime.UtcNow - new DateTime(2015, 10, 20, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds, -1, 1);
	}
}
