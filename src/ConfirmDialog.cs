/*
 * Shows a yes/no prompt with the given text and passes the answer to the stored callback, hiding
 * the dialog first; with no callback set, neither button does anything.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ConfirmDialog : MonoBehaviour {
	System.Action<bool> onClick;
	public Text description;
	
	public void Init(string desc,System.Action<bool> pressDelegate) {
		description.text=desc;
		onClick=pressDelegate;
		gameObject.SetActive(true);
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
