/*
 * Drives the in-game panel. It slides in with the retry, share, gift, reward-movie and ranking
 * buttons plus a banner, and slides out when play starts. The first touch above the bottom quarter
 * of the screen starts the game once, and later rounds call On and Off. It also toggles sound and
 * the help image, and runs sharing and score submission. It loads the free-gift scene additively,
 * and that scene calls UnloadGiftScene back. It registers itself in ControllerCenter at Start so
 * other objects can reach it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using PlayData;
using PlayRecord;

public class PanelController : MonoBehaviour {
	RectTransform myTransform;
	Vector3 orgPos;

	public GameObject retryButton;
	public GameObject shareButton;
	RectTransform reButtonTransform;

	public Image soundIcon_On;
	public Image soundIcon_Off;
	
	/// <summary>
	/// Set only when the retry button's slide tween completes, so Update ignores touches until
	/// then.
	/// </summary>
	bool enable;

	public GameObject helpPopup;
	public GameObject giftButton;

	public GameObject adMovieButton;

	public Canvas rootCanvas;
	/// <summary>
	/// Set when the gift scene is opened; after that, On keeps the gift button hidden for the life
	/// of this object.
	/// </summary>
	bool gotCheese=false;

	public GameObject snsObjLinker;
	public GameObject rankingButton;

	GameManager manager;
	SnsController snsController;
	AdManager adManager;
	RankingManager rankingManager;

	/// <summary>
	/// Remembers an ad appeal that came while no reward movie was ready, so a later On can show the
	/// button once one is ready.
	/// </summary>
	bool needMovieBtnRetry=false;

	// Use this for initialization
	void Start () {
		ControllerCenter.panelController=this;

		myTransform=gameObject.GetComponent<RectTransform>();
		orgPos=myTransform.position;

		var obj=GameObject.FindGameObjectWithTag("RankingUnit");
		rankingManager=obj.GetComponent<RankingManager>();

		reButtonTransform=retryButton.GetComponent<RectTransform>();

		reButtonTransform.DOLocalMoveX(-834f,0.1f).OnComplete(
			()=>{
				enable=true;
			});

		if(UserData.soundVolume>0) {
			soundIcon_On.enabled=true;
			soundIcon_Off.enabled=false;
		} else {
			soundIcon_On.enabled=false;
			soundIcon_Off.enabled=true;
		}
		manager=ControllerCenter.gameManager;

		snsController=snsObjLinker.GetComponent<SnsController>();


		adMovieButton.SetActive(false);
		adManager=GetAdManager();
	}

	AdManager GetAdManager() {
		var obj=GameObject.FindGameObjectWithTag("AdUnit");
		return obj.GetComponent<AdManager>();
	}
	
	public void Help_Show() {
		if(!helpPopup.activeInHierarchy) {
			helpPopup.SetActive(true);
			RawImage ri=helpPopup.GetComponentInChildren<RawImage>();
			ri.enabled=true;
			if(ri.texture==null) {
				ri.texture=Resources.Load("Images/help-1") as Texture;
				AnalyticsTracker.Log("Help");
			}
		} else {
			Help_Close();
		}
	}

	public void Help_Close() {
		if(helpPopup.activeInHierarchy) {
			manager.PlaySfx("push_lo");

			RawImage ri=helpPopup.GetComponentInChildren<RawImage>();
			Resources.UnloadAsset(ri.texture);
			helpPopup.SetActive(false);
		}
	}

	/// <summary>
	/// Cleared on the first accepted touch, so the initial game start happens only once per panel
	/// instance.
	/// </summary>
	bool initial=true;
	void Update () {
		if(initial && enable && Input.touchCount>0) {
			if(!manager.IsGameReady()) return;	// General pause
			var tm=Input.GetTouch(0);
			Vector2 tp=new Vector2(tm.position.x,tm.position.y);
			// Touch y is measured from the bottom, so a rate over 0.25 means above the bottom
			// quarter: on a 1920-pixel screen, y=400 gives 0.21 and is ignored, while y=600 gives
			// 0.31 and starts play.
			float rate=tp.y/Screen.height;
			if(rate>0.25f) {
				initial=false;
				Off();
				manager.InitialGameStart();
			}
		}
	}

	/// <summary>
	/// adAppeal allows the reward-movie punch and the interstitial; shareAppeal opens sharing once
	/// the retry button has slid in.
	/// </summary>
	public void On(bool adAppeal, bool shareAppeal=false) {
		gameObject.SetActive(true);

		// Returns to the position saved in Start, undoing the 50-unit drop from Off, and shows the
		// banner when the tween ends.
		myTransform.DOMoveY(orgPos.y,0.5f).OnComplete(
			()=>{
				adManager.ShowBanner();
			});

		shareButton.SetActive(true);

		reButtonTransform.DOLocalMoveX(0f,0.5f).SetDelay(0.5f).OnComplete(
			()=>{
				enable=true;

				snsController.ShowScreenShotIcon();

				if(shareAppeal) OnPressShare();
			});

		ShowRetryButton(true);

		// gift button
		if(gotCheese) {
			giftButton.SetActive(false);
		} else {
			giftButton.SetActive(UserData.getNowGift);
			giftButton.transform.localPosition=new Vector3(390f,160f,0f);
			if(UserData.getNowGift) {
			}
		}

		// Reward Movie
		adManager=GetAdManager();
		// With a movie ready, the button shows for an appeal now or one missed earlier; without
		// one, an appeal is kept for the next call.
		if(adManager.IsPreparedMovieReward()) {
			adMovieButton.SetActive(adAppeal || needMovieBtnRetry);
			if(adAppeal) adMovieButton.transform.DOPunchScale(new Vector3(1.04f,1.04f,1.04f),0.5f,8,0.5f);
			needMovieBtnRetry=false;
		} else {
			adMovieButton.SetActive(false);
			if(adAppeal) {
				needMovieBtnRetry=true;
			}
		}

		// Interstitial AD
		if(adAppeal && adManager.DisplayInterstitial()) {
			UserData.needInterstitialReload=true;
		} else {
		}


		
		rankingButton.SetActive(true);

	}

	public void ShowRetryButton(bool sw) {
		retryButton.SetActive(sw);
	}

	public void Off() {
		// Reverses On: the panel drops 50 units, the retry button returns to -834, and the
		// screenshot icon, movie button and banner are hidden.
		gameObject.SetActive(false);

		myTransform.DOMoveY(orgPos.y-50f,0.5f);

		ShowRetryButton(false);

		reButtonTransform.DOLocalMoveX(-834f,0.5f);
		
		snsController.HideScreenShotIcon();
		
		adMovieButton.SetActive(false);
		adManager=GetAdManager();
		adManager.HideBanner();
	}

	/// <summary>
	/// Toggles between volume 0 and 100; on unmute the click sound is requested before the volume
	/// is raised.
	/// </summary>
	public void OnPressSound() {
		if(UserData.soundVolume>0) {
			UserData.soundVolume=0;
			soundIcon_On.enabled=false;
			soundIcon_Off.enabled=true;
			
			manager.Mute();

		} else {
			manager.PlaySfx("push_lo");

			UserData.soundVolume=100;
			soundIcon_On.enabled=true;
			soundIcon_Off.enabled=false;

			
		}
	}
	public void OnPressHome() {

		manager.PlaySfx("push_hi");

		adManager=GetAdManager();
		adManager.HideBanner();

		manager.GotoHome();
	}

	public void OnPressHelp() {
		manager.PlaySfx("push_lo");
		Help_Show();
	}

	public void OnPressShare() {
		manager.PlaySfx("push_lo");
		// Puts the manager's death reason in front of a fixed share message.
		string body=manager.deadByReason+"【アプリ版マリカー？】#にゃんちゅう DLはこちら https://download.example/app";
		snsController.Share(body);
	}

	public void OnPressGift() {
		manager.PlaySfx("push_hi");
		LoadGiftScene();
	}

	public void OnPressAdMovie() {
		adMovieButton.SetActive(false);
		adManager=GetAdManager();
		if(adManager!=null && adManager.OnPlayTrigger()) {
			manager.Mute();
		}
	}

	void LoadGiftScene() {
		// Hides this canvas while the gift scene is up; UnloadGiftScene turns it back on.
		rootCanvas.enabled=false;
		Application.LoadLevelAdditive("freegift");
		gotCheese=true;
	}
	public void UnloadGiftScene(GameObject mustDelete) {
		giftButton.SetActive(false);
		Destroy(mustDelete);

		// Destroy is called on the gift object first, and the coroutine then waits for the end of
		// the frame before unloading the scene.
		StartCoroutine(_unloadScene());
		rootCanvas.enabled=true;

		// enable score overwrite
		manager.safeMode=true;
	}
	IEnumerator _unloadScene() {
		yield return new WaitForEndOfFrame();
		
		Application.UnloadLevel("freegift");
		yield return null;
	}

	public void OffAdMovieButton() {	// ad session end
		adMovieButton.SetActive(false);
	}



	public void OnPressRanking() {
		int stage=manager.currentMissionStage;
		int level=(int)manager.currentMissionLevel;
		// currentHighScore100 counts hundredths of a second, so 1234 becomes 12340 ms.
		int nowHighScoreMs=manager.currentHighScore100*10;	// 10 ms

		manager.missionInfoBar.Show();

		// When not connected, it signs in first and submits only on success; a failed sign-in
		// hides the info bar after 0.1 s and raises gameCenterFailedCount, while success resets it
		// to 0.
		if(!rankingManager.IsConnected()) {
			
			rankingManager.SignIn(string.Empty,
				(bool success)=>{
					if(success) {
						rankingManager.SubmitScore(nowHighScoreMs,
							stage,level,
							(bool doneAndSuccess)=>_delegateSendComplete(doneAndSuccess));
						UserData.gameCenterFailedCount=0;
					} else {
						manager.missionInfoBar.ShowInSecond(0.1f);
						UserData.gameCenterFailedCount++;
					}
				});
		} else {
			
			rankingManager.SubmitScore(nowHighScoreMs,
							stage,level,
							(bool doneAndSuccess)=>_delegateSendComplete(doneAndSuccess));
		}
	}

	/// <summary>
	/// On success opens the leaderboard for the current stage and level and hides the info bar
	/// after 3 s; on failure hides it after 0.1 s.
	/// </summary>
	void _delegateSendComplete(bool success) {
		if(success) {
			rankingManager.ShowLeaderboard(manager.currentMissionStage,(int)manager.currentMissionLevel,0);
			manager.missionInfoBar.ShowInSecond(3f);
		} else {
			manager.missionInfoBar.ShowInSecond(0.1f);	// hidden
		}
	}
}
