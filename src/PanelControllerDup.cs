/*
 * Handles the stage-select screen's header buttons. Home loads the garage scene. Sound toggles
 * volume between 0 and 100 and stops music and the engine sound on mute. Help shows or closes an
 * image popup loaded from Resources. Ranking signs in if needed, then opens the leaderboard for
 * the selected position. Sounds and the current position come from the StageSelectManager on
 * myMasterObject.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PlayData;
using PlayRecord;

public class PanelControllerDup : MonoBehaviour {
	public GameObject helpPopup;
	public Image soundIcon_On;
	public Image soundIcon_Off;
	public GameObject rectangleAdFramePrefab;
	RankingManager rankingManager;
	public GameObject myMasterObject;
	StageSelectManager selectManager;
	public Button buttonLeaderboard;
	// Use this for initialization
	void Start () {

		selectManager=myMasterObject.GetComponent<StageSelectManager>();
		// Without a manager, Start stops before setting the sound icons, so they keep their scene
		// state.
		if(selectManager==null) {
			return;
		}
		
		if(UserData.soundVolume>0) {
			soundIcon_On.enabled=true;
			soundIcon_Off.enabled=false;
		} else {
			soundIcon_On.enabled=false;
			soundIcon_Off.enabled=true;
		}
	}



	public void OnButtonPress_Home() {
		Application.LoadLevel("garage");
	}

	public void OnButtonPress_Sound() {
		if(UserData.soundVolume>0) {
			UserData.soundVolume=0;
			soundIcon_On.enabled=false;
			soundIcon_Off.enabled=true;

			Sound.StopBgm();
			Sound.StopSe("engine");

		} else {
			selectManager.PlaySfx("push_lo");
			UserData.soundVolume=100;
			soundIcon_On.enabled=true;
			soundIcon_Off.enabled=false;
		}
	}
	
	public void OnButtonPress_Help() {
		if(!helpPopup.activeInHierarchy) {
			helpPopup.SetActive(true);
			RawImage ri=helpPopup.GetComponentInChildren<RawImage>();
			ri.enabled=true;
			// The texture is loaded, and the help view logged, only when none is assigned.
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
			selectManager.PlaySfx("push_lo");
			
			RawImage ri=helpPopup.GetComponentInChildren<RawImage>();
			Resources.UnloadAsset(ri.texture);
			helpPopup.SetActive(false);
			
		}
	}
	
	RankingManager GetRankingManager() {
		var obj=GameObject.FindGameObjectWithTag("RankingUnit");
		return obj.GetComponent<RankingManager>();
	}
	
	public void OnPressRanking () {
		// The button is re-enabled in both branches before the leaderboard call; when sign-in
		// fails, no leaderboard is shown.
		buttonLeaderboard.enabled=false;
		rankingManager=GetRankingManager();
		if(!rankingManager.IsConnected()) {
			buttonLeaderboard.enabled=true;
			rankingManager.SignIn(string.Empty,
				(bool success)=>{
				if(success)rankingManager.ShowLeaderboard(selectManager.currentPos,0);
			});
		} else {
			buttonLeaderboard.enabled=true;
			rankingManager.ShowLeaderboard(selectManager.currentPos,0);
		}
	}
}
