/*
 * One tile of the map grid. Start derives the tile's grid cell from its world position, spawns an
 * item for each ItemDropPoint child, remembers the check-point one and tags children named Plane.
 * The manager places and turns tiles with SetPosition and SetCompassPoint, and shows or hides them
 * with SetActive or Deactivate. Their items are woken one frame later by WakeItems. OnTriggerEnter
 * tells the manager when the player enters a tile other than the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DebugUtil;
using StageGadget;

public class MapChip : MonoBehaviour {
	public int chip_Id;
  	private GameManager gm;
  	public bool checkPoint;

	[HideInInspector]public int serialNo; // mapチップが配置された場所を定義している。不変。

	[HideInInspector]
	private Vector2 gridPos;

	private List<DropPoint> dropPoints;

	/// <summary>
	/// The value 32767 marks a tile with no grid cell; Deactivate resets both coordinates to it.
	/// </summary>
	public int grid_col = 32767;
	public int grid_line = 32767;
	private bool _active;
	public bool isActive{ get{ return _active; } }
	private DropPoint myCheckPoint;

	public float checkPointNo = -1.0f;

	GameObject anchor;

	[Header("サーキット時　通過必須ポイント")][SerializeField]
	public bool mustPass;

	void Awake(){
		gm = ControllerCenter.gameManager;
	}

  	void Start () {
		if (chip_Id == -1) {
			Debug.Log ("Error !   ChipId needed!");
		}
		if (gm == null) {
			return;
		}
		gridPos = gm.PositionToColLin (gameObject.transform.position);
		grid_col = (int)gridPos.x;
		grid_line = (int)gridPos.y;
		dropPoints = new List<DropPoint> ();
		foreach (Transform pt in transform) {
			if (pt.CompareTag ("ItemDropPoint")) {
				DropPoint dp = pt.gameObject.GetComponent<DropPoint> ();
				dropPoints.Add (dp);
				dp.InstantiateItem ();
				if (dp.itemType == DropPoint.ItemType.CheckPoint) {
					myCheckPoint = dp;
				}
			} else if (pt.CompareTag ("Untagged")) {
				string name = pt.gameObject.name;
				// Only names of at least 5 characters are checked, since Substring(0, 5) throws on
				// shorter ones.
				if (name.Length < 5) {
					continue;
				}
				name = name.Substring (0, 5);
				if (name == "Plane") {
					pt.gameObject.tag = "Plane";
				}
			}
		}

// アイテムは WakeItemsにて設置する


		_active = true;
	}

	void OnDestroy(){
		_active = false;
	}

  	/// <summary>
	/// マップ生成時の座標確定
  	/// </summary>
	/// <param name="gc">Gc.</param>
	/// <param name="gl">Gl.</param>
  	public void SetPosition(int gc, int gl){
    		grid_col = gc;
    		grid_line = gl;
    		gameObject.transform.position = gm.ColLinToPosition(gc, gl);
    		gameObject.SetActive(true);
  	}
	/// <summary>
	/// コンパス方位の設定
	/// </summary>
	/// <param name="dir">Dir.</param>
	public void SetCompassPoint(int dir){
		int[] dirs = new int[4]{ 0, 90, 180, -90 };
		// dir maps to 0, 90, 180 or -90 degrees after % 4, so 5 gives 90. The turn is added to the
		// current rotation.
		this.transform.Rotate (new Vector3 (0f, dirs [dir %4], 0f), Space.Self);
	}


  	/// <summary>
	/// マップ画面に持ってくる
  	/// </summary>
	/// <param name="sw">If set to <c>true</c> sw.</param>
  	public void SetActive(bool sw){
	    	if (!sw){
      			// A tile being hidden is first lowered 50 units; the actual deactivation happens a
      			// frame later in WakeItems.
      			this.gameObject.transform.Translate(0f, -50f, 0f);
    		}
		StartCoroutine (WakeItems (sw));
      		this._active = true;
  	}
	private IEnumerator WakeItems(bool wake){
		// Waits one frame before changing activation and waking items.
		yield return null;

    		this.gameObject.SetActive(wake);
    		if (dropPoints != null) {
      			foreach (DropPoint dp in dropPoints) {
				if (dp.itemType == DropPoint.ItemType.CheckPoint) {
					// Check points stay hidden here; only AppearCheckpoint shows them again.
					dp.SleepItem (); // チェックポイントを再表示させない
				} else {
        				dp.WakeItem();
				}
      			}
    		}
	}

  	/// <summary>
	/// 表示から消しておく
  	/// </summary>
  	public void Deactivate(){
		// Parks the tile at cell (50, 50), lowers it 50 units, then marks its grid cell as unset.
		SetPosition (50, 50);
		this.gameObject.transform.Translate(0f, -50f, 0f);
		grid_col = 32767;
		grid_line = 32767;
    		this._active = false;
		StartCoroutine (WakeItems (false));
		DisappearCheckPoint ();
  	}
  	public Vector2 GetGridPosition(){
    		return new Vector2 (grid_col, grid_line);
  	}

	// プレイヤーがエンターしたとき、認識する
  	void OnTriggerEnter (Collider collider){
		if (gm == null) {
			return;
		}
		if (gm.currentMapChipNo == serialNo) {
			return; // 現在のマップチップを認識させない。無用な自己生成を止める #202
		}
		GameObject obj = collider.gameObject;
		// Only colliders tagged Player switch the current map.
		if (obj && obj.tag == "Player") {
			gm.ChangeCurrentMap (serialNo, this, this.gameObject);
		} 
	}

	/// <summary>
	/// チェックポイント配置をアクティベートする
	/// </summary>
	public DropPoint AppearCheckpoint(){
		if (myCheckPoint != null) {
			myCheckPoint.AbsoluteWakeUp ();
		}
		return myCheckPoint;
	}

	/// <summary>
	/// チェックポイント配置を消す
	/// </summary>
	public void DisappearCheckPoint(){
		if (myCheckPoint != null) {
			gm.DisappearCheckPoint (myCheckPoint);
		}
	}

	public GameObject SpawnItemBox(StageGadget.DropItemType  itemType){
		// A tile holds at most one ItemBox child; if one already exists, null is returned.
		foreach (Transform child in transform) {
			if (child.CompareTag ("ItemBox")) {
				Trace.Log ("ItemBox Already Exsits");
				return null;
			}
		}

		float yOffset = 0.2f;
		// 取る場所を作る
		var pr = ControllerCenter.gameManager.itemPrefabs[5]; // Item Box
		var itemObj = Instantiate(pr, Vector3.zero, Quaternion.identity) as GameObject;
		itemObj.transform.SetParent(transform, true);
		itemObj.transform.localPosition = new Vector3(0f, yOffset, 0f);
		StageGadget.ItemBox ib = itemObj.GetComponent<StageGadget.ItemBox> ();
		ib.type = itemType;
		return itemObj;
	}

	/// <summary>
	/// Returns anchor when it is set, otherwise the tile itself.
	/// </summary>
	public GameObject GetTargetPoint (){
		if (anchor != null) {
			return anchor;
		} else {
			return this.gameObject;
		}
	}

		public void DetachEditScript(){
			// Removes the ObjectSnapper component if one is attached.
			UnityEngine.Object comp = gameObject.GetComponent <ObjectSnapper>();
			if (comp != null) {
				UnityEngine.Object.Destroy (comp);
			}
		}
}
