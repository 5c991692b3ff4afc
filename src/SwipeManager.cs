using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Drags scrollWall along one axis in whole-panel steps. currentPoint stays within 0..maxPoint
/// after every snap, and the wall's target is org minus or plus interval times currentPoint.
/// </summary>
public class SwipeManager : MonoBehaviour {//按x方向平移的swipe

	public GameObject scrollWall;//An gameobject, make it own its children transform
	public GameObject scrollRange;//An 2dCollider, only this collider can receive swipe input
	public int currentPoint = 0;//start point index
	public float movelevel;
	public bool active=false;
	public int sideOrLong;//swipe direction,1=side,2=long
	public int worldOrScreen=0;

	private float org;
	private int maxPoint;
	private float interval;
	private Vector2 startPos;//touch for the first
	private Vector2 holdPos;
	private Vector2 nowPos;
	private Vector2 endPos;
	private bool holding=false;
	private int moveobs=0;
	private float dis;
	private List<GameObject> anchors=new List<GameObject> ();
	private bool dotw=false;
	private float dotwDis;
	public float duration=0.5f;
	private Collider2D col;
	private int lockSwipe=0;
	public GameObject msgReceiveObject;//点击事件的响应对象

	public bool noInterrupt;

	// Use this for initialization
	void Start () {
		// A zero Inspector value means unset, so each mode and the speed fall back to 1.
		if (movelevel == 0) {
			movelevel = 1;
		}
		if (worldOrScreen == 0) {
			worldOrScreen = 1;
		}
		if (sideOrLong == 0) {
			sideOrLong = 1;
		}
		// Needs at least two children, and currentPoint + 1 must exist, or indexing below throws.
		// The gap between the start panel and the next is used as the spacing for every panel.
		foreach (Transform child in scrollWall.transform) {//adding anchors
			anchors.Add (child.gameObject);
		}
		maxPoint = anchors.Count - 1;//the max index count
		if (sideOrLong == 1) {
			// org is read before the start offset is applied, so index 0 always maps back to this
			// position.
			org = scrollWall.transform.position.x;
			float p = anchors [currentPoint].transform.position.x;
			float n = anchors [currentPoint + 1].transform.position.x;
			interval = n - p;
			scrollWall.transform.position = new Vector3 (scrollWall.transform.position.x + interval * (-currentPoint), scrollWall.transform.position.y, 0f);//adjusting start position via the start index.
		} else if (sideOrLong == 2) {
			org = scrollWall.transform.position.y;
			float p = anchors [currentPoint].transform.position.y;
			float n = anchors [currentPoint + 1].transform.position.y;
			interval = p -n;
			Debug.Log ("anchors [currentPoint].transform.position.y = " + anchors [currentPoint].transform.position.y);
			scrollWall.transform.position = new Vector3 (scrollWall.transform.position.x, scrollWall.transform.position.y + interval * (currentPoint), 0f);//adjusting start position via the start index.

		}
	}

