/*
 * Runs a gift-box reveal driven by touches. The first touch rolls a coin amount and plays a tween
 * sequence. Half a second after the result appears, a second touch credits the coins and closes
 * the scene. The phase field gates Update so each step runs once, and FinalPhase hands this object
 * to the panel controller, which destroys it and unloads the additive scene.
 */
using UnityEngine;
using DG.Tweening;
using System;
using PlayData;
using UnityEngine.UI;

public class GetFreeGift : MonoBehaviour {

	public GameObject resultObj;
	/// <summary>
	/// 0 waits for the first touch, 1 is animating, 2 waits for the closing touch, 3 is done;
	/// Update reacts only to 0 and 2.
	/// </summary>
	int phase=0;
	public GameObject confettiObj;
	Confetti confetti;
	public Text valueText;
	int giftCheeseNum;

	public Text touchText;
	public GameObject giftBoxObj;

	public Canvas rootCanvas;	// for disable panel canvas
	public Light dirLight;		// extra light source disable
	public Camera mainCam;

	void Start () {
		phase=0;
	}


	void DoAnime() {

		phase=1;
		
		AnalyticsTracker.Log("Presentbox");

		confetti=confettiObj.GetComponent<Confetti>();

		touchText.enabled=false;
		UnityEngine.Random.seed=(int)DateTime.Now.Ticks;
		// Range on ints excludes the upper bound, so the gift is Present_Value plus 0 to 9.
		giftCheeseNum=WorldData.GlobalParams.Present_Value+UnityEngine.Random.Range(0,10);
		UnityEngine.Random.seed=0x03e7;	// 999

		// shake anime
		giftBoxObj.transform.DOShakePosition(2f,new Vector3(42f,10f,0f),14,20f,false);
		// scale punch
		giftBoxObj.transform.DOPunchScale(new Vector3(1.2f,1.1f,1.2f),0.6f,4,0.1f).SetDelay(2f);
		// rotate
		giftBoxObj.transform.DOLocalRotate(new Vector3(-8f,0f,0f),0.4f).SetDelay(2.6f);
		// go scale 5.2
		giftBoxObj.transform.DOScale(5.2f,0.4f).SetDelay(2.6f).OnComplete(
		()=>{
			// Runs at about 3.0 s: the shake ends at 2 s, the punch spans 2 to 2.6 s, then rotate
			// and scale take 0.4 s.
			giftBoxObj.SetActive(false);

			resultObj.SetActive(true);
			valueText.text=giftCheeseNum.ToString();

			Invoke("Finished",0.5f);

			confetti.Play();
			ControllerCenter.gameManager.PlaySfx("rewardy");

		});
	}

	private void Finished() {
		phase=2;		
	}

	void Update () {
		if(phase==0 && Input.touchCount>0) DoAnime();
		if(phase==2 && Input.touchCount>0) FinalPhase();
	}
	
	public void FinalPhase() {
		// Set first so later touches in Update cannot run this again while the scene is being
		// unloaded.
		phase=3;
		UnityEngine.Random.seed=(int)System.DateTime.Now.Ticks;

		var tm=new TimeUtil();
		var sec=(int)tm.GetNowOriginalSec();

		UserData.lastGiftTime=sec;
		LocalData.SetDataMasked("lastgiftdate",sec ^ LocalData.MaskCode);

		// TestAddSubCoin returns the unmasked total, e.g. 300 coins plus a gift of 105 gives 405,
		// which is masked again before being stored in memory, local data and the game manager.
		int newVal=UserData.TestAddSubCoin(giftCheeseNum)^LocalData.MaskCode;
		UserData.maskedCoin=newVal;

		UserData.getNowGift=false;
		LocalData.SetDataMasked("cheese",newVal);
		ControllerCenter.gameManager.OverwriteScoreMask(newVal);
		
		ControllerCenter.gameManager.PlaySfx("zenny");

		rootCanvas.gameObject.SetActive(false);
		dirLight.gameObject.SetActive(false);
		mainCam.gameObject.SetActive(false);
		ControllerCenter.panelController.UnloadGiftScene(gameObject);

	}
}
