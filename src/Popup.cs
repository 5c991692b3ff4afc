/*
 * Shows a purchase prompt with a cost. When canbuy is false, it hides the yes button and shows the
 * cost in red. It hides itself before passing the choice to the callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Popup : MonoBehaviour {
	public Text costText;
	System.Action<bool> onClick;
	public GameObject yesButton;

	public void Init(int cost,System.Action<bool> pressDelegate,bool canbuy) {
		onClick=pressDelegate;
		gameObject.SetActive(true);
		costText.text=cost.ToString();
		if(canbuy) {
			costText.color=Color.white;
			yesButton.SetActive(true);
		} else {
			costText.color=Color.red;
			yesButton.SetActive(false);
		}
	}

	public void OnPressYes() {
		if(onClick!=null) {
			gameObject.SetActive(false);
			onClick(true);
		}
	}

	public void OnPressNo() {
		if(onClick!=null) {
			gameObject.SetActive(false);
			onClick(false);
		}
	}
}
