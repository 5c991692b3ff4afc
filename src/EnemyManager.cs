/*
 * Spawns police cars and rival cars around the player and keeps lists of them. SetPlayerInfo must
 * run after Start and before any spawn, because spawns are placed relative to the player and to
 * mapChipSize, which it picks by game mode. Every spawn passes through InstantiateEnemy. It places
 * the car at height 0.25 facing the player and adds police cars to enemyList. The bulk commands
 * for level, pause, rest, target, explosion and distance culling walk that list. A target change
 * reverts to the player after 3.5 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DebugUtil;

/// <summary>
/// Enemies(only Patrol Cars) management class.
/// </summary>
/// 
public class EnemyManager:MonoBehaviour{
	public GameObject masterObject;
	private GameManager manager;
	private GameObject playerObject;
	private List<PoliceCar> enemyList; // Patrol Car Scripts
	private List<RivalCar> rivalList; // Rivals List for layering
	/// <summary>
	/// Incremented on each police spawn and reset to the list size whenever a car is removed.
	/// </summary>
	private int enemyCount;
	private int mapChipSize;
	public int enemyLevel;
	/// <summary>
	/// Level handed to newly spawned police cars; SetNewLevel updates it and AllClear resets it to
	/// 0.
	/// </summary>
	private int level;
	private GameObject nowTarget;
  
	public int Count{ get { return enemyCount; } }
  
	// Initial Call
	void Start(){
		enemyList = new List<PoliceCar>();
		rivalList = new List<RivalCar>();
		manager = ControllerCenter.gameManager;
		nowTarget = playerObject;
	}
  
	public void SetPlayerInfo(GameObject playerObj){
		playerObject = playerObj;
		nowTarget = playerObject;
		if (manager.IsCircuitMode) {
			mapChipSize = WorldData.GlobalParams.mapChipSizeSmall;
		} else {
			mapChipSize = WorldData.GlobalParams.mapChipSizeLarge;
		}
	}


	public GameObject CreateEnemy(GameObject obj, int col, int line, int point)
	{
		Vector3 pos = manager.ColLinToPosition (col, line);

		// Candidate sides are 0 for the chip centre and 1..4 for the +x, -z, -x and +z edges.
		// Points 5, 3, 1 and 7 each remove one side by index before the random pick. For example,
		// point 3 removes index 4, which is the +z edge.
		List<int> dir = new List<int> (){ 0, 1, 2, 3, 4 };
		switch (point) {
		case 5: 
			dir.RemoveAt (1);
			break;
		case 3:
			dir.RemoveAt (4);
			break;
		case 1:
			dir.RemoveAt (3);
			break;
		case 7:
			dir.RemoveAt (2);
			break;
		}
		if (point != 0) {
			int ipos = dir[ UnityEngine.Random.Range (0, dir.Count)];
			if (ipos == 1) {
				// mapChipSize is an int, so this is integer division; a size of 61 gives an offset
				// of 30.
				pos.x += mapChipSize / 2;
			} else if (ipos == 2) {
				pos.z -= mapChipSize / 2;
			} else if (ipos == 3) {
				pos.x -= mapChipSize / 2;
			} else if (ipos == 4) {
				pos.z += mapChipSize / 2;
			}
		} else {
			// 近い４辺を探して出す
			Vector3 cp = manager.currentMapGameObject.transform.position;
			// For point 0, the car spawns at the edge midpoint of the current chip that lies
			// farthest from the player.
			Vector3[] poss = new Vector3[4] { cp, cp, cp, cp };
			poss [0].x += mapChipSize / 2;
			poss [1].z -= mapChipSize / 2;
			poss [2].x -= mapChipSize / 2;
			poss [3].z += mapChipSize / 2;
			float[] distss = new float[4];
			int mxp = 0;
			// Ties keep the first edge found, because the comparison is strict.
			float mxd = 0.0f;
			for (var i = 0; i < 4; i++){
				distss [i] = Vector3.Distance (playerObject.transform.position, poss [i]);
				if (distss [i] > mxd) {
					mxd = distss [i];
					mxp = i;
				}
			}
			pos = poss [mxp];
		}

		return InstantiateEnemy(obj, pos);
	}
  
	/// <summary>
	/// プレイヤー進行方向先方30m先にエネミーを作成する
	/// </summary>
	/// <returns>The enemy in front.</returns>
	/// <param name="pref">Preference.</param>
	public GameObject CreateEnemyConfront(GameObject pref){
		Transform pPos = playerObject.gameObject.transform;
		// Spawns half a chip ahead along the player's forward; mapChipSize / 2.0f is float
		// division here.
		Vector3 pos = pPos.position + pPos.forward * (mapChipSize / 2.0f);
		return InstantiateEnemy(pref, pos);
	}


	/// <summary>
	/// プレイヤー後方30m先にエネミーを作成する #213
	/// </summary>
	/// <returns>The enemy behind.</returns>
	/// <param name="pref">Preference.</param>
	public GameObject CreateEnemyBehind(GameObject pref){
		Transform pPos = playerObject.gameObject.transform;
		Vector3 pos = pPos.position + pPos.forward * -(mapChipSize / 2.0f);
		return InstantiateEnemy(pref, pos);
	}

	public RivalCar CreateRivalEnemy(GameObject pref){
		GameObject inst = CreateEnemyBehind(pref);
		float delta = 4.0f;
		// Moves the spawn another 4 units along world -z and a random offset of up to 4 units
		// along world x, regardless of the player's heading.
		inst.transform.position += -Vector3.forward * delta;
		float sway = UnityEngine.Random.Range(-delta, delta);
		inst.transform.position += Vector3.right * sway;

		RivalCar rc = inst.GetComponent<RivalCar> ();
		rc.SpeedController (1.68f);
		rivalList.Add (rc);
		return rc;
	}

	private GameObject InstantiateEnemy(GameObject pref, Vector3 pos){
		GameObject obj = Instantiate (pref, 
			new Vector3 (pos.x, 0.25f, pos.z)
			, Quaternion.identity) as GameObject;
		var pPos = playerObject.gameObject.transform;
		obj.transform.LookAt (pPos);

		PoliceCar tmp = obj.GetComponent<PoliceCar> ();
		// Anything without a PoliceCar component is handled as a RivalCar and is not added to
		// enemyList here.
		if (tmp != null) {
			enemyCount++;
			tmp.Attach (gameObject, playerObject);
			tmp.SetLevel (level);// Set Init Level
			enemyList.Add (tmp);

			var dist = Vector3.Distance (pPos.position, obj.transform.position);
			// A police car spawned within a tenth of a chip from the player is pushed 10 units along
			// the player's heading.
			if (dist <= mapChipSize / 10.0f) {
				Trace.Log ("近っ");
				obj.transform.Translate (pPos.forward * 10.0f, Space.World);
			}

		} else {
			RivalCar tmp2 = obj.GetComponent<RivalCar> ();
			tmp2.Attach (gameObject, playerObject);
		}
		return obj;
	}

	public void OnRemoveEnemy(PoliceCar enemy){
		enemyList.Remove (enemy);
		enemyCount = enemyList.Count;
	}

	public void RestartAllEnemies(){
		enemyList.ForEach (p => p.Wakeup ());
	}

	public void PauseAllEnemies(){
		enemyList.ForEach (p => p.Pause ());
	}

	public void SlowAllEnemies(){
		enemyList.ForEach (p => p.SpeedController(0.25f));
	}

	public void AllClear(){
		enemyList.ForEach (p => Destroy (p.gameObject));
		enemyList.Clear ();
		enemyCount = 0;
		level = 0;
		rivalList.ForEach (p => Destroy (p.gameObject));
		rivalList.Clear ();
	}

	/// <summary>
	/// Checks the distance. enemies that are out of sight are discarded。
	/// 画面外のエネミーは削除
	/// </summary>
	public void CheckDistance(){
		// Culling radius is 1.4142 × mapChipSize; a chip size of 60 gives about 84.9.
		float limitDistance = mapChipSize * 1.4142f;
			
		// Victims are gathered first and Fatal is called in a second pass, so enemyList is not
		// touched by them during its own ForEach.
		List<PoliceCar> goodby = new List<PoliceCar>();

		enemyList.ForEach (p => {
			// Cars younger than 7 seconds are kept regardless of distance.
			if (p.TotalLifetime > 7f) {
				var obj = p.gameObject;
				float dist = Vector3.Distance (playerObject.gameObject.transform.position, obj.transform.position);
				if (dist > limitDistance) {
					goodby.Add(p);
				}				
			}
		});

		goodby.ForEach (p => p.Fatal("Far"));
	}

	/// <summary>
	/// 警察のレベル変更
	/// </summary>
	public void SetNewLevel(int lv){
		level = lv;
		enemyList.ForEach (p => p.SetLevel (lv));
	}

	/// <summary>
	/// 警察への一時休止の信号。バズーカ受けた時に使う
	/// </summary>
	/// <param name="restTime">Rest time.</param>
	public void RestSec(float restTime){
		enemyList.ForEach (p => p.RestSec (restTime));
	}


	/// <summary>
	/// 追跡対象変更
	/// </summary>
	/// <param name="newTarget">New target.</param>
	public void TargetChange(GameObject newTarget){
		// A repeat request for the current target is ignored, so the 3.5-second recovery is not
		// scheduled again.
		if (nowTarget == newTarget) {
			return;
		}
		nowTarget = newTarget;
		enemyList.ForEach (p => p.TargetChange (newTarget));
		Invoke ("RecoverTarget", 3.5f);
	}

	/// <summary>
	/// クラッシュ時エフェクトにエネミー全部をふっとばしてもらう
	/// </summary>
	/// <param name="center">Center.</param>
	public void Explosion(Vector3 center){
		enemyList.ForEach (p => {
			p.RestSec(5.0f);
			Rigidbody rb = p.gameObject.GetComponent<Rigidbody>();
			// Each car rests for 5 seconds and receives a force of 2400000 from the centre,
			// flattened to y 0, with a radius of half a chip and an upwards modifier of 1.
			rb.AddExplosionForce(2400000, new Vector3(center.x, 0, center.z), mapChipSize / 2f, 1);
		});
	}


	/// <summary>
	/// 追跡対象を変更。まいたあとはプレイヤーを追跡させる    #234
	/// </summary>
	private void RecoverTarget(){
		nowTarget = playerObject;
		enemyList.ForEach (p => p.TargetChange (nowTarget));
	}

	/// <summary>
	/// Pauses or resumes every object tagged Roomba that carries a Roomba component.
	/// </summary>
	private void RoombaPause(bool pause){
		GameObject[] objs = GameObject.FindGameObjectsWithTag ("Roomba");
		foreach (GameObject obj in objs) {
			Roomba roomba = obj.GetComponent<Roomba> ();
			if (roomba != null) {
				roomba.Pause (pause);
			}
		}
	}

	public GameObject[] GetEnemyGameObjects(){
		List<GameObject> list = new List<GameObject> ();
		enemyList.ForEach (p => {
			// Entries whose GameObject has been destroyed are skipped.
			if (p.gameObject != null) {
				list.Add(p.gameObject);
			}
		});
		return list.ToArray ();
	}
}
