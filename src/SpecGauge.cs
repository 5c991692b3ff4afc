using UnityEngine;

public class SpecGauge : MonoBehaviour {

	public GameObject[] stars;
	int count=0;
	int val=0;
	int serial=0;
	int frameTick=0;
	int lastPos=-1;

	// Use this for initialization
	void Start () {
		AllOff();
	}

	public void AllOff() {
		count=0;
		val=0;
		frameTick=0;
		for(int i=0,maxi=stars.Length;i<maxi;i++) {
			stars[i].SetActive(false);
		}
	}

	/// <summary>
	/// A repeat call with the same pos is ignored, so the star animation restarts only when pos
	/// changes.
	/// </summary>
	public void SetValue(int starNum,int pos) {
		if(lastPos==pos) return;
		lastPos=pos;
		
		AllOff();
		val=starNum;
	}

	/// <summary>
	/// Lights one star every second fixed step. count is raised before indexing, so indexes 0
	/// through val - 1 light up, capped at the last star.
	/// </summary>
	void FixedUpdate() {
		if(count>val) return;
		if(frameTick++%2==0) {
			if(count++>=val) return;
			if(count>stars.Length) count=stars.Length;
			stars[count-1].SetActive(true);
		}
	}
}
