/*
 * Displays a mission description in a text bar that can be shown indefinitely or for a set time
 * before hiding itself.
 */
using UnityEngine;
using UnityEngine.UI;


public class MissionInfoBar : MonoBehaviour {

    public Text missionText;

    public MissionInfoBar()
    {
    }

	public void SetDescription(string descText)
    {
        missionText.text = descText;
    }


    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void ShowInSecond(float duration)
    {
        // Cancelling first restarts the countdown, so repeated calls hide the bar only after the
        // latest duration.
        CancelInvoke("OnTimer");
        gameObject.SetActive(true);
        Invoke("OnTimer", duration); 
    }

    void OnTimer()
    {
        gameObject.SetActive(false);
    }
}
