/*
 * Register links each scene name to its builder method. It then builds the prefabs and registers
 * the vehicles, a help texture and silent audio clips as resources. Each builder creates its
 * scene's objects from small helpers (Ui, Label, Img, Btn) and assigns them to fields on that
 * scene's managers. Buttons call manager methods through onClick listeners added while the scene
 * is built. Game hands the GameManager the Prefabs arrays directly, so Prefabs.Build must have run
 * before sc1 is built.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PlayRecord;
using TracePoint;

/// <summary>
/// The scenes as the engine's editor holds them: only the objects, components and wiring that the
/// game's code looks up or binds, each button with the handler a scene wires. UI positions are
/// screen pixels (1136 x 640, the canvas at the centre). Also the resources: the cars, the sounds,
/// the help image.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("title", Title);
		Host.RegisterScene("gameselect", GameSelect);
		Host.RegisterScene("sc1", Game);
		Host.RegisterScene("freegift", FreeGift);
		// garage is registered with an empty builder, so it creates no objects of its own.
		Host.RegisterScene("garage", () => { });
		// The vehicle loop below reads Prefabs.vehicles, so it depends on this call having built
		// the arrays.
		Host.BuildAssets(Prefabs.Build);
		// Each resource name matches the car's own object name, Vehicle_0 to Vehicle_14.
		for (int i = 0; i < Prefabs.vehicles.Length; i++) Host.RegisterResource("Vehicle_" + i, Prefabs.vehicles[i]);
		Host.RegisterResource("Images/help-1", new Texture2D(960, 540) { name = "help-1" });
		string[] sounds = { "engine", "itemget", "crash", "cat2", "whistle", "rewardy", "zenny", "push_kachi", "push_hi", "push_lo" };
		// 44100 samples at 44100 Hz on one channel make one second per clip; the background clips
		// below have 44100 * 60 samples, which is sixty seconds.
		foreach (string s in sounds) Host.RegisterResource("Sounds/" + s, AudioClip.Create(s, 44100, 1, 44100, false));
		Host.RegisterResource("Sounds/bgmhome", AudioClip.Create("bgmhome", 44100 * 60, 1, 44100, false));
		// Nine tracks, bgm0 to bgm8.
		for (int i = 0; i < 9; i++) Host.RegisterResource("Sounds/bgm" + i, AudioClip.Create("bgm" + i, 44100 * 60, 1, 44100, false));
	}

	// ---- building blocks ----
	static GameObject Obj(string name, string tag = "Untagged") { return new GameObject(name) { tag = tag }; }
	static GameObject Ui(string name, GameObject parent, float x, float y, bool active = true)
	{
		// It has a RectTransform from the start, so Program's visibility check treats it as UI and
		// tests its screen position.
		GameObject g = new GameObject(name, typeof(RectTransform));
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		// An object built inactive stays inactive until code activates it, and its children,
		// though built active, are not active in the hierarchy.
		g.SetActive(active);
		return g;
	}
	static GameObject Canvas(string name)
	{
		// The canvas sits at the screen centre, (568, 320) on a 1136 by 640 screen with integer
		// halving, so each child's x, y is a pixel offset from the middle.
		GameObject g = Ui(name, null, Screen.width / 2, Screen.height / 2);
		g.AddComponent<Canvas>();
		return g;
	}
	static Text Label(string name, GameObject parent, float x, float y, string text = "", bool enabled = true)
	{
		// enabled false hides only the Text component and leaves the object active, as with the
		// result texts in sc1.
		Text t = Ui(name, parent, x, y).AddComponent<Text>();
		t.text = text;
		t.enabled = enabled;
		return t;
	}
	static Image Img(string name, GameObject parent, float x, float y, bool active = true)
	{
		return Ui(name, parent, x, y, active).AddComponent<Image>();
	}
	static GameObject Btn(string name, GameObject parent, float x, float y, UnityAction click)
	{
		GameObject g = Img(name, parent, x, y).gameObject;
		g.AddComponent<Button>().onClick.AddListener(click);
		return g;
	}
	static GameObject Camera(string name, string tag)
	{
		GameObject g = Obj(name, tag);
		g.AddComponent<Camera>();
		return g;
	}
	// The help popup: an image, and a close button wired to close.
	static GameObject Help(GameObject parent, UnityAction close)
	{
		// The popup is built inactive, and its close button calls the close method the owner
		// passes in.
		GameObject help = Img("HelpPopup", parent, 0, 0, false).gameObject;
		Ui("HelpImage", help, 0, 0).AddComponent<RawImage>();
		Btn("CloseHelp", help, 400, 220, close);
		return help;
	}

	// ---- title: the start ----
	static void Title()
	{
		Camera("Main Camera", "MainCamera");
		GameObject sound = Obj("SoundUnit");
		sound.AddComponent<SoundManager>();
		GameObject ad = Obj("AdUnit", "AdUnit");
		ad.AddComponent<AdManager>();
		GameObject ranking = Obj("RankingUnit", "RankingUnit");
		ranking.AddComponent<RankingManager>();
		// The title scene has no canvas or buttons; Program steps frames until the loaded scene is
		// no longer title.
		TitleManager title = Obj("TitleManager").AddComponent<TitleManager>();
		title.soundUnit = sound;
		title.adUnit = ad;
		title.rankingUnit = ranking;
	}

	// ---- gameselect: stage select ----
	static void GameSelect()
	{
		GameObject cam = Camera("Main Camera", "MainCamera");
		GameObject back = Canvas("Canvas");
		GameObject front = Canvas("CanvasFront");
		GameObject scroller = Ui("Scroller", back, 0, 60);
		GameObject range = Ui("SliderCollider", back, 0, 60);
		// The collider is as wide as the screen and 300 high, and sits with the scroller 60 above
		// the canvas centre.
		range.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width, 300);
		// The swipe starts before the screen that moves it.
		SwipeManager swipe = Obj("SwipeManager").AddComponent<SwipeManager>();
		swipe.scrollWall = scroller;
		swipe.scrollRange = range;
		swipe.active = true;
		GameObject master = Obj("StageSelectManager");
		// The swipe's receiver is the manager's object, set before the StageSelectManager
		// component is added to it.
		swipe.msgReceiveObject = master;
		StageSelectManager select = master.AddComponent<StageSelectManager>();

		select.maincamera = cam.GetComponent<Camera>();
		select.uiCanvas1 = back.GetComponent<Canvas>();
		select.uiCanvas2 = front.GetComponent<Canvas>();
		select.scroller = scroller.transform;
		select.slidee = Obj("Slidee");
		select.swipeManagerObject = swipe.gameObject;
		select.SliderCollider = range;
		select.arrow_L = Img("ArrowL", back, -350, 60);
		select.arrow_R = Img("ArrowR", back, 350, 60);
		select.scrollingAnchors = new GameObject[9];
		for (int i = 0; i < 9; i++) {
			// The copy gives each lambda its own stage number; i is one variable shared by every
			// pass of the loop, so capturing it would give all nine buttons 9.
			int stage = i;
			// Buttons sit 480 apart: with the canvas at x 568, Stage0 is at 568, Stage1 at 1048
			// and Stage2 at 1528. Stage2 is past the 1136 edge, so Program lists it only after the
			// scroller moves.
			GameObject anchor = Btn("Stage" + i, scroller, 480 * i, 0, () => select.OnPressStageButton(stage));
			// The stage picture starts disabled, the label sits 110 below the button, and the
			// Locked image covers it.
			Ui("StageImage", anchor, 0, 0).AddComponent<RawImage>().enabled = false;
			Label("Text", anchor, 0, -110);
			Img("Locked", anchor, 0, 0);
			select.scrollingAnchors[i] = anchor;
		}

		Popup popup = Img("UnlockDialog", front, 0, 0).gameObject.AddComponent<Popup>();
		popup.costText = Label("Cost", popup.gameObject, 0, 40);
		popup.yesButton = Btn("Yes", popup.gameObject, -120, -80, popup.OnPressYes);
		Btn("No", popup.gameObject, 120, -80, popup.OnPressNo);
		select.unlockDialog = popup.gameObject;

		// The level dialog starts active but at local y 531, which is world y 851, above the 640
		// high screen. None of its parts count as seen until it moves.
		GameObject levels = Img("LevelSelect", front, 0, 531).gameObject;
		select.levelSelectDialog = levels;
		GameObject easy = Btn("Easy", levels, -320, 0, select.OnPressLevelEasy);
		select.buttonNormal = Btn("Normal", levels, 0, 0, select.OnPressLevelNormal);
		select.buttonHard = Btn("Hard", levels, 320, 0, select.OnPressLevelHard);
		// The clear and challenge marks share the spot 80 above each button, and only Normal and
		// Hard get a dark mask.
		select.checkerEasy = Img("ClearEasy", easy, 0, 80);
		select.checkerNormal = Img("ClearNormal", select.buttonNormal, 0, 80);
		select.checkerHard = Img("ClearHard", select.buttonHard, 0, 80);
		select.challengeEasy = Img("ChallengeEasy", easy, 0, 80);
		select.challengeNormal = Img("ChallengeNormal", select.buttonNormal, 0, 80);
		select.challengeHard = Img("ChallengeHard", select.buttonHard, 0, 80);
		select.descriptionEasy = Label("MissionEasy", easy, 0, -60);
		select.descriptionNormal = Label("MissionNormal", select.buttonNormal, 0, -60);
		select.descriptionHard = Label("MissionHard", select.buttonHard, 0, -60);
		select.darkMaskNormal = Img("MaskNormal", select.buttonNormal, 0, 0).gameObject;
		select.darkMaskHard = Img("MaskHard", select.buttonHard, 0, 0).gameObject;
		Btn("Cancel", levels, 0, -220, select.OnPressCancelArea);

		// This dialog is built inactive, like the rectangle ad below.
		ConfirmDialog confirm = Img("ConfirmDialog", front, 0, 0, false).gameObject.AddComponent<ConfirmDialog>();
		confirm.description = Label("Description", confirm.gameObject, 0, 60);
		Btn("Yes", confirm.gameObject, -120, -100, confirm.OnPressYes);
		Btn("No", confirm.gameObject, 120, -100, confirm.OnPressNo);
		select.confirmDialog = confirm.gameObject;

		GameObject rect = Img("RectangleAd", front, 0, 0, false).gameObject;
		rect.AddComponent<RectAdController>();
		// Close runs the back-to-home handler first and then hides the ad.
		Btn("Close", rect, 150, 130, () => { select.OnPressBackToHome(); rect.SetActive(false); });
		select.rectangleAd = rect;

		// sc1 builds its own separate MissionManager.
		Obj("MissionManager").AddComponent<Mission.MissionManager>();

		PanelControllerDup panel = Ui("Panel", back, 0, -250).AddComponent<PanelControllerDup>();
		GameObject p = panel.gameObject;
		panel.myMasterObject = master;
		Btn("Home", p, -300, 0, panel.OnButtonPress_Home);
		GameObject sound = Btn("Sound", p, -100, 0, panel.OnButtonPress_Sound);
		panel.soundIcon_On = Img("SoundOn", sound, 0, 0);
		panel.soundIcon_Off = Img("SoundOff", sound, 0, 0);
		Btn("Help", p, 100, 0, panel.OnButtonPress_Help);
		panel.buttonLeaderboard = Btn("Ranking", p, 300, 0, panel.OnPressRanking).GetComponent<Button>();
		// The help popup goes on the front canvas, not under the panel.
		panel.helpPopup = Help(front, panel.Help_Close);
	}

	// ---- sc1: the run ----
	static void Game()
	{
		GameObject cam = Camera("Main Camera", "MainCamera");
		// Orthographic size 18 puts 18 world units between the view's centre and its top and
		// bottom edges.
		cam.GetComponent<Camera>().orthographicSize = 18f;
		cam.AddComponent<SmoothFollow>();
		Light light = Obj("Directional Light").AddComponent<Light>();
		Obj("VehicleVelocity");
		Obj("VehicleGhost");
		Obj("TracePointManager").AddComponent<TracepointManager>();
		Obj("MissionManager").AddComponent<Mission.MissionManager>();
		GameObject master = Obj("GameManager");
		EnemyManager enemies = Obj("EnemyManager").AddComponent<EnemyManager>();
		// The EnemyManager is linked to the GameManager object before that object gets its
		// GameManager component.
		enemies.masterObject = master;
		GameManager gm = master.AddComponent<GameManager>();
		gm.camerobject = cam;
		gm.enemyManagerObject = enemies.gameObject;
		gm.mainLight = light;
		// The GameManager gets the Prefabs arrays themselves: town chips as mapchips, special as
		// stage field chips, and circuit as field chips.
		gm.mapchips = Prefabs.town;
		gm.stageFieldChips = Prefabs.special;
		gm.fieldChips = Prefabs.circuit;
		gm.fieldObjects = Prefabs.fieldObjects;
		gm.itemPrefabs = Prefabs.items;
		gm.enemyPrefabs = Prefabs.police;
		gm.rivalPrefabs = Prefabs.rivals;
		gm.roombaPrefab = Prefabs.robots;

		GameObject ui = Canvas("Canvas");
		gm.touchText = Label("TouchText", ui, 0, -40, "画面をタッチしてスタート");
		gm.coinText = Label("Coin", ui, -450, 280, "0");
		gm.timeText = Label("Time", ui, 450, 280, "0");
		gm.levelText = Label("Level", ui, 0, 280, "LEVEL 1");
		gm.realTimeText = Label("RealTime", ui, 0, 240);
		// The result texts start with the component disabled; the other labels start enabled and
		// show their first text.
		gm.resultText = Label("Result", ui, 0, 80, "", false);
		gm.resultBestText = Label("Best", ui, 0, 20, "", false);
		gm.arrowLR = Img("ArrowLR", ui, 0, -120).gameObject;
		gm.resultUnit = Img("ResultUnit", ui, 0, 120, false).gameObject;
		gm.resultUnitBest = Img("ResultBest", ui, 0, 50, false).gameObject;
		gm.gameOverCaption = Img("GameOver", ui, 0, 180, false).gameObject;
		gm.heartGauge = new GameObject[5];
		// Five hearts 50 apart at y 220: x -520, -470, -420, -370 and -320.
		for (int i = 0; i < 5; i++) gm.heartGauge[i] = Img("Heart" + (i + 1), ui, -520 + 50 * i, 220).gameObject;
		gm.missionClearText = Img("MissionClear", ui, 0, 40, false).gameObject;
		gm.missionFailedText = Img("MissionFailed", ui, 0, 40, false).gameObject;
		// MissionAchieve is a plain UI holder, and the got and norm counts sit 40 to either side
		// of it.
		gm.mission_achieveUnit = Ui("MissionAchieve", ui, 400, 220);
		gm.mission_get = Label("MissionGet", gm.mission_achieveUnit, -40, 0, "0");
		gm.mission_norm = Label("MissionNorm", gm.mission_achieveUnit, 40, 0, "0");
		gm.mission_timeResult = Label("ClearTime", ui, 0, 150, "", false);
		gm.mission_courseRecord = Label("CourseRecord", ui, 0, 110, "", false);
		GameObject info = Img("MissionInfo", ui, 0, 180, false).gameObject;
		// MissionInfoBar gets its text, and the bar itself starts inactive.
		info.AddComponent<MissionInfoBar>().missionText = Label("MissionText", info, 0, 0);
		gm.missionInfoUnit = info;
		gm.firstClearUnit = Img("FirstClear", ui, 0, -20, false).gameObject;
		gm.firstClearBonusText = Label("FirstClearBonus", gm.firstClearUnit, 0, 0);
		gm.buttonGiveUp = Btn("GiveUp", ui, 480, -280, gm.AbortGame);
		Btn("Special", ui, -480, -280, gm.OnPressSpecial);
		// This ad starts active, unlike the one in gameselect; its Start button runs
		// OnPressInitialStart and then hides it.
		GameObject rect = Img("RectangleAd", ui, 0, 0).gameObject;
		rect.AddComponent<RectAdController>();
		Btn("Start", rect, 0, -100, () => { gm.OnPressInitialStart(); rect.SetActive(false); });
		gm.rectangleAd = rect;

		PanelController panel = Img("Panel", ui, 0, -230).gameObject.AddComponent<PanelController>();
		GameObject p = panel.gameObject;
		gm.underPanel = p;
		panel.rootCanvas = ui.GetComponent<Canvas>();
		panel.retryButton = Btn("Retry", p, 0, 20, gm.OnPressRestartGame);
		panel.shareButton = Btn("Share", p, 150, 20, panel.OnPressShare);
		Btn("Home", p, -450, -40, panel.OnPressHome);
		GameObject sound = Btn("Sound", p, -300, -40, panel.OnPressSound);
		panel.soundIcon_On = Img("SoundOn", sound, 0, 0);
		panel.soundIcon_Off = Img("SoundOff", sound, 0, 0);
		Btn("Help", p, -150, -40, panel.OnPressHelp);
		panel.rankingButton = Btn("Ranking", p, 300, -40, panel.OnPressRanking);
		panel.adMovieButton = Btn("AdMovie", p, 450, -40, panel.OnPressAdMovie);
		panel.giftButton = Btn("Gift", p, 390, 160, panel.OnPressGift);
		// Btn always builds active, so the gift button is hidden afterwards.
		panel.giftButton.SetActive(false);
		panel.helpPopup = Help(ui, panel.Help_Close);
		// SnsUnit is a root object holding the SnsController, not a child of the canvas.
		panel.snsObjLinker = Obj("SnsUnit");
		panel.snsObjLinker.AddComponent<SnsController>();
	}

	// ---- freegift: loaded on top of sc1 ----
	static void FreeGift()
	{
		GameObject canvas = Canvas("GiftCanvas");
		GetFreeGift gift = Obj("FreeGift").AddComponent<GetFreeGift>();
		gift.rootCanvas = canvas.GetComponent<Canvas>();
		gift.dirLight = Obj("GiftLight").AddComponent<Light>();
		// The gift camera is tagged Untagged, not MainCamera like the cameras of the other scenes.
		gift.mainCam = Camera("GiftCamera", "Untagged").GetComponent<Camera>();
		gift.giftBoxObj = Img("GiftBox", canvas, 0, 0).gameObject;
		gift.touchText = Label("GiftTouch", canvas, 0, -200, "タッチしてね！");
		// The result view starts inactive and holds the value text.
		gift.resultObj = Img("GiftResult", canvas, 0, 0, false).gameObject;
		gift.valueText = Label("GiftValue", gift.resultObj, 0, 0);
		gift.confettiObj = Obj("Confetti");
		// The particle system runs for 2 seconds, and the Confetti component on the same object
		// plays it.
		gift.confettiObj.AddComponent<ParticleSystem>().duration = 2f;
		gift.confettiObj.AddComponent<Confetti>();
	}
}
