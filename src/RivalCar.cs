/*
 * Steers a rival car toward a target object on every physics step, turning at a capped rate and
 * moving forward at a set speed. It destroys the car when it falls, freezes, or fails to get away
 * from a spot. Attach must run first: it fills in the player references, sets the clock and starts
 * the chase, and because the default status is Sleep nothing moves before it. The target is a
 * checkpoint from the trace point manager, replaced by the next one each time the car enters the
 * current checkpoint's map chip. Collisions, water exits and RestSec set a shared wait that holds
 * the car still.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// ライバル（追いかけてくるCarBehaviour）
/// </summary>
public class RivalCar : CarBehaviour
{
	// Enum定義
	public enum ChaseStatus
	{
		Sleep = 0, // スリープ
		Chase = 1, // ターゲットを追跡
		Back = 2, // 後退中
	};

    public bool noAnime;
	GameObject playerGameObject;
	public GameObject _target;
	/// <summary>
	/// Units per second along the car's forward axis, scaled by speedCoeff; Attach and SetLevel
	/// overwrite this start value.
	/// </summary>
	float _speed = 14.0f; // 追跡時のスピード
	float _rotSpeed = 108.0f;
	/// <summary>
	/// Seconds StandbyStop waits before its stop begins, so after a hit the car keeps moving for
	/// this long.
	/// </summary>
	public float attackTime = 0.2f; // 追突ブレーキ発動猶予フレーム


	/// <summary>
	/// Multiplier on both speed and turn rate; 1 is normal, set through SpeedController.
	/// </summary>
	float speedCoeff = 1.0f;
	/// <summary>
	/// Fixed height used for every aim point in place of the target's own height.
	/// </summary>
	float stableTargetY;

	ChaseStatus stat;

	/// <summary>
	/// Length of the current stop in game-clock seconds; 0 means no stop is active.
	/// </summary>
	float waitTimeSec;
	float waitStartTime;

	Vector3 lastPos;
	/// <summary>
	/// lastCheckPos and lastDistanceFromPlayer hold the position and player distance from the last
	/// stuck check, for comparison at the next one.
	/// </summary>
	Vector3 lastCheckPos;
	float lastDistanceFromPlayer;
	public float diff;

	/// <summary>
	/// How far ahead along the target's forward axis the car aims; SetLevel sets 0.4 per level.
	/// </summary>
	float nowTargetAdjust = 0;
	int animateNo;
	int anmCount;
	bool isRest;
	/// <summary>
	/// Game-clock time the current run period began; reset when a stop ends.
	/// </summary>
	float freeRunTime;
	/// <summary>
	/// Game-clock seconds of running allowed before a stuck check and short stop.
	/// </summary>
	float runLimit = 10.0f;
	float totalGap;
	float lastPauseTime;
	float searchDistance;
	float bornTime;
	PlayerController playerController;
	TracePoint.TracepointManager tracePtManager;
	TracePoint.CheckPointInfo currentCheckPoint;
    public int direction = 1;
	public int initCheckPoint = 1;// 初期配置の追跡先マップ

	/// <summary>
	/// Game-clock seconds since Attach, so paused spans are not counted.
	/// </summary>
	public float TotalLifetime {
		get{ return GetNowTime() - bornTime; }
	}

	/// <summary>
	/// Game clock: Time.time minus the paused time that each Wakeup adds up. Wait, stop and run
	/// timers all use this clock so that paused time is skipped.
	/// </summary>
	internal float GetNowTime()
	{
		return Time.time - totalGap;
	}

	public void Attach(GameObject eManagerObj,GameObject target)
	{
		stableTargetY = 0.2401f;

		stat = ChaseStatus.Sleep;

		// An inspector-set target is kept here, but this class's SetFirstTarget below replaces it
		// with the first checkpoint's aim point.
		if( _target == null )
		{
			_target = target;
		}


		playerController = ControllerCenter.playerController;

		lastPos = transform.position;
		lastCheckPos = lastPos;
		// The player object always comes from the argument, whatever _target holds.
		playerGameObject = target;
		lastDistanceFromPlayer = Vector3.Distance(playerGameObject.transform.position, transform.position);
        isRest = false;
		
		if (ControllerCenter.gameManager.IsCircuitMode) {
			mapChipSize = WorldData.GlobalParams.mapChipSizeSmall;
		} else {
			mapChipSize = WorldData.GlobalParams.mapChipSizeLarge;
		}
		// Player distance under which FixedUpdate looks ahead for a head-on meeting.
		searchDistance = mapChipSize / 3;
		_speed = WorldData.GlobalParams.enemy_speed;
		_rotSpeed = WorldData.GlobalParams.enemy_rotSpeed;

		freeRunTime = Time.time;
		// lastPauseTime equals Time.time here, so the Wakeup call below adds about zero to
		// totalGap.
		lastPauseTime = Time.time;
		bornTime = Time.time;
		totalGap = 0.0f;

	
		Boot(true);



		Wakeup();

		SetFirstTarget();
	}
	/// <summary>
	/// The first checkpoint of the circuit to chase.
	/// </summary>
	protected virtual void SetFirstTarget()
	{
		// テストチェックポイント移動
		GameObject tracePtObj = GameObject.Find("TracePointManager");
		// The scene must hold an object named TracePointManager with this component; otherwise
		// tracePtObj is null and this call throws.
		tracePtManager = tracePtObj.GetComponent<TracePoint.TracepointManager>();
		TracePoint.CheckPointInfo checkPoint = tracePtManager.SearchCheckPoint(initCheckPoint);
		TargetChange(checkPoint.mapObj.GetTargetPoint());
		currentCheckPoint = checkPoint;
	}
	/// <summary>
	/// 動作再開
	/// </summary>
	public void Wakeup()
	{
		// Adds the span since the last Pause to the clock offset; for example, Pause at 10 s and
		// Wakeup at 14 s adds 4, so the timers skip those 4 seconds.
		totalGap += Time.time - lastPauseTime;
		stat = ChaseStatus.Chase;
        isRest = false;
	}


	/// <summary>
	/// 動作をいったん停止
	/// </summary>
	public void Pause()
	{
		lastPauseTime = Time.time;
		stat = ChaseStatus.Sleep;
	}

	/// <summary>
	/// Stops like Pause but leaves lastPauseTime alone, so a later Wakeup measures its gap from the
	/// previous Pause or from Attach.
	/// </summary>
	public void Sleep()
	{
		stat = ChaseStatus.Sleep;
	}

	public void SpeedController(float coeff)
	{
		speedCoeff = coeff;
	}
		
	/// <summary>
	/// 厄介度レベルAIモードの設定
	/// </summary>
	/// <param name="level">厄介度レベル（1-10）</param>
	public void SetLevel(int level)
	{
		// For level 5 the speed is the base plus 6.75, capped at 24.5, then scaled by 0.95 to
		// 1.05, so the final value can end slightly above the cap.
		_speed = WorldData.GlobalParams.enemy_speed+ (level * 1.35f);
		_speed = Mathf.Min(_speed,24.5f);
		_speed *= Random.Range(0.95f,1.05f);

		// Only levels above 3 turn faster; level 5 adds 10 degrees per second, kept between the
		// base rate and 215.
		if( level > 3 )
		{
			_rotSpeed = WorldData.GlobalParams.enemy_rotSpeed + (level * 2.0f);
			_rotSpeed = Mathf.Clamp(_rotSpeed,WorldData.GlobalParams.enemy_rotSpeed,215.0f);
		}
		// Level 5 aims 2 units ahead of the target; level 10 aims 4.
		nowTargetAdjust = (4.0f * (level / 10.0f) );
		// Ten minus the level, at least 5, then jittered; level 2 gives 8, and level 5 and above
		// give 5.
		runLimit = Mathf.Max(10 - level,5.0f);
		runLimit *= Random.Range(0.95f,1.05f);
	}
	public override void Fatal(string reason = "")
	{
		Destroy(gameObject);
	}

	void FixedUpdate()
	{
		if (stat == ChaseStatus.Sleep)
			return;

		// The game clock keeps running while this returns, so a run period can already be over
		// when movement resumes.
		if( playerController.accelOn == false )
		{
			// プレイヤーがアクセルをオンにしていなければ動作しない
			return;
		}

		// Every 10 physics steps the three sprites advance one frame in the order 0, 1, 2; this
		// runs even during a stop.
		anmCount++;
		if( anmCount == 10 && noAnime == false)
		{
			anmCount = 0;
			if( animateNo == 0 )
			{
				sprites[0].SetActive(true);
				sprites[1].SetActive(false);
				sprites[2].SetActive(false);
				animateNo ++;
			}
			else if( animateNo == 1 )
			{
				sprites[0].SetActive(false);
				sprites[1].SetActive(true);
				sprites[2].SetActive(false);
				animateNo ++;
			}
			else if( animateNo == 2 )
			{
				sprites[0].SetActive(false);
				sprites[1].SetActive(false);
				sprites[2].SetActive(true);
				animateNo = 0;
			}
			anmCount = 0;
		}
		// During a stop the car returns here; when the stop ends, the car faces its target and a
		// new run period starts.
		if( waitTimeSec > 0.0f )
		{
			if (((GetNowTime()) - waitStartTime) < waitTimeSec)
			{
				return;
			}
			waitTimeSec = 0.0f;
			transform.LookAt(_target.transform);
			freeRunTime = GetNowTime();
		}

		float cx = transform.position.y;
		// Only a height below -0.1 counts as a fall; other heights outside 0 to 0.3 carry on.
		if( cx > 0.3f || cx < 0.0f )
		{
			if( cx < -0.1f )
			{
				Fatal("Fall");
				playerController.FallCatCheck(gameObject.transform.position);
				return;
			}
		}

		// Staying within 0.1 of lastPos for more than 5 game-clock seconds destroys the car, and
		// lastPos moves on whenever the car gets further. A stopTimeStart of 0 means no timing is
		// running.
		diff = Vector3.Distance(lastPos,transform.position);
		if( diff <= 0.1f )
		{
			if( stopTimeStart == 0.0f)
			{
				stopTimeStart = GetNowTime();
			}
			if( GetNowTime() - stopTimeStart > 5.0f)
			{
				stopTimeStart = 0.0f;
				Fatal("Freeze");
				return;
			}
		}
		else
		{
			stopTimeStart = 0.0f;
			lastPos = transform.position;
		}


		// 図形の移動
		Transform target = _target.transform;
		// The aim point is the target's position pushed nowTargetAdjust along its forward axis, at
		// the fixed height.
		Vector3 tv = target.forward * nowTargetAdjust;
		var targetPos = target.position+tv;
		targetPos.y = stableTargetY;
		var relativePos = targetPos - transform.position;

		/* 左右の向きの制御 */
		Vector3 drivingDir = transform.TransformDirection(Vector3.forward);
		var angleGap = Vector3.Angle(drivingDir, relativePos);

		// Turn budget for this step in degrees; at 108 degrees per second and a 0.02 s step it is
		// 2.16.
		float angleMove = _rotSpeed * speedCoeff * Time.fixedDeltaTime;

		Quaternion rotation = Quaternion.LookRotation(relativePos);
		if(angleGap <= angleMove)
		{
			transform.rotation = rotation;
		}
		else
		{
			// Slerps by the fraction of the gap the budget covers; a 30 degree gap with 2.16
			// allowed gives 0.072, turning about 2.16 degrees.
			float slerpRate = angleMove / angleGap;
			transform.rotation = Quaternion.Slerp(transform.rotation,rotation,slerpRate);
		}
		// Moves along the forward direction after this step's turn.
		transform.position += transform.TransformDirection(Vector3.forward) * (_speed * speedCoeff) * Time.fixedDeltaTime;


		float nowDistance = Vector3.Distance(playerGameObject.transform.position,transform.position);

		/* スタックを防ぐ処理 */
		if ((GetNowTime() - freeRunTime) > runLimit)
		{
			float wait = runLimit / 10.0f;
			waitTimeSec = Random.Range(0.4f,wait);
			waitStartTime = GetNowTime();
			// If the player distance changed by less than 3 since the last check, the car is
			// turned to face world backward.
			if( Mathf.Abs(lastDistanceFromPlayer - nowDistance) < 3.0f )
			{
				DebugUtil.Trace.Log("うごけよ！");
				transform.rotation = Quaternion.LookRotation(Vector3.back);
	
			}
			// Less than 10 units of travel since the last check destroys the car.
			float posGap = Vector3.Distance(lastCheckPos,transform.position);
			if( posGap < 10.0f )
			{
				// どうにも動かない時は消失させる。
				Fatal("erase");
			}
			// Stores this check's values for the next check.
			lastDistanceFromPlayer = nowDistance;
			lastCheckPos = transform.position;
		}

		// プレイヤーに接近した時
		if ( nowDistance <= searchDistance )
	    {
			Ray ray = new Ray(this.transform.position,this.transform.forward);
			RaycastHit hit;
			// Looks searchDistance ahead along the car's forward axis for the first collider.
			if( Physics.Raycast(ray,out hit,searchDistance) )
			{
				// プレイヤーとの距離がsearchDistance以下で前方に触れているオブジェクトがプレイヤーであれば
				if( hit.collider.gameObject.tag == "Player" )
				{
					Vector3 radianRange = this.transform.forward + playerGameObject.transform.forward;
					// The two unit forward vectors sum to near zero only when they point almost
					// opposite ways (exactly opposite gives 0), and the stop then applies without
					// StandbyStop's delay.
					if( radianRange.magnitude < 0.1f)
					{
						// プレイヤーとの方向のベクトルの成分の足し算がゼロに限りなく近い時は正面衝突と判定する。
						ForceStop(1.0f);
					}
				}
			}
        }
    }
	void OnCollisionEnter (Collision collision)
	{
		// 接触相手がプレイヤーだった場合の処理。
		string colTag = collision.gameObject.tag;
		if( colTag == "Player" )
		{
			// While IsCrying is true, touching the player has no effect.
			if (playerController.IsCrying() == false) {
				isRest = true;
				playerController.HitForce(gameObject.transform.position);
				playerController.HitDamage(1);
				// The 3 s stop begins after attackTime, and isRest stays true for 3 s so RestSec
				// is ignored meanwhile.
				StartCoroutine(StandbyStop(3.0f));
				Invoke("ClearIsRestFlag",3.0f);
			}
		}

	}
	void ClearIsRestFlag()
	{
		isRest = false;
	}

	// Collider.isTriggerをONにしたCollの場合にはこちらで処理する。
	// 道路に進入した時
	void OnTriggerEnter(Collider collider)
	{
		// マップチップと接触した場合の処理。
		string colTag = collider.gameObject.tag;

		if( colTag == "Map" )
		{
			// Advances only when the chip entered is the current checkpoint's chip, matched by
			// object name; all other chips are passed through.
			if( currentCheckPoint.mapObj.gameObject.name == collider.gameObject.name )
			{
				MapChip mapInfo = collider.gameObject.GetComponent<MapChip> ();
				currentCheckPoint = tracePtManager.GetNextTarget(currentCheckPoint,gameObject);
				TargetChange(currentCheckPoint.mapObj.GetTargetPoint());
			}
		}
	}
	void OnTriggerExit(Collider collider)
	{
		string colTag = collider.gameObject.tag;
		if (colTag == "Water") {
			// Leaving water stops the car for 3 s, after attackTime.
			StartCoroutine(StandbyStop(3.0f));
		}
	}
	IEnumerator StandbyStop(float restTime)
	{
		// WaitForSeconds counts scaled Unity time, not the game clock.
		yield return new WaitForSeconds(attackTime);

		// With no stop active, a new one starts now; otherwise only its length changes and it
		// still counts from the earlier start, so it may end sooner or later than restTime from
		// now.
		if (waitTimeSec == 0.0f)
		{
			waitStartTime = GetNowTime();
			waitTimeSec = restTime;
		}
		else
		{
			waitTimeSec = restTime;
		}
	}
	void ForceStop(float restTime)
	{
		// 追突防止の場合はすぐに適用する
		if (waitTimeSec == 0.0f)
		{
			waitStartTime = GetNowTime();
			waitTimeSec = restTime;
		}
		else
		{
			waitTimeSec = restTime;
		}
	}
    public void RestSec(float wait)
    {
        // Ignored during the 3 s after hitting the player.
        if (isRest == false)
        {
            StartCoroutine(StandbyStop(wait));
        }
    }
    /// <summary>
    /// ターゲットを変更
    /// </summary>
    /// <param name="newTarget">ターゲット画像</param>
    public void TargetChange(GameObject newTarget)
    {
        _target = newTarget;
    }
}
