/*
 * Runs the stage select screen: a swipeable row of stage anchors with a parallax background, a
 * lock overlay per stage, an unlock popup that spends masked coins, a level dialog whose Normal
 * and Hard buttons open on earlier clears, and a confirm dialog that fades out and loads scene
 * sc1. The shared busy flag and the slider collider gate input while a dialog, tween, rectangle ad
 * or fade is running. Awake finds adManager, which Start and its fade callback then read. Start
 * fills the thumbnail slots that CoLoadTexture later writes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Mission;

public class StageSelectManager : MonoBehaviour
{
	
	public Camera maincamera;
	public Canvas uiCanvas1;
	public Canvas uiCanvas2;
	
	/// <summary>
	/// The stage, cancel, level and swipe-end handlers all return early while this is true;
	/// OnPressBackToHome and the dialog and tween callbacks clear it.
	/// </summary>
	private bool busy = false;

	private Mission.MissionManager missionManager;
	
	
	[Header("[Stage Select Slider]")]
	public Transform scroller;
	private float lastPosX;
	public GameObject slidee;
	public Image arrow_L;
	public Image arrow_R;

	public GameObject swipeManagerObject;
	private SwipeManager swiper;
	public GameObject SliderCollider;

	private RawImage[] stageThumbnailImage;
	public GameObject[] scrollingAnchors;

	[Header("[Unlock Popup]")]
	public GameObject unlockDialog;
	private Popup unlockPopup;

	[Header("[Level Select Menu]")]
	public GameObject levelSelectDialog;
	public GameObject buttonNormal;
	public GameObject buttonHard;

	public Image checkerEasy;
	public Image checkerNormal;
	public Image checkerHard;
	public Image challengeEasy;
	public Image challengeNormal;
	public Image challengeHard;
	public Text descriptionEasy;
	public Text descriptionNormal;
	public Text descriptionHard;
	public GameObject darkMaskNormal;
	public GameObject darkMaskHard;

	[Header("[Start Confirm Popup]")]
	public GameObject confirmDialog;
	
	private AdManager adManager;

	[Header("[Ad Retangle]")]
	public GameObject rectangleAd;
	private RectAdController rectAd;

	/// <summary>
	/// Update multiplies the scroller's x by this, so a scroller at x -480 puts slidee at x -2.0.
	/// </summary>
	private float sliderRate = 0.0041666668f; //sliderの移動量 / stage1画面 2.0/480.0
	
	// SE
	private SoundManager soundManager = ControllerCenter.soundManager;

	/// <summary>
	/// Indexed by stage number, like stageTitle and scrollingAnchors; Start loops over
	/// scrollingAnchors.Length, so both arrays need at least that many entries.
	/// </summary>
	string[] thumbnailFileNames = new string[]{
		"texture/stage_01z.png",
		"texture/stage_02z.png",
		"texture/stage_02.png",
		"texture/stage_08.png",
		"texture/stage_04.png",
		"texture/stage_03.png",
		"texture/stage_09.png",
		"texture/stage_05.png",
		"texture/stage_07.png",
	};
	
	string[] stageTitle = new string[] {
		"とにかく逃げろっー！",
		"チーズを集めろ！！",
		"落とし穴チューい！",
		"ワープの迷宮を抜けろ！",
		"チュチュチュサーキット",
		"サッカーやろうぜ！",
		"プププサーキット",
		"マグマやばい！",
		"クロッシーロード？",
	};
	
	//　開放に必要な料金
	int[] unlockCost = new int[] {
		0, //[0]
		0, //[1]
		0, //[2]
		0, //[3]
		0, //[4]
		100, //[5]
		200, //[6]
		300, //[7]
		400, //[8]
	};

	/// <summary>
	/// Starts from lastSelected_point, follows each swipe end, and is written back in StartGame so
	/// the screen reopens on the same stage.
	/// </summary>
	public int currentPos { get; set; }	// スワイプしたレベル
	
	
	void Awake()
	{
		// The spinner started here keeps running until Handheld.StopActivityIndicator in Start's
		// fade-in callback.
		StartCoroutine(Indicator());
	
		GameObject adUnit = GameObject.FindGameObjectWithTag("AdUnit");
		if (adUnit != null){
			adManager = adUnit.GetComponent<AdManager>();
			if (PlayData.UserData.adMobIsReady) {
				adManager.HideBanner();
			}

			// confirm Dialogが表示されてる状態なら解除フェイズだからrectAdはスタートしない
			if (PlayData.UserData.preparePhase == 1) {
				adManager.InitRectangle();
			} else {
				// 表示されてるままだったらスタート.
				if (adManager.IsRectView) {
					// While the rectangle ad is still showing, the screen stays locked through
					// busy and the disabled slider collider; OnPressBackToHome undoes both.
					rectangleAd.SetActive(true);
					RectAdController _rectAd = rectangleAd.GetComponent<RectAdController>();
					_rectAd.Init();
					busy = true;
					SwipeColliderEnable(false);
				}
			}
			
			
		}
		
	}

	/// <summary>
	/// The 0.1 s wait only ends the coroutine; it does not stop the indicator.
	/// </summary>
	IEnumerator Indicator()
	{
		AndroidActivityIndicatorStyle _androidStyle = AndroidActivityIndicatorStyle.Small;
		Handheld.SetActivityIndicatorStyle(_androidStyle);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0.1f);
	}
	
	void Start()
	{
		AnalyticsTracker.Log("StageSelect");
		
		//背景を黒塗りにする
		Makkuroke(false);
		float delay = 0.3f;	// フェイドイン開始までの時間 / 0.3f default

		if (PlayData.UserData.preparePhase == 1) {
			PlayData.UserData.preparePhase = 2; // 解除ウインドウ中はフレーム変えない
		} else {
			// rectAdCnt == 0　なら解除ウインドウは表示されていないので開始
			if (!adManager.IsRectView) {
				busy = false;
			}
		}

		// Fades in from black over 0.5 s after the delay; busy is released and the banner shown
		// only when no rectangle ad is on screen.
		CameraFade.StartAlphaFade(Color.black, true, 0.5f, delay, () => {
			
			if (!adManager.IsRectView) {
				busy = false;
				// アドボタン
				if (PlayData.UserData.adMobIsReady) {
					adManager.ShowBanner();
				}
			}
			Handheld.StopActivityIndicator();
		});

		GameObject obj = GameObject.Find("MissionManager");
		if (obj != null)
		{
			missionManager = obj.GetComponent<Mission.MissionManager>();
		}
		
		//--- Stage select slider
		swiper = swipeManagerObject.GetComponent<SwipeManager>();
		// Normal is the default level until a level button overwrites it.
		PlayData.UserData.select_level = 1;
		
		//--- スワイプ起動
		currentPos = PlayData.UserData.lastSelected_point; //　最後に開いていたステージに画面が移動する
		swiper.currentPoint = currentPos;
		swiper.duration = 0.1f; //BACK時にスワイプさせないようにここを短くする.
		Invoke("SetSwipeSpeed", 0.2f); //スワイプスピードをゆるめる/1.0~
		swiper.DoMoveWall();
		
		//--- 最後の位置を見る
		lastPosX = scroller.localPosition.x;
		
		//--- スライダーの下の矢印
		StartCoroutine(BlinkText());
		
		//--- ダイアログ
		unlockPopup = unlockDialog.GetComponent<Popup>();
		unlockDialog.SetActive(false);
		
		// y 531 parks the dialog off screen; OnPressStageButton slides it to y 4, and
		// OnPressCancelArea puts it back here.
		levelSelectDialog.transform.localPosition = new Vector3(0, 531, 0); // to intout
		levelSelectDialog.SetActive(false);
		
		//--- ステージのタイトルをセット
		stageThumbnailImage = new RawImage[scrollingAnchors.Length];
		// Each anchor must have StageImage, Text and Locked children; its title comes from
		// stageTitle[i], and its thumbnail loads asynchronously into stageThumbnailImage[i].
		for (int i = 0; i < scrollingAnchors.Length; ++i)
		{
			GameObject anchor = scrollingAnchors[i];
			
			RawImage rawImage = (RawImage)anchor.transform.FindChild ("StageImage").GetComponent<RawImage>();
			// Without a RawImage the slot stays null.
			if (rawImage != null)
			{
				stageThumbnailImage[i] = rawImage; 
			}

			Text title = (Text)anchor.transform.FindChild("Text").GetComponent<Text>();
			title.text = stageTitle[i];
			
			//---
			StartCoroutine(CoLoadTexture(i));

			//--- ロック状態を反映する
			bool enable = IsStageUnlocked(i);
			GameObject lockedImage = anchor.transform.FindChild("Locked").gameObject;
			lockedImage.SetActive(!enable);
		}
	}

	public void OnPressBackToHome() {
		busy = false;
		// アドボタン
		if (PlayData.UserData.adMobIsReady) {
			adManager.ShowBanner();
		}
		SwipeColliderEnable(true);
	}

	void SetSwipeSpeed()
	{
		swiper.duration = 0.5f;
	}
	
	void Update()
	{
		// Recomputing only when x changes keeps the background idle while the slider rests.
		if (scroller.localPosition.x != lastPosX)
		{
			// 背景と雲の移動
			lastPosX = scroller.localPosition.x;
			float x = lastPosX * sliderRate;
			
			Vector3 pos = slidee.transform.localPosition;
			slidee.transform.localPosition = new Vector3(x, pos.y, pos.z);
		}
	}
	
	/// <summary>
	/// The rectangle ad is requested before the end-of-frame wait. The scene load is skipped when
	/// sc1 is already the loaded level.
	/// </summary>
	IEnumerator LoadGameScene ()
	{
		//--- Show AD Trigger
		if (adManager != null) {
			adManager.ShowRectangle();
		}
		yield return new WaitForEndOfFrame();

		if (Application.loadedLevelName != "sc1") {
			soundManager.StopBgm();
			Application.LoadLevel("sc1");
		}
	}
	//--- 背景を黒塗りにする
	private void Makkuroke(bool blackout)
	{
		// Blackout turns the camera 90° on X and hides both canvases. The reverse path sets
		// eulerAngles to zero instead of rotating back, because Rotate is relative.
		if (blackout)
		{
			maincamera.backgroundColor = new Color(0, 0, 0);
			maincamera.gameObject.transform.Rotate(new Vector3(90,0,0));
			uiCanvas1.enabled = false;
			uiCanvas2.enabled = false;
		} else {
			maincamera.backgroundColor = new Color(0, 0.6352941f, 0.9843137f);
			maincamera.gameObject.transform.eulerAngles = new Vector3(0,0,0);
			uiCanvas1.enabled = true;
			uiCanvas2.enabled = true;
		}
	}
	//--- キャンセル
	public void OnPressCancelArea()
	{
		// Ignored while the level dialog is still sliding in or a start is in progress.
		if (busy) {
			return;
		}
		SwipeColliderEnable(true);
		
		levelSelectDialog.SetActive(false);
		levelSelectDialog.transform.localPosition = new Vector3(0, 531, 0); // to outout
		
	}
	
	//--- ステージボタンをタップした
	public void OnPressStageButton(int no)
	{
		if(busy)
			return;
		
		PlaySfx("push_kachi", false, 1);
		
		bool unlocked = IsStageUnlocked(no);

		if (unlocked) 
		{
			//スター獲得状況を確かめる
			checkerEasy.enabled = missionManager.IsCleard(no, (int)(Mission.MissionLevel.Easy));
			challengeEasy.enabled = !checkerEasy.enabled;
			// Normal stays masked until Easy is cleared, and Hard until Normal is cleared;
			// OnPressLevelNormal and OnPressLevelHard refuse while their mask is active.
			SetUnlockColorLevel (darkMaskNormal, checkerEasy.enabled);
			
			checkerNormal.enabled = missionManager.IsCleard(no, (int)(Mission.MissionLevel.Normal));
			challengeNormal.enabled = !checkerNormal.enabled;
			SetUnlockColorLevel (darkMaskHard, checkerNormal.enabled);
			
			checkerHard.enabled = missionManager.IsCleard(no, (int)(Mission.MissionLevel.Hard));
			challengeHard.enabled = !checkerHard.enabled;

			PlayData.UserData.select_stageNo = no;

			// busy stays set until the 0.3 s slide-in tween completes.
			busy = true;
			SwipeColliderEnable(false);
			//ステージの説明文を作る
			string descEasy   = missionManager.GetShortDescription(no, Mission.MissionLevel.Easy);
			descriptionEasy.text = descEasy;
			
			string descNormal = missionManager.GetShortDescription(no, Mission.MissionLevel.Normal);
			descriptionNormal.text = descNormal;
			
			string descHard   = missionManager.GetShortDescription(no, Mission.MissionLevel.Hard);
			descriptionHard.text = descHard;
			
			levelSelectDialog.SetActive(true);
			levelSelectDialog.transform.DOLocalMoveY(4f, 0.3f).OnComplete(()=>{
				busy = false;
			}); // to intout
			
		} else {
			// This locked branch leaves busy unset and only disables the slider until the popup
			// answers.
			SwipeColliderEnable(false);
			unlockDialog.SetActive(true);
			
			int cost = 0;
			// A stage number beyond the table costs 0.
			if (no < unlockCost.Length) {
				cost = unlockCost[no];
			}
			
			bool buyable = true;
			// Coins are stored XOR-ed with MaskCode, so XOR-ing again gives the plain count;
			// buyable lets the popup show whether the player can afford the stage.
			int currentCoin  = (PlayData.UserData.maskedCoin ^ LocalData.MaskCode);
			if(currentCoin < cost) {
				buyable = false;
			}
				
			// On yes, a negative TestAddSubCoin(-cost) means too few coins. Otherwise that result
			// is masked and passed to UpdateCoin, the overlay is hidden, and the stage is saved.
			// The slider is re-enabled on either answer.
			unlockPopup.Init(cost, (bool yes) =>{
				if(yes) {
					bool isBuyOk = false;
					if (PlayData.UserData.TestAddSubCoin(-cost) < 0) {
						DebugUtil.Trace.Log("Not Enough Money");
					} else {
						int maskedNewCoin = PlayData.UserData.TestAddSubCoin(-cost) ^ LocalData.MaskCode;
						UpdateCoin(maskedNewCoin);
						isBuyOk = true;
					}
					//課金可能だったら
					if (isBuyOk) {
						PlaySfx("push_hi", false, 1);
						GameObject lockedImage = scrollingAnchors[no].transform.FindChild("Locked").gameObject;
						lockedImage.SetActive(false);
						
						//解除の保存
						PlayData.UserData.unlockStage = PlayData.UserData.unlockStage + "," + no.ToString();
						LocalData.SetString("stage", PlayData.UserData.unlockStage);
					}
				}
				SwipeColliderEnable(true);
			}, buyable);
		}
	}
	
	private void SetUnlockColorLevel( GameObject hideMask, bool unlocked )
	{
		hideMask.SetActive(!unlocked);
	}
	
	/// <summary>
	/// busy is never cleared here, because the screen is left for sc1 after a 1 s fade to black.
	/// </summary>
	private void FadeAndStart ()
	{
		StartCoroutine(Indicator());
		
		busy = true;
		CameraFade.StartAlphaFade(Color.black, false, 1.0f, 0, () => {
			//ゲーム部を暗くする、
			Makkuroke(true);
			StartCoroutine (LoadGameScene ());
		});
	}
	
	public void OnPressLevelEasy()
	{
		if(busy)
			return;
		
		PlayData.UserData.select_level = 0;
		StartGame();
	}

	public void OnPressLevelNormal()
	{
		Debug.Log(darkMaskNormal.activeInHierarchy);
		if(busy || darkMaskNormal.activeInHierarchy)
			return;
		
		PlayData.UserData.select_level = 1;
		StartGame();
	}
	
	public void OnPressLevelHard()
	{
		Debug.Log(darkMaskHard.activeInHierarchy);
		if(busy || darkMaskHard.activeInHierarchy)
			return;
		
		PlayData.UserData.select_level = 2;
		StartGame();
	}

	/// <summary>
	/// The confirm title is the mission description, or the stage title when that is empty,
	/// followed by a line with the short description.
	/// </summary>
	private void StartGame()
	{
		PlaySfx("push_kachi", false, 1);
		busy = true;
		int stageNo = PlayData.UserData.select_stageNo;
		Mission.MissionLevel level = (Mission.MissionLevel)PlayData.UserData.select_level;
		
		string title = missionManager.GetDescription(stageNo, level);
		if (string.IsNullOrEmpty(title)) {
			title = stageTitle[stageNo];
		}
		title = title + "\n" + missionManager.GetShortDescription(stageNo, level, true);
		
		confirmDialog.SetActive(true);
		ConfirmDialog confirm = confirmDialog.GetComponent<ConfirmDialog>();
		confirm.Init(title, (res)=>{
			if(res) {
				PlaySfx("push_hi", false, 1);
				FadeAndStart();
			}else {
				// busy must be cleared before OnPressCancelArea, which returns at once while busy
				// is set.
				busy = false;
				OnPressCancelArea();
			}
		});

		// Saved as soon as the dialog opens, whatever the answer.
		PlayData.UserData.lastSelected_point = currentPos;
	}
	
	//-----------------------------------------
	IEnumerator BlinkText()
	{
		// Blinks through SetActive, while SwipeMessage_MoveEnd uses Image.enabled, so an end arrow
		// disabled there stays hidden through the blinking.
		while (true)
		{
			arrow_L.transform.gameObject.SetActive(false);
			arrow_R.transform.gameObject.SetActive(false);
			yield return new WaitForSeconds (0.5f);
			
			arrow_L.transform.gameObject.SetActive(true);
			arrow_R.transform.gameObject.SetActive(true);
			yield return new WaitForSeconds (0.5f);
		}
	}

	//--- スワイプが到着した
	public void SwipeMessage_MoveEnd(int[] crr_max)
	{
		if (busy) {
			return;
		} 

		// crr_max holds the current point and the last point. At 0 only the right arrow shows, at
		// the last point only the left arrow.
		currentPos = crr_max[0];
		int max = crr_max[1];
		if (currentPos == 0)
		{
			arrow_L.enabled = false;
			arrow_R.enabled = true;
		}
		else if(currentPos == max)
		{
			arrow_L.enabled = true;
			arrow_R.enabled = false;
		}
		else 
		{
			arrow_L.enabled = true;
			arrow_R.enabled = true;
		}
		PlaySfx("push_lo", false, 1);
	}
	
	//--- スワイプが移動を開始した
	public void SwipeMessage_MoveStart(object lr)
	{
	}
	//--- スワイプ領域のコライダを一時的に消す
	private void SwipeColliderEnable(bool sw)
	{
		SliderCollider.SetActive(sw);
	}

	//--- 効果音を再生する
	public void PlaySfx(string name, bool loop = false, int ch = -1)
	{
		soundManager.PlaySfx(name, loop, ch);
	}

	//--- ステージが開放済みかどうか
	private bool IsStageUnlocked(int stageNo)
	{
		// Stages 0 to 4 are always open; any later stage must appear in the saved list.
		if (stageNo <= 4) { //5面目までは空けておく
			return true;
		}
		
		// 解除状態を文字列情報で持つため、ループで抽出
		string[] splitData = PlayData.UserData.unlockStage.Split(',');
		foreach(string data in splitData)
		{
			try {
				int castNo = System.Convert.ToInt32(data);
				if (stageNo == castNo) {
					return true;
				}
			} catch (System.Exception ){ }
		}

		return false;
	}

	private void UpdateCoin(int newMaskedCoin) {
		// 最後はリセットする. 0xFFFFにならないよう
		if ((newMaskedCoin ^ LocalData.MaskCode) < 0) {
			// A negative plain balance is replaced by MaskCode, which unmasks to 0.
			newMaskedCoin = LocalData.MaskCode;
		}

		// 更新
		PlayData.UserData.maskedCoin = newMaskedCoin;
		LocalData.SetDataMasked("cheese", newMaskedCoin);
	}

	/// <summary>
	/// WWW reads the streaming-assets path, including Android's jar: URL. LoadImage resizes the 0×0
	/// texture to the decoded image before it is shown.
	/// </summary>
	IEnumerator CoLoadTexture(int index)
	{
		string file = thumbnailFileNames[index];

		string path = OSDependUtil.GetStreamingAssetsPath() + file;
		WWW www = new WWW(path);
		yield return www;
		
		Texture2D image = new Texture2D(0, 0);
		image.LoadImage(www.bytes);
		
		//表示
		stageThumbnailImage[index].enabled = true;
		stageThumbnailImage[index].texture = image;
		
		lastLoadImage= image;
	}
	
	/// <summary>
	/// Only the most recently finished load is kept; loads can finish in any order.
	/// </summary>
	Texture2D lastLoadImage; //一つ前のパッケージ縮小画像
}