	// Update is called once per frame
	void Update () {
		if (active) {
			// On the press frame GetMouseButton is also true. This branch runs first, so that
			// frame only records positions.
			if (Input.GetMouseButtonDown (0)) {//左键按下
				if (worldOrScreen == 1) {
					// Mode 1 tests the raw pixel position against 2D colliders. Mode 2 converts it
					// through the main camera first.
					col = Physics2D.OverlapPoint (Input.mousePosition);
				} else if (worldOrScreen == 2) {
					col = Physics2D.OverlapPoint( Camera.main.ScreenToWorldPoint (Input.mousePosition));
				}
				if (col != null && col.gameObject == scrollRange) {//check if collider is scrollrange
					holding = true;
					if (worldOrScreen == 1) {
						startPos = Input.mousePosition;//record position
					} else if (worldOrScreen == 2) {
						startPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					}
					holdPos = startPos;
					// At the first panel, drags toward the previous panel are blocked: positive on
					// the side axis, negative on the long axis. At the last panel, the other sign is
					// blocked.
					if (currentPoint <= 0) {
						lockSwipe = 1;
					} else if (currentPoint == maxPoint) {
						lockSwipe = 2;
					} else {
						lockSwipe = 0;
					}
					// Remembers where a running snap tween has got to, so the next drag frame can
					// stop it there.
					if (dotw&&!noInterrupt) {
						if (sideOrLong == 1) {
							dotwDis = scrollWall.transform.position.x;
						} else if (sideOrLong == 2) {
							dotwDis = scrollWall.transform.position.y;
						}
					}
				}
			} else if (Input.GetMouseButton (0)) {//左键按住           
				if (holding) {
					if (worldOrScreen == 1) {
						col = Physics2D.OverlapPoint (Input.mousePosition);
					} else if (worldOrScreen == 2) {
						col = Physics2D.OverlapPoint( Camera.main.ScreenToWorldPoint (Input.mousePosition));
					}
					if (col != null && col.gameObject == scrollRange) {//if input is valide

						if (worldOrScreen == 1) {
							nowPos = Input.mousePosition;//getting cur position
						} else if (worldOrScreen == 2) {
							nowPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						}
						if (sideOrLong == 1) {
						dis = nowPos.x - holdPos.x;//calculate distance
							if (lockSwipe == 1 && dis > 0) {
								dis = 0;
							} else if (lockSwipe == 2 && dis < 0) {
								dis = 0;
							}
							holdPos.x = nowPos.x;//updating hold position
							// This frame's drag is discarded. It only kills the tween and pins the
							// wall where it was on press.
							if (dotw&&!noInterrupt) {
								DOTween.KillAll (this);
								scrollWall.transform.position = new Vector3 (dotwDis, scrollWall.transform.position.y, 0f);
								dotw = false;
							} else {
								scrollWall.transform.position = new Vector3 (scrollWall.transform.position.x + dis * movelevel, scrollWall.transform.position.y, 0f);//moving
							}
						} else if (sideOrLong == 2) {
						dis = nowPos.y - holdPos.y;//calculate distance
							if (lockSwipe == 1 && dis < 0) {
								dis = 0;
							} else if (lockSwipe == 2 && dis > 0) {
								dis = 0;
							}
							holdPos.y = nowPos.y;//updating hold position
							if (dotw&&!noInterrupt) {
								DOTween.KillAll (this);
								scrollWall.transform.position = new Vector3 (scrollWall.transform.position.x , dotwDis, 0f);
								dotw = false;
							} else {
								scrollWall.transform.position = new Vector3 (scrollWall.transform.position.x, scrollWall.transform.position.y + dis * movelevel, 0f);//moving
							}
	
						}
					} else {//restrict movement
						if (worldOrScreen == 1) {
							endPos = Input.mousePosition;//the release position
						} else if (worldOrScreen == 2) {
							endPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
						}
						if (sideOrLong == 1) {
							float num = endPos.x - startPos.x;//distance
							if (num > 0) {
								// Side axis, with interval 10: a drag of -3 gives ceil(0.6) = 1
								// step. A drag of -6 gives ceil(1.2) = 2 steps. Any nonzero drag
								// moves at least one panel.
								moveobs = (Mathf.FloorToInt (num * -1 / interval *2));
							} else if (num <= 0) {
								moveobs = (Mathf.CeilToInt (num * -1 / interval *2));
							}
							currentPoint += moveobs;
							moveobs = 0;
						} else if (sideOrLong == 2) {
							float num = endPos.y - startPos.y;//distance
							if (num < 0) {
								// Long axis, with interval 10: a drag of 6 down gives 1 step back and
								// a drag of 3 gives 0, because this rounding goes toward zero.
								moveobs = (Mathf.FloorToInt (num * -1 / interval*2 ));
							} else if (num >= 0) {
								moveobs = (Mathf.CeilToInt (num * -1 / interval*2 ));
							}
							currentPoint -= moveobs;
							moveobs = 0;
						}
						if (currentPoint < 0) {//the valid index
							currentPoint = 0;
						} else if (currentPoint > maxPoint) {
							currentPoint = maxPoint;
						}
						holding = false;
					// Stays true until OnComplete, so a new press knows a tween is running.
					dotw = true;//to make sure doTween don't interrupt by holding
						if (sideOrLong == 1) {
							scrollWall.transform.DOMoveX (org - (interval * currentPoint), duration).OnComplete (
								delegate() {
									dotw = false;
								Debug.Log("OnComplete "+ currentPoint);
								NotifyMoveEnd();
								}
							);//tween!
						} else if (sideOrLong == 2) {
							scrollWall.transform.DOMoveY (org + (interval * currentPoint), duration).OnComplete (
								delegate() {
									dotw = false;
								Debug.Log("OnComplete "+ currentPoint);
								NotifyMoveEnd();
								}
							);//tween!
						}

						holding = false;//reset valuse
						col = null;
					
					}
				}
			} else if (Input.GetMouseButtonUp (0)) {//左键抬起
				if (holding) {//if screen first touch is valid
					if (worldOrScreen == 1) {
						endPos = Input.mousePosition;//the release position
					} else if (worldOrScreen == 2) {
						endPos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					}
					int directionChange = 0;
					if (sideOrLong == 1) {
						float num = endPos.x - startPos.x;//distance
						if (num > 0) {
							moveobs = (Mathf.FloorToInt (num * -1 / interval *2));
						} else if (num <= 0) {
							moveobs = (Mathf.CeilToInt (num * -1 / interval*2 ));
						}
						currentPoint += moveobs;
						// Only the side axis sets this, so the swipe-start message is sent only
						// for side swipes. It is the change in index once clamped.
						directionChange = Mathf.Clamp(currentPoint, 0, maxPoint) - (currentPoint - moveobs);
						moveobs = 0;
					} else if (sideOrLong == 2) {
						float num = endPos.y - startPos.y;//distance
						if (num < 0) {
							moveobs = (Mathf.FloorToInt (num * -1 / interval*2 ));
						} else if (num >= 0) {
							moveobs = (Mathf.CeilToInt (num * -1 / interval*2 ));
						}
						currentPoint -= moveobs;
						moveobs = 0;
					}
					if (currentPoint < 0) {//the valid index
						currentPoint = 0;
					} else if (currentPoint > maxPoint) {
						currentPoint = maxPoint;
					}
					holding = false;
					dotw = true;//to make sure doTween don't interrupt by holding
					col = null;//reset

					if(directionChange != 0){//notify swipe direction
						NotifySwipeStart(directionChange);
					}	
					DoMoveWall ();
				}
			}
		}
	}

	public void DoMoveWall(){//tween moving wall
		if (sideOrLong == 1) {
			scrollWall.transform.DOMoveX (org - (interval * currentPoint), duration).OnComplete (
				delegate() {
					dotw = false;
					Debug.Log("OnComplete "+ currentPoint);
					NotifyMoveEnd();
				}
			);//tween!
		} else if (sideOrLong == 2) {
			scrollWall.transform.DOMoveY (org + (interval * currentPoint), duration).OnComplete (
				delegate() {
					dotw = false;
					Debug.Log("OnComplete "+ currentPoint);
					NotifyMoveEnd();
				}
			);//tween!
		}
	}

	private void NotifyMoveEnd(){
		if(msgReceiveObject != null){
			// The receiver gets the current index and the last index. SendMessage logs an error if
			// no SwipeMessage_MoveEnd method exists.
			int[] param = new int[2]{currentPoint, maxPoint};
			msgReceiveObject.SendMessage("SwipeMessage_MoveEnd",param);
		}
	}
	private void NotifySwipeStart(int lr){
		if(msgReceiveObject != null){
			msgReceiveObject.SendMessage("SwipeMessage_MoveStart",lr);
		}
	}
}
