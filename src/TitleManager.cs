using UnityEngine;
using PlayData;

/// <summary>
/// The start (scene "title"): keeps the sound, ad and ranking units for every scene, loads the
/// saved data into UserData and opens the stage select.
/// </summary>
public class TitleManager : MonoBehaviour {
	public GameObject soundUnit;
	public GameObject adUnit;
	public GameObject rankingUnit;

	void Awake() {
		ControllerCenter.soundManager = soundUnit.GetComponent<SoundManager>();
		DontDestroyOnLoad(soundUnit);
		DontDestroyOnLoad(adUnit);
		DontDestroyOnLoad(rankingUnit);
	}

	void Start() {
		UserData.maskedCoin = LocalData.GetDataMasked("cheese");
		UserData.maskPlayCount = LocalData.GetDataMasked("playcount");
		UserData.lastGiftTime = LocalData.GetDataMasked("lastgiftdate") ^ LocalData.MaskCode;
		UserData.unlockStage = PlayerPrefs.GetString("stage");
		UserData.clearStageMission = PlayerPrefs.GetString("passed");
		UserData.highscore = LocalData.GetIntData("highscore");

		ControllerCenter.soundManager.PlayBgm("bgmhome");
		Application.LoadLevel("gameselect");
	}
}
