/*
 * Runs one play session of a top-down chase game in Unity, from loading the stage through play,
 * game over or mission end, and restart. Start reads the stage and mission, then the
 * InitializeInstance coroutine loads audio and the vehicle, spawns the player and builds the
 * field, either as an endless grid of pooled tiles that are moved around the player or as fixed
 * tiles and props read from stage data. After OnPressInitialStart and InitialGameStart, a
 * one-second clock callback drives enemy spawns, idle checks and level-ups, while Update refreshes
 * the mission timer and casts a ray ahead of the player. The gameStatus field gates most entry
 * points, so input, mission events and game over only take effect in the matching phase. Coins and
 * the play count stay XOR-masked with LocalData.MaskCode in memory and in saved data, and are
 * unmasked only for display and arithmetic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using DG.Tweening;
using StageGadget;
using Mission;
using PlayData;
using WorldData;
using DebugUtil;

public class GameManager : MonoBehaviour {

	public GameObject camerobject;
	//カメラ制御
	private Camera mainCamera;
	//背景含めたカメラ設定
	private SmoothFollow cameraZoom;
	//カメラの動き・ズーム
	public GameObject player;
	//プレーヤー
	public GameObject enemyManagerObject;
	//敵マネージャ
	private EnemyManager enemyManager;
	//敵管理
	public GameObject[] mapchips;
	//マップチップ
	public GameObject[] stageFieldChips;
	//特殊フィールド用タイル
	public GameObject[] fieldChips;
	//エディットタイル
	public GameObject[] fieldObjects;
	//エディットアイテム
	public GameObject[] itemPrefabs;
	//イベントオブジェクト
	public GameObject[] enemyPrefabs;
	//敵ランダム出現用パトカー(0:zero,1:smart,2:tough)
	public GameObject[] rivalPrefabs;
	//ライバルリスト(未使用:ボスだから出現数は１体制でよい・・はず)
	public GameObject[] roombaPrefab;	//ルンバ
	private PlayerController playerCtrl;
	//プレーヤーの各種情報
	public GameObject currentMapGameObject;
	//現在のマップ
	public MapChip currentMapChip;
	//現在のマップのオブジェクト
	public int currentMapChipNo = -1;
	//現在のマップの番号
	/**
	 * 変数定義
	 */
	private SoundManager soundManager = ControllerCenter.soundManager;
	/// <summary>
	/// Starts at Preparing so IsGameReady reports false until the opening fade in
	/// OnPressInitialStart finishes.
	/// </summary>
	private GameStatus gameStatus = GameStatus.Preparing;
	/// <summary>
	/// Held in masked form; AddScore unmasks, adds and re-masks, and UpdateCointext unmasks only
	/// for display.
	/// </summary>
	private int score = PlayData.UserData.maskedCoin;
	/// <summary>
	/// Set in Start from the field map type and used as the tile pitch for grid conversion, spawn
	/// offsets, ray length and tile-recycling distances.
	/// </summary>
	private int mapChipSize;							//マップチップのタイルサイズ(ワールド座標)
	/// <summary>
	/// Appended to the names of tiles made by InstantiateMapChip so each one gets a distinct name.
	/// </summary>
	private int count;									//生成順カウンタ
	public string deadByReason = string.Empty;
	public Text touchText;
	public Text timeText;								//生存時間
	public Text coinText;								//コイン数
	public Text levelText;								//どんだけ逃げた？
	public Text realTimeText;							//リアルタイム経過
	public Text resultText;								//リザルト：最終スコア
	public Text resultBestText;							//最高点
	private Text blinker;								//非同期ブリンク発火制御
	public GameObject arrowLR;							//矢印表示Object
	public GameObject resultUnit;						//ゲームオーバー後の結果表示
	public GameObject resultUnitBest;					//↑その２
	public GameObject gameOverCaption;					//ゲームオーバー通知表示
	public Light mainLight;								//画面の一番外側の光源
	public GameObject[] heartGauge;						//体力ゲージ
	private int enemyCheckInterval = 2;					//敵出現は2秒に一回
	public int heart_max = 3;
	public int heart_now = 3;

	/**
	 * マップチップリスト
	 * 再生成時の任意のタイルを選ぶために格納するインスタンス(entity)のリスト
	 */
	private List<MapChip>	    mapObjectPool;
	/// <summary>
	/// Indexed by MapChip.serialNo, so InstantiateAllMapChips returns one more than the number of
	/// pooled tiles and serial numbers 1..N fit directly; a null slot means that tile is not in the
	/// active ring.
	/// </summary>
	private MapChip[]   activeMapObjectTable;
	/// <summary>
	/// Props made by CreateFieldObjects, kept so RebuildMap can destroy them when safeMode is true.
	/// </summary>
	private List<GameObject> propObjectPool;
	/**
	 * プレイ回数カウント
	 * 異常な数値の場合は0にリセットする
	 */
	private int playCounta = 0;

	/**
	 * 初期スポーン位置
	 */
	private Vector3 playerSpawnPos;

	public int player_col;
	public int player_line;

	/**
	 * 通過時間
	 */
	private int timeSec;
	/// <summary>
	/// Mission time limit in seconds; Update shows it minus the elapsed real time, clamped at zero.
	/// </summary>
	private float realTimeRemain;
	private float realTime_Start;
	private float realTime_Pause;
	private float realTime_StoppageTime;
	public float realTimeSec { get; set; }	/* 公開プロパティ、初期化しなくてよい */
	public int addTimeX;			//プレー時間追加
	public int finalScore;			//ゲーム終了時のスコア
	/**
	 * 出現する敵数
	 * 毎秒ループで敵出現判定が走るので
	 * その時に引き合いに出され、足りていなければ補充。
	 */
	private int maxEnemy;
	/**
	 * どんだけ逃げた？
	 */
	public int level = 0;
	/**
	 * 特殊乗り物用特技ストック
	 */
	private int specialSkill;
	/// <summary>
	/// Looked up once in Awake from the current vehicle's skill and passed to every boost or surf
	/// action.
	/// </summary>
	public float currentSkillDuration;
	/**
	 * Enemy出現用の変数(出現間隔に用いる)
	 */
	private float cheeseGetTime = 0f;
	/// <summary>
	/// Total cheese picked up this run; GotItem compares it with checkedPoints to decide when a
	/// checkpoint may appear.
	/// </summary>
	private int cheeseGetNum = 0;
	/**
	 * チェックポイント
	 */
	public DropPoint nowCheckPoint;
	private int checkedPoints = 0;
	/// <summary>
	/// Must be true for GotItem to spawn a checkpoint; cleared state is restored when a checkpoint
	/// is collected or disappears.
	/// </summary>
	private bool readyCheckPoint = true;
	/**
	 * その他管理用
	 */
	private int _frameCount = 0;
	/// <summary>
	/// Frame countdown for the forward ray in Update: it fires when the counter passes zero, then
	/// reloads to 3 (one ray per four frames) or to 300 after a cat voice plays.
	/// </summary>
	private int tickCount = 10;
	/**
	 * 生成済みマップ枚数
	 */
	public int mapPlacedCount = 0;

	/**
	 * 這い出るUIパネル
	 */
	public GameObject underPanel;
	private PanelController panel;

	private int roombaCount = 0;
	private FieldMapType mapType = PlayData.FieldMapType.EndlessMap;
	public float playerInitialRotation = 0f;
	private List<GameObject> tempFieldObjects;

	public bool safeMode = true;
	private Color cameraBgColor = new Color(0f, 0.6f, 1f);
	public PlayData.Spec currentCarInfo;

	PlayData.VehicleInfo vehicleDB = new VehicleInfo();
	
	/**
	 *--------------AD REWARD----------------------
	*/
	private GameObject adManagerObj;
	private AdManager adManager;

	/**
	 *--------------RECT AD------------------------
	 */
	public GameObject rectangleAd;
	
	/**
	 * -------------MISSION SYSTEM-------------------
	 */
	private MissionManager missionManager;
	public int currentMissionStage;
	public MissionType currentMissionType;
	public MissionLevel currentMissionLevel;
	public GameObject missionClearText;
	public GameObject missionFailedText;
	private TimeUtil timeUtil;
	public GameObject mission_achieveUnit;
	public Text mission_get;
	public Text mission_norm;
	public Text mission_timeResult;
	public Text mission_courseRecord;
	public GameObject missionInfoUnit;
	[HideInInspector]
	public MissionInfoBar missionInfoBar;
	[HideInInspector]
	public int currentHighScore100;	//このコース/ミッションの最短記録(GC投稿比較用　初期値0なので呼び出し先で確認)
	private float theCourseRecord;
	private bool clearThisMission = false;
	private bool newRecord = false;
	
	/**
	 * -------------FIESTA FIRST CLEAR----------
	 */
	public GameObject firstClearUnit;
	public Text firstClearBonusText;

	/**
	 * -------------REVIVE----------
	 */
	public GameObject buttonGiveUp;

	private Vector3 zenkaiPlayerPos;

	/**
	 * ラップ記録
	 */
	public int nowLapCount = 1;
	/// <summary>
	/// Indexed by the lap number handed to RecordLapTime, so only lap numbers 0 to 9 fit.
	/// </summary>
	private float[] _lapTime = new float[10];

	public bool IsCircuitMode {
		get {
			return mapType == FieldMapType.Circuit;
		}
	}

	/// <summary>
	/// Sets the play counter that UnderPanelComeOn divides by the ad, gift and share intervals, so
	/// changing it shifts when those buttons next appear.
	/// </summary>
	public void AdRewordIntervalReset(int n) {
		playCounta = n;
	}

	/**
	 * --------------Initialize----------------
	 */
	void Awake () {
		// Registers this manager globally before any Start runs, finds the ad manager by tag,
		// seeds Unity's random generator from the clock ticks (the cast keeps only the low 32
		// bits), and loads the vehicle spec that sets the skill stock and skill duration. The
		// saved play count is unmasked here, and a negative result is reset to 0.
		ControllerCenter.gameMasterObject = gameObject;
		ControllerCenter.gameManager = this;
		adManagerObj = GameObject.FindGameObjectWithTag("AdUnit");
		adManager = adManagerObj.GetComponent<AdManager>();

		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		//セーブデータチェック(頭に戻す)
		if (PlayData.UserData.maskedCoin != 0) {
			score = PlayData.UserData.maskedCoin;
		}
		currentCarInfo = vehicleDB.GetVehicleData(PlayData.UserData.current_vehicle);
		specialSkill = currentCarInfo.skillStock;
		currentSkillDuration = vehicleDB.GetSkillDuration(currentCarInfo.skill, 0);

		PlayData.UserData.playcountFromLaunch++;
		playCounta = (PlayData.UserData.maskPlayCount ^ LocalData.MaskCode);
		if (playCounta < 0 || playCounta >= int.MaxValue) {
			playCounta = 0;
		}
		timeUtil = new TimeUtil();
	}

	/**
	 * Use this for initialization
	 */
	void Start() {
		// Caches scene components, sets stamina and lights, then calls Mission_Prepare before the
		// mission-type check below, because that check reads currentMissionType, which
		// Mission_Prepare fills. The map type picks the large tile size for endless and designed
		// maps and the small one for circuits, and everything that needs loading is left to the
		// InitializeInstance coroutine.
		AnalyticsTracker.Log("Play");
		//広告
		rectangleAd.SetActive(true);
		RectAdController rectAdControl = rectangleAd.GetComponent<RectAdController>();
		rectAdControl.Init();
		//背景カラー
		mainCamera = camerobject.GetComponent<Camera>();
		mainCamera.backgroundColor = new Color(0f, 0f, 0f);
		//カメラの追尾について
		cameraZoom = mainCamera.GetComponent<SmoothFollow>();
		
		panel = underPanel.GetComponent<PanelController>();
		
		/* 敵管理 */
		enemyManager = enemyManagerObject.GetComponent<EnemyManager>();
		ControllerCenter.enemyManager = enemyManager;
		
		//ミッションマネージャ
		missionManager = GameObject.Find("MissionManager").GetComponent<MissionManager>();
		missionInfoBar = missionInfoUnit.GetComponent<MissionInfoBar>();

		maxEnemy = GlobalParams.maxEnemyNum;		//出してよい最大敵数

		heart_max = currentCarInfo.stamina;
		heart_now = heart_max;

		mainLight.color = new Color(1f, 1f, 1f);			//画面の一番外側の光源

		playerSpawnPos = new Vector3( 0f, 3f, 0f );//初期位置は0,3,0

		UpdateCointext(score);

		//ミッション初期インスタンス化
		Mission_Prepare();

		mapType = PlayData.StageFieldData.GetFieldMapType(PlayData.UserData.select_stageNo);
		if (mapType == FieldMapType.EndlessMap || mapType == FieldMapType.DesignedMap) {
			mapChipSize = WorldData.GlobalParams.mapChipSizeLarge;
		} else {
			mapChipSize = WorldData.GlobalParams.mapChipSizeSmall;
		}

		//上にUIある場合非表示
		if (currentMissionType != MissionType.EndlessMode) {
			levelText.enabled = false;
			timeText.enabled = false;
		}
		//ギブアップボタン
		buttonGiveUp.SetActive(false);

		// いざ！　
		StartCoroutine(InitializeInstance());

	}
	/// <summary>
	/// True once the opening fade has moved gameStatus away from Preparing, including during play,
	/// game over and destroy.
	/// </summary>
	public bool IsGameReady() {
		if (gameStatus == GameStatus.Preparing) {
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// Fades in from black; only when the fade completes does the game leave Preparing, refresh the
	/// heart gauge and start the "touch" text blinking, which keeps going until InitialGameStart
	/// clears blinker.
	/// </summary>
	public void OnPressInitialStart() {
		CameraFade.StartAlphaFade(Color.black, true, 1f, 0.1f, () => {
			gameStatus = GameStatus.Stop;
			HeartUpDown(0);
			
			// ブリンク制御　touchText―＞(メンバ)blinker
			blinker = touchText;
			StartCoroutine(BlinkTextForever(touchText));
			
			mainCamera.backgroundColor = cameraBgColor;
		});

	}
	/// <summary>
	/// Spawns the vehicle at playerSpawnPos and wires it to the enemy manager and the follow
	/// camera; circuits use a look angle of 0 degrees and other maps 45.
	/// </summary>
	private void InstantiatePlayerChara(Object prefab) {
		//プレーヤー計算と生成
		player = Instantiate( prefab, playerSpawnPos, Quaternion.Euler(0f, 0f, 0f)) as GameObject;
		playerCtrl = player.GetComponent<PlayerController>();
		ControllerCenter.playerController = playerCtrl;
		//密にエネミーとのコネクト
		enemyManager.SetPlayerInfo(player);

		ControllerCenter.playerController = playerCtrl;

		//カメラ密結合
		cameraZoom.target = player.transform;
		cameraZoom.lookAtAngle = (mapType == FieldMapType.Circuit) ? 0f : 45f;

	}	
	/// <summary>
	/// Runs the loading steps across frames: first the ad movie setup if not done yet, then the
	/// stage BGM and the vehicle prefab, each polled until its ResourceRequest is done, then the
	/// player, the tile pool and finally the field layout. The player must exist before the field,
	/// because CreateFieldObjects may set the player's rotation and tile selection measures
	/// distance to the player.
	/// </summary>
	private IEnumerator InitializeInstance() {
		yield return new WaitForEndOfFrame();
		if (!PlayData.UserData.adInitializeCalled && adManager != null) {
			adManager.InitAdMovie();
		}
		yield return null;
		ResourceRequest sndReq = soundManager.LoadStageBgmAsync(PlayData.UserData.select_stageNo);
		while (!sndReq.isDone) {
			yield return null;
		}
		soundManager.SetStageBgm(PlayData.UserData.select_stageNo, sndReq.asset);
		
		string vehicleName = "Vehicle_" + PlayData.UserData.current_vehicle.ToString();
		ResourceRequest req = Resources.LoadAsync<GameObject>(vehicleName);
		while (!req.isDone) {
			yield return null;
		}
		InstantiatePlayerChara(req.asset);
		yield return null;

		// Sizing the table from the returned count lets each serialNo index it directly; for
		// non-endless maps the count is 0 and the table is empty.
		int noOfMapChips = InstantiateAllMapChips();
		activeMapObjectTable = new MapChip[noOfMapChips];
		tempFieldObjects = new List<GameObject>();
				
		yield return null;
		switch (mapType) {
			case FieldMapType.EndlessMap:
				SetInitialMap();
				break;
			case FieldMapType.Circuit:
				CreatePlannedMapField();
				break;
			case FieldMapType.DesignedMap:
				CreatePlannedMapFieldStandard();
				break;
		}
		yield return null;
		Handheld.StopActivityIndicator();
	}
	/// <summary>
	/// Resets both pools and, only for endless maps, makes loopN (3) inactive copies of every tile
	/// prefab with serial numbers from 1 upward. With 4 prefabs this gives 12 tiles numbered 1..12
	/// and returns 13. Other map types return 0 with empty pools, and their tiles are added later
	/// by the planned-map builders.
	/// </summary>
	private int InstantiateAllMapChips() {
		int loopN = 3;
		/* 初期化リセット用 */
		if (mapObjectPool != null) {
			mapObjectPool.Clear();
		}
		mapObjectPool = new List<MapChip>();
		
		if (propObjectPool != null) {
			propObjectPool.Clear();
		}
		propObjectPool = new List<GameObject>();
		
		if (mapType != FieldMapType.EndlessMap) {
			return 0;
		}
		/* 1～(チップ数*3)の番号を付ける */
		int n = 1;
		/* マップチップの生成：生成先に縛りないのでpos指定は適当 */
		if (mapType == FieldMapType.EndlessMap) {
			for (int i=0; i<loopN; i++) {
				for (int j=mapchips.Length, k=0; k<j; k++) {
					MapChip mapObj = InstantiateMapChip(mapchips[k],10,10,false).GetComponent<MapChip>();
					mapObj.serialNo = ( n++ );
					mapObj.Deactivate();
					mapObjectPool.Add(mapObj);
					mapObj.DetachEditScript();
				}
			}
			//デフォルトマップへの参照
			currentMapGameObject = mapObjectPool[0].gameObject;
		}
		return n;
		
	}
	/// <summary>
	/// Called when play begins after the touch prompt: stopping the blink by clearing blinker makes
	/// BlinkTextForever exit on its next check, and the one-second clock starts before the short
	/// InitStart delay.
	/// </summary>
	public void InitialGameStart() {

		// ブリンク終了処理
		blinker = null;
		StopCoroutine("BlinkTextForever");
		touchText.enabled = false;
		//一秒ごとにスコアカウント(InvokeRepeating)
		InvokeRepeating("ClockCallbackProcedure", 1.0f, 1.0f);
		
		//カメラズーム
		StartCoroutine(StartupZoom());
		
		StartCoroutine(InitStart());
		
		
	}
	/// <summary>
	/// After 0.2 seconds places the starting enemies and starts the player, hiding the touch prompt
	/// and the left/right arrows.
	/// </summary>
	private IEnumerator InitStart() {
		yield return new WaitForSeconds(0.2f);
		
		BornInitialSetEnemies();
		PlayerMoveOn();
		touchText.enabled = false;
		touchText.gameObject.SetActive(false);
		arrowLR.SetActive(false);
		missionInfoBar.ShowInSecond(1);
	}
	/// <summary>
	/// Marks the point where play time starts: gameStatus becomes Play and realTime_Start is
	/// stamped just before Mission_Start, which also reloads realTimeRemain for mission modes so
	/// the timer text shows the full limit.
	/// </summary>
	private void PlayerMoveOn() {
		// プレイヤーはスタートで動かす
		playerCtrl.Reset();
		playerCtrl.BootPlayer();
		//BGM再生
		PlayBGM("BGM");
		//EngineSE
		PlaySfx("engine", true, 1);

		gameStatus = GameStatus.Play;
		
		//Real Time
		realTime_Start = Time.time;
		
		//ミッション開始(ここから計測も開始)
		Mission_Start();
		//リアルタイム表示
		realTimeText.text = timeUtil.MakeMinSecFormatTime(realTimeRemain);
		//ギブアップボタン表示
		buttonGiveUp.SetActive(true);
	}
	/* タイルの初期配置 */
	private void SetInitialMap() {
		/* ポジション0_0にマップチップデフォルトオブジェクトを置く */
		MapChip anchorTile = mapObjectPool[0];
		// The anchor tile is placed at grid 0,0 but not written into activeMapObjectTable, so
		// CheckLeaveMaps never deactivates it.
		anchorTile.SetPosition(0, 0);
		
		int fillMapCount = 0;
		int mapCount = 1;
		
		for (int i=-1; i<=1; i++) {
			for (int j=-1; j<=1; j++) {
				
				/* ポジション0_0は配置済み */
				if (i == 0 && j == 0) {
					continue;
				}
				/* 取得した配列番号に位置を与えて敷き詰める */
				int tileIndex = (fillMapCount % mapchips.Length) + 1;
				fillMapCount += mapCount;
				
				//マップチップ取得
				MapChip newMapObj = FindBoredingMapChip(tileIndex,false);
				if (newMapObj != null) {
					
					newMapObj.SetCompassPoint(Random.Range(0,4));
					
					newMapObj.SetPosition(i,j);
					/* serialNo をユニークキーとして使う */
					activeMapObjectTable[newMapObj.serialNo] = newMapObj;
					
					//ルンバ出す
					if (fillMapCount % 2 == 0) {
						Object.Instantiate(roombaPrefab[roombaCount % roombaPrefab.Length],
							newMapObj.gameObject.transform.position,
							Quaternion.identity);
						roombaCount++;
					}
				}
			}
		}
	}
	/// <summary>
	/// Reads designed-map data as a flat int array of four values per tile: 1-based tile type,
	/// column, row and Y rotation in degrees. Special stages take the type from stageFieldChips,
	/// others from mapchips. The first tile placed becomes currentMapGameObject, and the prop array
	/// read alongside is handed to CreateFieldObjects.
	/// </summary>
	private void CreatePlannedMapFieldStandard() {
		float[] props;
		int[] map = StageFieldData.GetStageFieldMapData(PlayData.UserData.select_stageNo, out props, out cameraBgColor) as int[];
		int i = 0;
		int mapCount = map.Length;
		
		int instCounter = 1;
		while (i<mapCount) {
			int mt = map[i++];
			int col = map[i++];
			int line = map[i++];
			int rot = map[i++];
			
			Object mapchip;
			if (StageFieldData.IsSpecialField(PlayData.UserData.select_stageNo)) {
				mapchip = stageFieldChips[mt-1];
			} else {
				mapchip = mapchips[mt-1];
			}
			
			//Place
			Vector3 pos = ColLinToPosition(col,line);
			GameObject mapobj = Instantiate(mapchip, pos, Quaternion.identity) as GameObject;
			mapobj.transform.Rotate(new Vector3(0,rot,0));
			mapobj.name = "fieldChip_" + instCounter;
			mapobj.tag = "Map";
			MapChip mapInstance = mapobj.GetComponent<MapChip>();
			mapObjectPool.Add(mapInstance);
			
			mapInstance.SetActive(true);
			mapInstance.DetachEditScript();
			
			if (instCounter++ == 1) {
				currentMapGameObject = mapobj;
			}
			
		}
		CreateFieldObjects(props);
	}
	/**
	 * 計画的マップ生成
	 * マップデータから生成
	 */
	private void CreatePlannedMapField(bool bigSize = false) {
		// Builds a circuit from a float array of six values per tile: x, z, Y rotation, tile type,
		// checkpoint number and must-pass flag. A negative tile type skips the tile after its six
		// values are read. By default x and z are world coordinates and the type indexes
		// fieldChips from 0; with bigSize the type is 1-based into mapchips and x, z are grid
		// cells.
		float[] props;
		float[] map = StageFieldData.GetStageFieldMapData(PlayData.UserData.select_stageNo, out props, out cameraBgColor) as float[];
		int i = 0;
		int mapCount = map.Length;
		int instCounter = 1;
		while (i<mapCount) {
			if (i+2 >= mapCount) {
				break;
			}
			/* Read Values */
			float col = map[i++];
			float line = map[i++];
			float rot = map[i++];
			float mt = map[i++];
			float point_related = map[i++];
			float mustpass_related = map[i++];
			
			if (mt < 0) continue;
			//Place
			Vector3 pos = new Vector3(col,0,line);
			Object mapchip;
			if (!bigSize) {
				mapchip = fieldChips[(int)mt];
			} else {
				mapchip = mapchips[(int)mt-1];
				pos = ColLinToPosition((int)col,(int)line);
			}
			GameObject mapobj = Instantiate(mapchip, pos, Quaternion.identity) as GameObject;
			mapobj.transform.Rotate(new Vector3(0,rot,0));
			mapobj.name = "mapchip_" + instCounter;
			mapobj.tag = "Map";
			if (instCounter++ == 1) {
				currentMapGameObject = mapobj;
			}
			
			MapChip mapInstance = mapobj.GetComponent<MapChip>();
			// A checkpoint number of 0 or more marks the tile as a checkpoint; any negative value
			// clears it and stores -1.
			if (point_related >= 0) {
				mapInstance.checkPoint = true;
				mapInstance.checkPointNo = point_related;
			} else {
				mapInstance.checkPoint = false;
				mapInstance.checkPointNo = -1;
			}
			// Must-pass tiles get a Lap.Orbis component added at runtime.
			if (mustpass_related > 0) {
				mapInstance.mustPass = true;
				mapobj.AddComponent<global::Lap.Orbis>();
			}
			
			mapObjectPool.Add(mapInstance);
			
			mapInstance.SetActive(true);
			mapInstance.DetachEditScript();
			
		}
		CreateFieldObjects(props);
		
	}

	/**
	 * オブジェクトを配置する関数
	 */
	private void CreateFieldObjects(float[] objMap) {

		//ワープポイント関係の処置
		Dictionary<int, GameObject> warpRelatePoints = new Dictionary<int, GameObject>();
		// Each prop record is ten floats: x, height, z, X rotation, Y rotation, Z rotation, three
		// scale values and the prop type. Types outside fieldObjects are logged and skipped. Warp
		// zones are collected by id in the first pass and linked in a second pass, so a warp may
		// point to one defined later in the data; a repeated warp id makes Dictionary.Add throw.
		int cursor = 0;
		int objCount = objMap.Length;
		while (cursor<objCount) {
			if (objCount < cursor + 9) {
				break;
			}
			/* Read Values */
			float col = objMap[cursor++];
			float hight = objMap[cursor++];
			float line = objMap[cursor++];
			float rotx = objMap[cursor++];
			float rot = objMap[cursor++];
			float roty = objMap[cursor++];
			float scaleX = objMap[cursor++];
			float scaleY = objMap[cursor++];
			float scaleZ = objMap[cursor++];
			float type = objMap[cursor++];
			
			int objType = (int)type;
			//障害物の場合
			if (objType >= 0 && objType < fieldObjects.Length) {
				Vector3 pos = new Vector3(col,hight,line);
				GameObject buildObj = Instantiate(fieldObjects[objType], pos, Quaternion.identity) as GameObject;
				buildObj.transform.localScale = new Vector3(scaleX,scaleY,scaleZ);
				
				propObjectPool.Add(buildObj);
				//動作違う障害物の場合の処置
				if (objType == 0) {
					if (mapType == FieldMapType.Circuit || rotx < 0) {
						InvisibleWall invisi = buildObj.GetComponent<InvisibleWall>();
						if (invisi != null) {
							invisi.Hide();
						}
					}
					rotx = 0f;
				} else if (objType == 4) {
					WarpZone warp = buildObj.GetComponent<WarpZone>();
					if (warp != null) {
						int ref_id = (int)rotx;
						int ref_jumpID = (int)roty;
						warp.id = ref_id;
						warp.id_jumpTo = ref_jumpID;
						warpRelatePoints.Add(ref_id, buildObj);
					}
					rotx = 0f;
					roty = 0f;
				}
				buildObj.transform.Rotate(new Vector3(rotx,rot,roty));
				
			} else {
				Trace.Log("Undefined Field Object ID : " + objType, false);
			}
		}
		//エディットプレーヤーのローテーション情報伝達
		if (objMap.Length == cursor+1) {
			float val = objMap[cursor];
			playerInitialRotation = val;
			player.transform.localEulerAngles = new Vector3(0,playerInitialRotation,0);
		}
		//ワープ先の関連付け
		foreach (int sourceID in warpRelatePoints.Keys) {
			GameObject sourceWarp = warpRelatePoints[sourceID];
			WarpZone warpSorce = sourceWarp.GetComponent<WarpZone>();
			// A destination id with no matching warp leaves exitWarpZone unset.
			if (warpRelatePoints.ContainsKey(warpSorce.id_jumpTo)) {
				warpSorce.exitWarpZone = warpRelatePoints[warpSorce.id_jumpTo];
			}
		}
	}
	
	/* Ojyama spawn */
	public void OjyamaBorn() {
		// Places an obstacle ahead of the player at 0.4 tile sizes (half a tile times 0.8) at
		// ground level, turned to face the player; ball-kick missions never get one.
		GameObject rootObj = itemPrefabs[4];
		float symboleHeight = 0f;
		
		if (currentMissionType == MissionType.BallKick){
			return;
		}
		
		Transform playertf = player.transform;
		Vector3 alongPos = player.transform.position
			+ (playertf.forward * (mapChipSize / 2f * 0.8f));
		GameObject ojyama = Instantiate(rootObj,
			new Vector3(alongPos.x,symboleHeight,alongPos.z),
			Quaternion.identity) as GameObject;
		ojyama.transform.LookAt(playertf);
	}
	
	/// <summary>
	/// Same placement rule as OjyamaBorn but behind the player and at a height of 0.24, and the
	/// created object is returned to the caller.
	/// </summary>
	public GameObject SetDecoy() {
		GameObject rootObj = itemPrefabs[7];
		float symboleHeight = 0.24f;
		
		Transform playertf = player.transform;
		Vector3 alongPos = player.transform.position
			+ (-playertf.forward * (mapChipSize / 2f * 0.8f));
		GameObject ojyama = Instantiate(rootObj,
			new Vector3(alongPos.x,symboleHeight,alongPos.z),
			Quaternion.identity) as GameObject;
		return ojyama;
	}
	/**
	 * マップの再生成
	 * リスタート時にしか呼ばれない
	 */
	private IEnumerator RebuildMap() {
		// The player is hidden while tiles are torn down. When safeMode is true all tiles and
		// props are destroyed and the pool is rebuilt; otherwise the pooled tiles are only
		// deactivated. The 0.05-second wait lets Destroy, which takes effect at the end of the
		// frame, finish before the active table is cleared and the layout is rebuilt. The sequence
		// ends with the same zoom, enemy spawn and PlayerMoveOn steps as a first start.
		player.SetActive(false);
		TempFieldObject_Reset();
		// SafeModeならObject生成・破壊を行う　そうでなければ今生成してるオブジェクトを再使用する
		if (safeMode) {
			foreach (MapChip mapObj in mapObjectPool) {
				Destroy(mapObj.gameObject);
			}
			foreach (GameObject prop in propObjectPool) {
				Destroy(prop);
			}
			InstantiateAllMapChips();
		} else {
			foreach (MapChip mapObj in mapObjectPool) {
				mapObj.Deactivate();
			}
		}
		
		yield return new WaitForSeconds(0.05f);
		if (activeMapObjectTable != null) {
			for (int i=0;i<activeMapObjectTable.Length;i++) {
				activeMapObjectTable[i] = null;
			}
		}
		yield return null;
		switch (mapType) {
			case FieldMapType.Circuit:
				CreatePlannedMapField();
				break;
			case FieldMapType.DesignedMap:
				CreatePlannedMapFieldStandard();
				break;
			case FieldMapType.EndlessMap:
				SetInitialMap();
				break;
		}
		// Every map type must have put at least one tile in mapObjectPool by now, or this index
		// fails.
		currentMapGameObject = mapObjectPool[0].gameObject;
		
		player.SetActive(true);
		player.transform.localEulerAngles = new Vector3(0,playerInitialRotation,0);
		
		yield return null;
		//カメラをもとに戻す
		mainCamera.backgroundColor = cameraBgColor;
		StartCoroutine(StartupZoom());
		
		BornInitialSetEnemies();
		
		PlayerMoveOn();
		
	}
	/**
	 * 初期配置の敵を設置する
	 */
	private void BornInitialSetEnemies() {
		// Time-trial and ball-kick missions start with no enemies; other modes start with the full
		// maxEnemy count, each placed with direction 0.
		if (currentMissionType == MissionType.TimeTrial) {
			return;
		}
		if (currentMissionType == MissionType.BallKick) {
			return;
		}
		
		//最大出現数だけ出す
		for (int i=0; i<maxEnemy; i++) {
			BornEnemy(0);
		}
	}
	/**
	 * カメラ演出ズーム
	 */
	private IEnumerator StartupZoom() {
		// Zooms the orthographic camera from 18 to the play size over 0.8 seconds. On the frame
		// where rate passes 1, Lerp clamps it, so the last size set is exactly
		// GlobalParams.PlayCameraSize before the loop breaks.
		float counta = 0;
		float rate = 0f;
		while (rate < 1f) {
			counta += Time.deltaTime;
			rate = (counta / 0.8f);
			mainCamera.orthographicSize = Mathf.Lerp(18f, GlobalParams.PlayCameraSize, rate);
			if (rate > 1f) {
				break;
			}
			yield return null;
		}
	}
	/**
	 * アイテム系取得
	 */
	public GameObject GetPrefabObject(string name) {
		return itemPrefabs[0];
	}
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so toys pick prefab 1 or 2 with equal
	/// odds, while ball-kick missions always get 1.
	/// </summary>
	public GameObject GetItemPrefab(DropPoint.ItemType type) {
		if (type == DropPoint.ItemType.Cheese) {
			return itemPrefabs[0]; //cheese
		} else if (type == DropPoint.ItemType.CheckPoint) {
			return itemPrefabs[3]; //gas
		} else if (type == DropPoint.ItemType.Toy) {
			int gotoryoRand = Random.Range(0,2) + 1;
			if (currentMissionType == MissionType.BallKick) {
				gotoryoRand = 1;//ball only
			}
			return itemPrefabs[gotoryoRand]; //gotoryo
		} else {
			return itemPrefabs[0]; //undef
		}
	}
	
	/**
	 * タイマー
	 * 時間加算
	 */
	void ClockCallbackProcedure() {
		// Runs once a second from InvokeRepeating. Every fifth second, a player who has moved less
		// than 1 unit since the last check is killed with "Empty GAS", and the early return then
		// skips spawning and levelling for that tick. On non-circuit maps, every
		// enemyCheckInterval seconds, going 15 seconds without cheese refills enemies to maxEnemy,
		// drops an obstacle and restarts the 15-second window; otherwise one enemy is tried.
		timeSec ++;
		timeText.text = (timeSec + addTimeX).ToString();
		
		/* 5秒ごとに移動量をチェック */
		if (timeSec % 5 == 0) {
			if (Vector3.Distance(zenkaiPlayerPos, player.transform.position) < 1f) { //そんなに動いてない
				playerCtrl.Fatal("Empty GAS");
				return;
			} else {
				zenkaiPlayerPos = player.transform.position;
			}
			enemyManager.CheckDistance();
		}
		
		if (mapType != FieldMapType.Circuit) {
			if (timeSec % enemyCheckInterval == 0) {
				/**
				 * 15秒以上チーズを取っていなければ敵を補充してお邪魔を出す
				 */
				if (UnityEngine.Time.time - cheeseGetTime >= 15f) {
					int emitNum = maxEnemy - enemyManager.Count;
					for (int i=0; i<emitNum; i++) {
						BornEnemy(0);
					}
					OjyamaBorn();
					cheeseGetTime = UnityEngine.Time.time;
				} else {
					BornEnemy(0);
				}
			}
		}
		if (currentMissionType == MissionType.EndlessMode) {
			int levelwas = level;
			// At most one level per tick: level 0 becomes 1 at 15 s, 2 at 30 s, and so on, so
			// level n is reached at 15·n seconds.
			if (timeSec >= (level + 1) * 15) {
				level ++;
			}
			
			if (levelwas != level) {
				enemyManager.SetNewLevel(level);
				Trace.Log("レベルアップ " + level, false);
				// The shown level is level+1, so the enemy cap grows by one on reaching shown
				// levels 5 and 10, at 60 s and 135 s of clock time.
				if ((level+1) == 5 || (level+1) == 10) {
					maxEnemy ++;
				}
				levelText.text = "LEVEL " + (level+1).ToString();
				StartCoroutine(BlinkText(levelText));
			}
		}
		
	}
	/// <summary>
	/// Only every fourth frame refreshes the remaining mission time, using Time.time since
	/// realTime_Start; realTimeSec keeps the elapsed time that _missionClear later records.
	/// </summary>
	void Update() {
		if (_frameCount++ % 4 == 0) {
			if (gameStatus == GameStatus.Play) {
				//リアルタイム経過加算
				realTimeSec = Time.time - realTime_Start;
				float timeRemain = realTimeRemain - realTimeSec;
				if (timeRemain <= 0) {
					timeRemain = 0;
				}
				realTimeText.text = timeUtil.MakeMinSecFormatTime(timeRemain);
			}
		}
		/**
		 * 正面チェック
		 * 前方にレイを飛ばして敵がいれば鳴く
		 */
		if (tickCount-- == 0) {
			if (player != null) {
				tickCount = 3;
				RaycastHit hit;
				
				Vector3 rayOrigin = player.transform.position;
				Vector3 rayDirection = player.transform.forward;
				float distance = mapChipSize / 4f;
				Ray ray = new Ray( rayOrigin, rayDirection );
				//敵あり
				if (Physics.Raycast(ray, out hit, distance, 1024)) {
					TestCatVoice(hit);
				}
			}
		}
	}
	/// <summary>
	/// Only hits tagged "Enemy" play the voice, and the long 300-frame reload keeps it from
	/// repeating every few frames.
	/// </summary>
	internal void TestCatVoice(RaycastHit hit) {
		if (hit.collider.tag == "Enemy") {
			PlaySfx("cat2",false,-1);
			tickCount = 300;
		}
	}
	/**
	 * テキスト点滅
	 */
	private IEnumerator BlinkText(Text target) {
		// Five off/on cycles of 0.2 seconds each, about 2 seconds in all, and the text always ends
		// enabled.
		for (int i=0;i<5;i++) {
			target.enabled = false;
			yield return new WaitForSeconds(0.2f);
			target.enabled = true;
			yield return new WaitForSeconds(0.2f);
		}
	}
	/// <summary>
	/// Blinks for up to 100 cycles of 0.8 seconds and stops early once blinker is null; the text is
	/// left hidden either way.
	/// </summary>
	private IEnumerator BlinkTextForever(Text target) {
		for (int i=0;i<100;i++) {
			if (blinker == null) {
				break;
			}
			target.enabled = false;
			yield return new WaitForSeconds(0.4f);
			target.enabled = true;
			yield return new WaitForSeconds(0.4f);
		}
		target.enabled = false;
	}
	/* 再配置の為のマップチップ検索
	 */
	public MapChip FindBoredingMapChip(int id, bool distanceChk=true, int avoidNo=-1 ) {
		// Chooses a pooled tile to move next to the player. Tiles whose serialNo equals avoidNo or
		// the current tile are skipped. A tile with the wanted chip_Id that lies within one cell
		// of the player on both axes is passed over. A matching tile is returned at once when
		// distanceChk is false or it is at least two tile sizes from the player. Otherwise the
		// last matching candidate is kept, and if none matched, the first unskipped tile of any id
		// is used. The result is null only when every pooled tile was skipped.
		MapChip returnInst = null;
		MapChip attachInst = null;
		foreach (MapChip mapobj in mapObjectPool) {
			if (mapobj.serialNo == avoidNo) {
				continue;
			}
			if (mapobj.serialNo == currentMapChipNo) {
				continue;
			}
			if (attachInst == null) {
				attachInst = mapobj;
			}
			if (mapobj.chip_Id == id) {
				/* プレイヤーの隣接タイルにある場合はパス */
				int checkCol = Mathf.Abs(mapobj.grid_col - player_col);
				int checkLin = Mathf.Abs(mapobj.grid_line - player_line);
				if (checkCol <= 1 && checkLin <= 1) {
					continue;
				}
				returnInst = mapobj;

				/* プレイヤーから距離が約2マス分離れていればこの場で返す */
				float fromPlayer = Vector3.Distance( mapobj.gameObject.transform.position, player.transform.position );
				if (!distanceChk || fromPlayer >= mapChipSize * 2) {
					return mapobj;
				}
				
			}
		}
		if (returnInst == null) {
			returnInst = attachInst;
		}
		return returnInst;
	}
	/**
	 * 方向番号から方向ベクトルを取得
	 */
	private static Vector3 DirToNormalVector(int dir) {
		// Index 0 is the zero vector; 1 to 8 step clockwise from +X as seen from above (+Z up): 1
		// = +X, 3 = -Z, 5 = -X, 7 = +Z, with the diagonals in between.
		float[]x = {0,1,1,0,-1,-1,-1,0,1};
		float[]z = {0,0,-1,-1,-1,0,1,1,1};
		return new Vector3(x[dir], 0, z[dir]);
	}
	/**
	 * 2Dグリッド座標から移動方向を取得
	 */
	private int GetDirFromGrid(Vector2 last, Vector2 now) {
		// Maps a grid step to the direction numbers of DirToNormalVector, and 0 when the cell did
		// not change. For example, from (2,3) to (3,2), x grows and y shrinks, giving 2, which is
		// (+1, -1) in X and Z.
		int dir = 0;
		if (now.x > last.x) {
			if (now.y > last.y) {
				dir = 8;
			} else if (now.y == last.y) {
				dir = 1;
			} else if (now.y < last.y) {
				dir = 2;
			}
		} else if (now.x == last.x) {
			if (now.y > last.y) {
				dir = 7;
			} else if (now.y < last.y) {
				dir = 3;
			}
		} else if (now.x < last.x) {
			if (now.y > last.y) {
				dir = 6;
			} else if (now.y == last.y) {
				dir = 5;
			} else if (now.y < last.y) {
				dir = 4;
			}
		}
		return dir;
	}
	
	/**
	 * グリッド座標をワールド座標に
	 */
	public Vector3 ColLinToPosition(int col, int line) {
		// Cell (col, line) is centred at col·size and line·size, so cell 0,0 sits at the world
		// origin.
		float x = col * mapChipSize;
		float z = line * mapChipSize;
		return new Vector3(x, 0f, z);
	}
	/**
	 * ワールド座標をグリッド座標に
	 */
	public Vector2 PositionToColLin(Vector3 pos) {
		// Rounds to the nearest cell centre: with a tile size of 20, x = 25 gives floor(15/20)+1 =
		// 1, and x = 9 gives floor(-1/20)+1 = 0. mapChipSize / 2 is integer division, so odd sizes
		// round the half-width down.
		int x = Mathf.FloorToInt((pos.x - (mapChipSize / 2)) / mapChipSize) + 1;
		int z = Mathf.FloorToInt((pos.z - (mapChipSize / 2)) / mapChipSize) + 1;
		return new Vector2(x, z);
	}
	/**
	 * マップチップのインスタンス化
	 */
	public GameObject InstantiateMapChip(GameObject obj, int col, int line, bool active=true) {
		// Places a tile at the cell's centre, turned to a random multiple of 90 degrees, and tags
		// it "Map"; whether it starts active is left to the caller.
		Vector3 pos = ColLinToPosition(col,line);
		
		//ランダムな向きで生成
		int rnd_rot = UnityEngine.Random.Range(0,4);
		int[] rotY = { 0, 90, 180, -90};
		Vector3 rot = new Vector3(0.0f, rotY[rnd_rot % 4], 0.0f);
		
		//タイルの生成
		GameObject mapchip = GameObject.Instantiate(obj,pos,Quaternion.Euler(rot)) as GameObject;
		mapchip.name = "mapchip_"+(count++);
		mapchip.tag = "Map";
		
		return mapchip;
	}
	
	/**
	 * 現在の自機のマップインデックスを更新し、周囲のマップチップを配置する。
	 * @(int no)=リストのナンバー, (obj)=マップチップのオブジェクト
	 */
	public void ChangeCurrentMap(int no, MapChip mc, GameObject obj) {
		// Called when the player enters a tile. The grid position is always updated, even before
		// play, but new tiles are laid only on endless maps during play. Each of the 8 neighbour
		// cells is filled unless a collider is found within 1 unit of the point one tile or 1.25
		// tiles away in that direction. The previous tile's serialNo is passed as avoidNo so the
		// tile just left is not moved. One enemy is then spawned from the direction of travel, and
		// tiles left far behind are recycled a frame later.
		Vector2 prePos = new Vector2(player_col,player_line);
		Vector2 curPos = PositionToColLin(obj.transform.position);
		int enemySurroundDir = GetDirFromGrid(prePos, curPos);
		
		//グリッド位置と参照情報の更新
		int preNo = currentMapChipNo;
		currentMapChipNo = no;
		currentMapGameObject = obj;
		currentMapChip = mc;
		player_col = (int)curPos.x;
		player_line = (int)curPos.y;
		
		if (gameStatus != GameStatus.Play) {
			return;	/* Done Checks */
		}
		if (mapType == FieldMapType.Circuit) {
			if (mc.mustPass) {
				//LapCountの処置へ
			}
			return;
		}
		if (mapType != FieldMapType.EndlessMap) {
			return;
		}
		/* 周囲8方向にチップを敷く */
		for (int i=1; i<=8; i++) {
			Vector3 tilt = DirToNormalVector(i);
			
			//配置位置が空いているか確認
			Vector3 crossPos = obj.transform.position + (tilt * mapChipSize);
			// The second probe past the cell centre also catches a tile that is already there but
			// whose centre area is empty.
			Vector3 crossPos2 = obj.transform.position + (tilt * (mapChipSize * 1.25f));
			
			if (Physics.CheckSphere(crossPos, 1.0f) || Physics.CheckSphere(crossPos2, 1.0f)) {
				continue;
			}
			
			//マップチップ取得
			int tileIndex = Random.Range (1, mapchips.Length + 1);
			MapChip newMapObj = FindBoredingMapChip(tileIndex, true, preNo);
			if (newMapObj != null) {
				
				int col = player_col + (int)tilt.x;
				int line = player_line + (int)tilt.z;
				
				// When safeMode is true, recycled tiles keep their earlier compass orientation;
				// otherwise they are turned at random.
				if (!safeMode) {
					//ランダムなコンパス方角設置
					newMapObj.SetCompassPoint(Random.Range(0,4));
				}
				newMapObj.SetPosition(col,line);
				
				/* serialNo をユニークキーとして使う */
				activeMapObjectTable[newMapObj.serialNo] = newMapObj;
				//ルンバ出す
				int index = roombaCount++ % roombaPrefab.Length;
				Object.Instantiate(roombaPrefab[index],
					newMapObj.gameObject.transform.position,
					Quaternion.identity);
				//カウンター
				mapPlacedCount ++;
			} else {
				Trace.Log("せかいのおわり", false);
				continue;	/* 再配置なし */
			}
		}
		
		BornEnemy(enemySurroundDir);
		
		/* 離れたマップチップは非活性にして再利用する */
		StartCoroutine(CheckLeaveMaps());

	}
	/* 2チップ分以上距離が離れていればタイルを消す */
	private IEnumerator CheckLeaveMaps() {
		// Waits one frame so the tiles placed by ChangeCurrentMap are in position, then
		// deactivates active tiles more than two tile sizes from the player and clears their slots
		// so FindBoredingMapChip can reuse them.
		yield return null;
		int poolNo = activeMapObjectTable.Length;
		for (int i=0; i<poolNo; i++) {
			MapChip pMap = activeMapObjectTable[i];
			if (pMap != null) {
				if (!pMap.isActive) {
					continue;
				}
				float fromPlayer = Vector3.Distance( pMap.gameObject.transform.position, player.transform.position );
				if (fromPlayer > (mapChipSize*2f)) {
					pMap.Deactivate();
					activeMapObjectTable[i] = null;
				}
			}
		}
	}
	/**
	 * 敵を計算して生成する
	 */
	private GameObject BornEnemy(int playerPt) {
		// Returns null without spawning in time-trial and race missions, and also when the enemy
		// cap is reached, though the distance check still runs in that case. The prefab index is
		// Count % rnd + head, which by shown level (level+1) gives: 1 → 0–1, 2–3 → 0–2, 4–6 → 1–3,
		// 7 and up → 3–4, so enemyPrefabs needs at least five entries once level 7 is reached.
		if (currentMissionType == MissionType.TimeTrial || currentMissionType == MissionType.Race) {
			return null;
		}
		GameObject result = null;
		if (enemyManager.Count < maxEnemy) {
			
			int head = 0;
			int rnd = 2;
			if (level+1 >= 2) {
				rnd = 3;
			}
			if (level+1 >= 4) {
				//zero
				head = 1;
			}
			if (level+1 >= 7) {
				//tough
				head = 3;
				rnd = 2;
			}
			string name = "Smart";
			GameObject enemyObj = enemyPrefabs[enemyManager.Count % rnd + head];
			// Endless maps spawn around the player's grid cell, using the direction from
			// ChangeCurrentMap.
			if (mapType == FieldMapType.EndlessMap) {
				result = enemyManager.CreateEnemy(enemyObj, player_col, player_line, playerPt);
			} else {
				int spawnRoll = Random.Range(0,100);
				// The chance of spawning behind the player drops by 5 points a level: 70% at level
				// 0, 50% at level 4, and 0 from level 14 on. Circuits always spawn behind.
				int behindChance = Mathf.Max(0, 70 - level * 5);
				if (spawnRoll < behindChance || mapType == FieldMapType.Circuit) {
					//後ろ配置
					result = enemyManager.CreateEnemyBehind(enemyObj);
					name = "Generous";
				} else {
					//前配置：プレイヤー前方
					result = enemyManager.CreateEnemyConfront(enemyObj);
					name = "Evil";
				}
			}
			
			if (result != null) {
				Trace.Log("爆誕 as " + name ,false);
				PoliceCar thcar = result.GetComponent<PoliceCar>();
				thcar.Wakeup();
			}
		}
		enemyManager.CheckDistance();	//総当たり判定
		return result;
	}
	/**
	 * ゲームオーバー複合処理
	 */
	private IEnumerator GameOverZoom() {
		// Zooms in to size 8 over 0.8 seconds, and only then sets gameStatus from GameOver to
		// Stop, shows the endless-mode results in two steps, saves the masked coin total, pauses
		// enemies and opens the bottom panel. The save is skipped when the stored masked coin
		// value is negative.
		float counta = 0;
		float rate = 0f;
		while (rate < 1f) {
			counta += Time.deltaTime;
			rate = (counta / 0.8f);
			mainCamera.orthographicSize = Mathf.Lerp(GlobalParams.PlayCameraSize, 8f, rate);
			if (rate > 1f) {
				break;
			}
			yield return null;
		}

		//Stop the operations.
		gameStatus = GameStatus.Stop;
		
		//結果出します
		if (currentMissionType == MissionType.EndlessMode) {
			resultUnit.SetActive(true);
		}
		yield return new WaitForSeconds(0.2f);
		
		//結果出します２
		if (currentMissionType == MissionType.EndlessMode) {
			resultUnitBest.SetActive(true);
		}
		yield return new WaitForSeconds(0.1f);

		//Prefs Save
		if (PlayData.UserData.maskedCoin >= 0) {
			LocalData.SetDataMasked("cheese",score);
			PlayData.UserData.maskedCoin = score;
		}
		
		
		//敵Pause
		enemyManager.PauseAllEnemies();
		
		UnderPanelComeOn(true);
		
		//gameOverCaption Fadeout
		StartCoroutine(FadeoutUIImage(gameOverCaption.GetComponent<Image>()));
	}
	/// <summary>
	/// The video button shows when the play count is a multiple of GlobalParams.Norma_PlayAD, the
	/// gift flag is set on multiples of Norma_GetGift, and share shows when playCount+1 is a
	/// multiple of Norma_Share and no new record was set. For example, with Norma_Share 5, play
	/// counts 4, 9 and 14 offer sharing. While no "isRate" preference exists, a review prompt is
	/// shown and its result is polled every 0.5 seconds.
	/// </summary>
	private void UnderPanelComeOn(bool capture) {
		// Video Get Button
		bool video = false;
		if (playCounta % GlobalParams.Norma_PlayAD == 0) {
			Trace.Log("動画出る",false);
			LogWindow.Put("動画ボタン表示 ON");
			video = true;
		}
		if (playCounta % GlobalParams.Norma_GetGift == 0) {
			PlayData.UserData.getNowGift = true;
		}
		
		// Share Button
		bool share = ((playCounta + 1) % GlobalParams.Norma_Share == 0) ? true : false;
		share &= !newRecord;

		panel.On(video, share);

		//レビュー依頼
		if (!PlayerPrefs.HasKey("isRate")) {
			RequestReview.remind();
			InvokeRepeating("CheckRateUsResult", 0.3f, 0.5f);
		}
	}
	/// <summary>
	/// State 1 from the review prompt pays the rate-us reward once, stores state 2 and zeroes the
	/// reward value, so later calls or a second run pay nothing. State 2 only stops the polling,
	/// and any other state keeps it going.
	/// </summary>
	private void CheckRateUsResult() {
		LocalData.Save();
		int state = LocalData.GetIntData("isRate");
		if (state == 1) {
			LocalData.SetIntData("isRate", 2);
			LocalData.Save();
			GetReward(GlobalParams.RateUs_Value);
			GlobalParams.RateUs_Value = 0;
			PlaySfx("rewardy",false,-1);
			CancelInvoke("CheckRateUsResult");
		} else if (state == 2) {
			CancelInvoke("CheckRateUsResult");
		}
	}
	/**
	 * ゲームオーバーUIフェードアウト処理
	 */
	private IEnumerator FadeoutUIImage(Image target) {
		// Waits 0.7 seconds, then fades the image alpha from 1 to 0 over 1 second of frame time.
		// Afterwards alpha is set back to 1 and the object is hidden, so the next game over shows
		// it fully opaque.
		yield return new WaitForSeconds(0.7f);
		float alpha = 1f;
		float remain = 1f;
		float duration = remain;
		while (alpha > 0f) {
			remain -= Time.deltaTime;
			alpha = remain / duration;
			Color color = target.color;
			color.a = alpha;
			target.color = color;
			yield return null;
		}
		Color tgc = target.color;
		tgc.a = 1f;
		target.color = tgc;
		gameOverCaption.SetActive(false);
	}
	/**
	 * スコア表示 マスク外し
	 */
	public void UpdateCointext(int masked) {
		// The argument is the masked value; XOR with the same code restores the plain count for
		// display.
		coinText.text = ((masked ^ (LocalData.MaskCode))).ToString();
	}
	/* COUNT UP IMPLEMENT */
	public void CountUpCoinText(int newValMask) {
		// The current number is parsed back from coinText, so the text must hold a plain base-10
		// integer or Convert.ToInt32 throws. A call made while counting only moves the target, and
		// the running coroutine keeps its original step size.
		targetCoinTextValue = (newValMask ^ (LocalData.MaskCode));
		currentCoinTextValue = System.Convert.ToInt32(coinText.text, 10);
		if (!coinCounting) {
			StartCoroutine(CountUpCoroutine());
		}
	}
	private int targetCoinTextValue;
	private int currentCoinTextValue;
	private bool coinCounting = false;
	/// <summary>
	/// Steps by a sixtieth of the gap, at least 1, once per frame, then sets the exact target.
	/// Counting from 100 to 400 adds 5 a frame for 60 frames; a target below the current value
	/// skips the loop and jumps straight to it.
	/// </summary>
	private IEnumerator CountUpCoroutine() {
		float def = targetCoinTextValue - currentCoinTextValue;
		int deltaV = (int)(def / 60);
		if (deltaV < 1) {
			deltaV = 1;
		}
		coinCounting = true;
		while (currentCoinTextValue < targetCoinTextValue) {
			currentCoinTextValue += deltaV;
			coinText.text = currentCoinTextValue.ToString();
			yield return null;
		}
		coinText.text = targetCoinTextValue.ToString();
		coinCounting = false;
	}
	/**
	 * ゲームのリスタート
	 */
	public void OnPressRestartGame() {
		
		// Resets the UI, counters, hearts and skill stock to their starting values, sets
		// gameStatus to Stop and starts RebuildMap. StartCoroutine runs RebuildMap only up to its
		// first wait, so Mission_Prepare below still runs before RebuildMap reaches PlayerMoveOn
		// and Mission_Start, which need the newly read mission. The clock is started again here
		// because the game-over and mission-end paths cancel it.
		PlayData.UserData.playcountFromLaunch++;

		mainLight.color = new Color(1f, 1f, 1f);			//画面の一番外側の光源
		camerobject.transform.position = new Vector3(0f,8f,0f);
		mainCamera.orthographicSize = 18f;
		mainCamera.backgroundColor = new Color(0f,0f,0f);
		gameOverCaption.SetActive (false);
		missionClearText.SetActive (false);
		missionFailedText.SetActive (false);
		
		//panel on move and...
		panel.Off();
		panel.giftButton.SetActive(false);
		
		UpdateCointext (score);
		timeText.text = "0";
		levelText.text = "LEVEL 1";
		resultUnit.SetActive (false);
		resultUnitBest.SetActive (false);
		resultText.enabled = false;
		resultBestText.enabled = false;
		mission_timeResult.enabled = false;
		mission_courseRecord.enabled = false;

		firstClearUnit.SetActive(false);
		
		//外的処置
		enemyManager.AllClear();
		player.transform.position = playerSpawnPos;
		player_col = 0;
		player_line = 0;
		
		//プレイ情報
		timeSec = 0;
		zenkaiPlayerPos = Vector3.zero;
		addTimeX = 0;
		// Restarting the no-cheese window from now keeps the 15-second refill from firing on the
		// first spawn tick.
		cheeseGetTime = Time.time;
		cheeseGetNum = 0;
		checkedPoints = 0;
		readyCheckPoint = true;
		nowCheckPoint = null;
		deadByReason = string.Empty;
		// maxEnemy is reset here and then set again by Mission_Prepare, which sets
		// GlobalParams.maxEnemyNum from the stage's mission.
		maxEnemy = GlobalParams.maxEnemyNum;
		level = 0;
		
		heart_max = currentCarInfo.stamina;
		heart_now = heart_max;
		AddScore(0);
		HeartUpDown(0);

		currentMapGameObject = mapObjectPool[0].gameObject;
		mapPlacedCount = 0;

		specialSkill = currentCarInfo.skillStock;
	
		soundManager.StopBgm();
		
		gameStatus = GameStatus.Stop;
		
		//マップを新たに作る
		StartCoroutine(RebuildMap());
		
		//プレーヤーのカウント関係セット
		InvokeRepeating("ClockCallbackProcedure", 1.0f, 1.0f);

		realTimeSec = 0f;
		Mission_Prepare();
		
		missionInfoBar.ShowInSecond(3);

		if (PlayData.UserData.needInterstitialReload) {
			adManager.RequestInterstitial(null);
			PlayData.UserData.needInterstitialReload = false;
		}
	}
	/**
	 * ゲーム選択画面へ戻る
	 */
	public void GotoSelectGame() {
		// Marks the session as Destroy before leaving the scene.
		gameStatus = GameStatus.Destroy;
		GotoHome();
	}
	/**
	 * アイテム取得
	 */
	public void GotItem(DropPoint.ItemType type, int value) {
		// Cheese adds its value to the masked score, restarts the no-cheese window and counts
		// toward the next checkpoint. That checkpoint is due at (checkedPoints+1) ×
		// GlobalParams.checkPointNorma pickups, so with a norma of 10 the first needs 10 cheeses
		// and the second 20. It is taken from the current tile and moved 5.5 units behind the
		// player. Collecting a checkpoint restores one heart and allows the next one.
		if (type == DropPoint.ItemType.Cheese) {
			//チーズ進呈
			AddScore(value);
			AddFuel(value);
			cheeseGetTime = Time.time;
			PlaySfx("itemget",false,-1);
			cheeseGetNum ++;
			
			//How many cheeses have you eaten?
			if (cheeseGetNum >= (checkedPoints + 1) * GlobalParams.checkPointNorma) {
				if (readyCheckPoint) {
					//チェックポイント出現
					if (currentMapChip != null) {
						nowCheckPoint = currentMapChip.AppearCheckpoint();
						Trace.Log("チェックポイント出現", false);
						if (nowCheckPoint != null) {
							nowCheckPoint.itemObject.transform.position = player.transform.position + (-player.transform.forward * 5.5f);
						}
					}
				}
			}
			
			 // チーズミッションの記録
			Mission_Dispatcher(MissionType.CheeseCollect);
		}
		if (type == DropPoint.ItemType.CheckPoint) {
			checkedPoints ++;
			AddFuel(value);
			PlaySfx("itemget",false,-1);
			HeartUpDown(1);
			readyCheckPoint = true;
			nowCheckPoint = null;
		}
	}
	
	/**
	 * 現在のチェックポイントが消えた場合に次を出せるようにする
	 */
	public void DisappearCheckPoint(DropPoint cpDp) {
		// Only resets when the vanished drop point is the one being tracked, so an older
		// checkpoint disappearing does not free a new one.
		if (nowCheckPoint != null && nowCheckPoint == cpDp) {
			readyCheckPoint = true;
			nowCheckPoint = null;
		}
	}
	/* スコア加算メソッド */
	public void AddScore(int addValue) {
		// Unmask, add, re-mask: a plain total of 120 plus 5 becomes 125 before being XORed back; a
		// zero value only refreshes the text.
		score = ((score ^ LocalData.MaskCode) + addValue) ^ LocalData.MaskCode;
		UpdateCointext (score);
	}
	/* スコアを書き換える */
	public void OverwriteScoreMask(int newScoremask) {
		// Takes an already-masked value and animates the coin text up to it instead of setting it
		// at once.
		score = newScoremask;
		CountUpCoinText(score);
	}
	/**
	 * 報酬を加算して保存する
	 */
	public void GetReward(int addCheese) {
		// Unlike AddScore, this also writes the masked total to local data and UserData at once,
		// so a reward survives even if the run never reaches game over.
		AddScore(addCheese);
		LocalData.SetDataMasked("cheese",score);
		PlayData.UserData.maskedCoin = score;
		soundManager.PlaySe("zenny");
	}
	/***
	 * ボーナスタイムの値を加算する
	 */
	public void AddBonusTime(int adt) {
		// Ignored once the endless results panel is showing, so a bonus cannot change the time
		// after the game has ended.
		if (resultUnit.activeInHierarchy) {
			/* ゲームオーバー済み */
			return;
		}
		addTimeX += adt;
		timeText.text = (timeSec + addTimeX).ToString();
		
		Trace.Log("好プレー Time+1", false);
	}
	public void AddFuel(int addValue) {
	}
	/// <summary>
	/// Adds the change and clamps the result to 0..5 whatever heart_max is, then shows the first
	/// heart_now of the five gauge objects. For example, 3+1 gives 4, 5+1 stays 5 and 0-1 stays 0.
	/// heartGauge needs at least five entries.
	/// </summary>
	public int HeartUpDown(int plus_minus) {
		int firstSlot = heart_now + plus_minus;
		// 上限
		int maxLimit = 5;
		heart_now = Mathf.Min(firstSlot, maxLimit); 
		heart_now = Mathf.Max(0, heart_now);
		
		for (int i=0; i<5; i++) {
			bool display = (i + 1 <= heart_now) ? true : false;
			heartGauge[i].SetActive(display);
		}
		
		return heart_now;
	}
	/// <summary>
	/// Shakes the camera for 1 second with strength 1.2 using DOTween, snapping to whole units, and
	/// plays the crash sound.
	/// </summary>
	public void ShakeCamera() {
		camerobject.transform.DOShakePosition(1.0f, 1.2f,20,90f,true);
		PlaySfx("crash",false,-1);
	}

	/**
	 * ゲームシーン移動
	 * ゲーム選択画面への移動
	 */
	public void GotoHome() {
		// Gives any pending review reward before polling stops, silences the engine and sound
		// effects, and loads the select scene with home music and the rectangle ad.
		CheckRateUsResult();
		CancelInvoke("CheckRateUsResult");
		Mute();
		soundManager.PlayBgm("bgmhome");
		adManager.ShowRectangle();
		Application.LoadLevel("gameselect");
	}
	public void GotoGarage() {
		CheckRateUsResult();
		CancelInvoke("CheckRateUsResult");
		Mute();
		soundManager.PlayBgm("bgmhome");
		Application.LoadLevel("garage");
	}

	public void Mute() {
		soundManager.StopSe("engine", 1);
		soundManager.Mute();
	}
	private void PlayBGM(string name) {
		soundManager.PlayBgm(PlayData.UserData.select_stageNo);
	}
	public void PlaySfx(string name, bool loop=false, int ch=-1) {
		soundManager.PlaySfx(name,loop,ch);
	}
	
	/**
	 * ====================
	 * MISSION PROCEDURE
	 * ====================
	 */
	private void Mission_Prepare() {
		// Reads the selected stage and level, then sets up mission or endless UI, the time limit,
		// the description and the enemy cap. maxEnemy is copied from GlobalParams.maxEnemyNum only
		// after the mission value has been stored there. The saved best time is kept in hundredths
		// of a second, so 8345 shows as 83.45.
		currentMissionStage = PlayData.UserData.select_stageNo;
		currentMissionLevel = (MissionLevel)PlayData.UserData.select_level;
		
		currentMissionType = missionManager.GetMissionType(currentMissionStage, currentMissionLevel);
		clearThisMission = missionManager.IsCleard(PlayData.UserData.select_stageNo, PlayData.UserData.select_level);

		string description = string.Empty;
		//ゲームモード
		if (currentMissionType == MissionType.EndlessMode) {
			mission_achieveUnit.SetActive(false);
			realTimeText.enabled = false;
			
			switch (currentMissionLevel) {
				case MissionLevel.Easy:
					description = "とにかく逃げろ！【初級】";
					break;
				case MissionLevel.Normal:
					description = "とにかく逃げろ！【中級】";
					break;
				case MissionLevel.Hard:
					description = "とにかく逃げろ！【上級】";
					break;
			}
		} else {
			// ミッションモード
			int norm = missionManager.GetNorm(currentMissionStage, currentMissionLevel);
			// A norm of -1 means the mission has no count to show, so the progress unit stays
			// hidden.
			if (norm == -1) {
				/* 達成度判定が無いミッションの場合は表示しない */
				mission_achieveUnit.SetActive(false);
			} else {
				mission_get.text = "0";
				mission_norm.text = norm.ToString();
			}
			realTimeRemain = missionManager.GetTimeLimit(currentMissionStage, currentMissionLevel);
			realTimeText.enabled = true;
			realTimeText.text = timeUtil.MakeMinSecFormatTime(realTimeRemain);
			
			description = missionManager.GetDescription(currentMissionStage, currentMissionLevel);
		}
		GlobalParams.maxEnemyNum = missionManager.GetNumberOfEnemy(currentMissionStage, currentMissionLevel);

		missionInfoBar.SetDescription(description);
		
		maxEnemy = GlobalParams.maxEnemyNum;
		
		//比較用クリア最短記録 
		int course100 = missionManager.LoadRecordTime100(currentMissionStage, (int)currentMissionLevel);
		theCourseRecord = course100 / 100f;
	}
	
	//ミッションを開始する。
	private void Mission_Start() {
		// Endless mode has no mission to start; missions start here and reload their time limit,
		// so the countdown begins from the moment play begins.
		if (currentMissionType == MissionType.EndlessMode) {
			//エンドレスモードでは何もしない
		} else {
			missionManager.StartMission(currentMissionStage, currentMissionLevel);
			realTimeRemain = missionManager.GetTimeLimit(currentMissionStage, currentMissionLevel);
		}
	}
	//ミッション中断
	private void Mission_Abort() {
		missionManager.Close();
	}
	/* ミッションマネージャーにイベントを送る
	 *   mission : イベントのミッションタイプ
	 *   param   : 付随する値
	 */
	private int Mission_Dispatcher(MissionType mission, object param=null) {
		// Returns -1 without asking the mission manager in endless mode, after game over, or when
		// the event type is not the current mission's type. Any other result updates and blinks
		// the progress count, and a completed mission starts the clear sequence.
		if (currentMissionType == MissionType.EndlessMode) {
			return -1;
		}
		if (gameStatus == GameStatus.GameOver) {
			return -1;
		}
		if (mission != currentMissionType) {
			return -1;
		}
		int resultValue = missionManager.Dispatch(mission, currentMissionStage, param);
		if (resultValue != -1) {
			mission_get.text = missionManager.GetAchieve().ToString();
			StartCoroutine(BlinkText(mission_get));
			/* ミッションが終わっているならクリア */
			if (missionManager.IsCompleted()) {
				Mission_Clear();
			}
			return resultValue;
		} else {
			return resultValue;
		}
	}
	//ミッションクリア
	private void Mission_Clear() {
		// Ignored in endless mode, which has no clear condition.
		if (currentMissionType == MissionType.EndlessMode) {
			return;
		}
		StartCoroutine(_missionClear(true));
	}
	
	/// <summary>
	/// Saves the updated clear marks, and pays and shows the first-clear bonus only when the
	/// mission was not cleared before this run; afterwards it counts as cleared for the rest of the
	/// session.
	/// </summary>
	private void SetClearMarking(int stage, int level) {
		//クリア印つける
		string initString = missionManager.AddClearMark(stage, level);
		LocalData.SetString("passed", initString);
		
		if (!clearThisMission) {
			/* 初クリアであれば景品をあげる */
			int giftMoney = missionManager.GetMissionClearBonus((MissionLevel)level);
			GetReward(giftMoney);
			Trace.Log("初クリア!", false);
			firstClearUnit.SetActive(true);
			firstClearBonusText.text = (giftMoney).ToString();
		}
		clearThisMission = true;
	}
	
	/// <summary>
	/// Ends a mission run with success or failure. It takes a screenshot and waits 0.3 seconds
	/// before closing the mission, then stops the clock, enemies and player, and saves the
	/// incremented masked play count. On success the time is compared in hundredths, so realTimeSec
	/// 83.456 is sent as 8345, and a new record may open the ranking panel.
	/// </summary>
	private IEnumerator _missionClear(bool success) {
		newRecord = false;
		
		Application.CaptureScreenshot(GlobalParams.screenShot_filename);
		yield return new WaitForSeconds(0.3f);
		missionManager.Close();
		
		if (success) {
			SetClearMarking(currentMissionStage, (int)currentMissionLevel);
		}
		
		if (success) {
			//新記録チェックなど
			newRecord = missionManager.CompareRecordTime100(currentMissionStage, (int)currentMissionLevel, ((int)(realTimeSec * 100f)));
			currentHighScore100 = missionManager.LoadRecordTime100(currentMissionStage, (int)currentMissionLevel);
			if (newRecord) {
				Trace.Log("New Record", false);
				theCourseRecord = realTimeSec;
				// The ranking panel opens on every platform except Android, and on Android only
				// while the failed login count is 3 or less.
				if (Application.platform != RuntimePlatform.Android || PlayData.UserData.gameCenterFailedCount <= 3) {
					panel.OnPressRanking();
				}
			}
			
			mainLight.color = new Color(0.58f, 0.58f, 0.58f);
			
			missionClearText.SetActive(true);
			mission_timeResult.enabled = true;
			mission_courseRecord.enabled = true;
			mission_timeResult.text = timeUtil.MakeMinSecFormatTime(realTimeSec);
			mission_courseRecord.text = timeUtil.MakeMinSecFormatTime(theCourseRecord);
			missionClearText.transform.localPosition = new Vector3(786f, 38f, 0f);
			missionClearText.transform.DOLocalMoveX(0f, 1.0f).SetEase(Ease.OutElastic);
		} else {
			mainLight.color = new Color(0.3f, 0.3f, 0.3f);
			missionFailedText.SetActive(true);
			missionFailedText.transform.localPosition = new Vector3(0,356f,0);
			missionFailedText.transform.DOLocalMoveY(40f, 1.0f).SetEase(Ease.OutBounce);
		}
		
		soundManager.StopSe("engine", 1);
		
		gameStatus = GameStatus.Stop;
		CancelInvoke("ClockCallbackProcedure");
		
		//敵Pause
		enemyManager.PauseAllEnemies();
		
		//プレイ回数加算
		playCounta ++;
		PlayData.UserData.maskPlayCount = playCounta ^ LocalData.MaskCode; 
		LocalData.SetDataMasked("playcount",PlayData.UserData.maskPlayCount);
		LocalData.Save();
		
		if (missionManager.IsAllClear()) {
			Trace.Log("全ミッションクリア！", false);
			PlaySfx("rewardy",false,-1);
		}
		
		// Circuits stop the engine; other maps pause the player.
		if (mapType == FieldMapType.Circuit) {
			playerCtrl.EngineKill();
		} else {
			playerCtrl.Pause();
		}
		
		UnderPanelComeOn(false);
	}
	/**
	 * ミッションタイムアップ時
	 */
	public void Mission_TimeUpCallBack() {
		// Only acts during Play, so a time-up after a clear, failure or game over does nothing.
		if (gameStatus == GameStatus.Play) {
			StartCoroutine(_missionClear(false));
		}
	}
	public void Mission_Failed() {
		if (gameStatus == GameStatus.Play) {
			StartCoroutine(_missionClear(false));
		}
	}
	/**
	 * ゲームオーバーイベント
	 */
	public void EmitGameOverEvent (string dyingMessage) {
		// Skipped while gameStatus is Stop, which is the state before play starts and after a
		// mission ends. In endless mode the final score is clock seconds plus bonus seconds, and
		// the high score is saved when it is beaten. Stage 0 is marked as cleared on game over.
		// gameStatus is set to GameOver after the zoom coroutine is started, so later mission
		// events are ignored.
		if (gameStatus == GameStatus.Stop) {
			return;
		}
		soundManager.StopSe("engine", 1);
		
		//Slow All enemies.
		enemyManager.SlowAllEnemies();
		
		CancelInvoke("ClockCallbackProcedure");

		//mainLight on_dark
		mainLight.color = new Color(0.58f, 0.58f, 0.58f);
		
		//結果処理
		if (currentMissionType == MissionType.EndlessMode) {
			resultText.enabled = true;
			finalScore = timeSec + addTimeX;
			resultText.text = finalScore.ToString();
			resultBestText.enabled = true;
			if (finalScore > PlayData.UserData.highscore) {
				PlayData.UserData.highscore = finalScore;
				LocalData.SetIntData("highscore", finalScore );
			}
			resultBestText.text = PlayData.UserData.highscore.ToString();
		}
		
		//プレイ回数加算
		playCounta ++;
		PlayData.UserData.maskPlayCount = playCounta ^ LocalData.MaskCode; 
		LocalData.SetDataMasked("playcount",PlayData.UserData.maskPlayCount);
		LocalData.Save();
		
		if (currentMissionStage == 0) {
			SetClearMarking(currentMissionStage, (int)currentMissionLevel);
		}
		
		gameOverCaption.SetActive (true);
		gameOverCaption.transform.DOPunchScale(new Vector3(2f,2f,2f), 1.5f, 4, 1.0f);

		
		StartCoroutine("GameOverZoom");
		
		deadByReason = dyingMessage;
		gameStatus = GameStatus.GameOver;
		
		/* abort時処理 */
		Mission_Abort();
		
		if (mapType == FieldMapType.Circuit) {
			playerCtrl.EngineKill();
		}
		
		AnalyticsTracker.Log("Result");

	}
	/**
	 * ボールがゴールに入った
	 */
	public void EmitBallDropEvent(StageProps ball) {
		// Only balls whose goalTag is "Goal" count, and only in ball-kick missions; the ball is
		// reset after a 1-second delay.
		if (ball.goalTag == "Goal" && currentMissionType == MissionType.BallKick) {
			PlaySfx("whistle", false, 2);
			Mission_Dispatcher(MissionType.BallKick);
			ball.DelayReset(1f);
		}
	}
	/// <summary>
	/// Only falls within 25% of the screen size beyond the view edges count, giving one bonus
	/// second and a pitfall mission event.
	/// </summary>
	public void EmitCatFallEvent(Vector3 pos) {
		Vector3 pointInView = mainCamera.WorldToViewportPoint(pos);
		float edgeMargin = 0.25f;
		if (pointInView.x < -edgeMargin
			|| pointInView.y < -edgeMargin
			|| pointInView.x > 1.0f + edgeMargin
			|| pointInView.y > 1.0f + edgeMargin) {
			return;
		}
		AddBonusTime(1);
		Mission_Dispatcher(MissionType.Pitfall);
	}
	/// <summary>
	/// Returns the list size after adding, not an id of the object.
	/// </summary>
	public int TempFieldObject_Born(GameObject obj) {
		tempFieldObjects.Add(obj);
		return tempFieldObjects.Count;
	}
	public void TempFieldObject_Die(GameObject obj) {
		int death_id = obj.GetInstanceID();
		// Matches by instance id and stops after the first match, so only one entry is removed per
		// call.
		foreach (GameObject exist in tempFieldObjects) {
			if (exist != null && exist.GetInstanceID() == death_id) {
				tempFieldObjects.Remove(exist);
				Debug.Log("Masshou " + death_id);
				break;
			}
		}
	}
	/// <summary>
	/// Destroys every tracked temporary object and empties the list; RebuildMap calls it on every
	/// restart.
	/// </summary>
	public void TempFieldObject_Reset() {
		foreach (GameObject _object in tempFieldObjects) {
			Destroy(_object);
		}
		tempFieldObjects.Clear();
	}
	/// <summary>
	/// Stores the raw Time.time for this lap and sends the time since play began to the time-trial
	/// mission; a result of 0 logs each lap from 1 to lapCount.
	/// </summary>
	public void RecordLapTime(int lapCount) {
		float lapTime = Time.time;
		_lapTime[lapCount] = lapTime;
		float recTime = lapTime - realTime_Start;
		int rt = Mission_Dispatcher(MissionType.TimeTrial, recTime);
		if (rt > 0) {
		} else if (rt == 0) {
			for (int i=1; i<=lapCount; i++) {
				Trace.Log("Lap" + i.ToString() + " : " + timeUtil.MakeMinSecFormatTime(_lapTime[i]), false);
			}
		}
		nowLapCount = lapCount;
	}
	// game clear
	public void TouchStageGoal() {
		Mission_Clear();
	}
	
	//Give up
	public void AbortGame() {
		playerCtrl.Fatal("SelfDestruct");
	}
	/// <summary>
	/// Uses one stock only during play, with stock left, and when no skill is active or the gear is
	/// not switching. Boost runs at a factor of 1.0 and HiBoost at 1.5 for the same duration,
	/// Bomber acts at the player's position and Surfer lasts for the skill duration.
	/// </summary>
	public void OnPressSpecial() {
		if (gameStatus != GameStatus.Play)	return;
		if (specialSkill <= 0)	return;
		if (playerCtrl.nowOnSkill)	return; //特技発動中だったら
		if (playerCtrl.isGearBack)	return; //移動スタイル切り替え中だったら
		specialSkill --;
		if (currentCarInfo.skill == SkillType.Boost) {
			playerCtrl.CarAction_TurboBoost(currentSkillDuration, 1.0f);
		} else if (currentCarInfo.skill == SkillType.HiBoost) {
			playerCtrl.CarAction_TurboBoost(currentSkillDuration, 1.5f);
		} else if (currentCarInfo.skill == SkillType.Bomber) {
			playerCtrl.CarAction_Bomber(player.transform.position);
		} else if (currentCarInfo.skill == SkillType.Surfer) {
			playerCtrl.CarAction_Surf(currentSkillDuration);
		}
	}

	/// <summary>
	/// Preparing lasts until the opening fade ends. Play is set by PlayerMoveOn, GameOver by
	/// EmitGameOverEvent, Stop by the zoom, mission end or restart, and Destroy by GotoSelectGame.
	/// </summary>
	private enum GameStatus {
		Preparing = -1,
		Stop = 0,
		Play = 1,
		GameOver = 2,
		Destroy = 3,
	}
}
