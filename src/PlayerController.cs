/*
 * Drives the player's car in each physics step while accelOn is set. The first touch steers left
 * on the screen's left half and right otherwise. The body then turns toward the ghost's rotation
 * at turnSpeed degrees a second and carries the velocity with it. Trigger contacts end the run on
 * pits or on water while not surfing, report the goal, or collect a drop point's item through
 * GameManager. Skills raise booster, thrust or surfing until a timed SkillEnd clears them, and
 * Reset cancels that timer before a new run.
 */
using UnityEngine;

/// <summary>
/// The player's car (on the Vehicle_N prefabs). While accelOn it drives itself and steers from
/// touches, the body turning toward the ghost's heading. It picks up the items under drop points,
/// and tells GameManager of hits, falls, the stage goal and its end.
/// </summary>
public class PlayerController : CarBehaviour
{
	public bool accelOn;
	public bool nowOnSkill;
	public bool isGearBack { get { return isBack; } }

	public float turnSpeed = 360f;		// ゴーストの向きへの旋回 (度/秒)
	public float cryDuration = 2f;		// 被弾後の無敵時間
	public float hitPower = 8f;

	GameManager gm;
	bool dead;
	bool surfing;
	float cryingUntil;

	void Awake()
	{
		gm = ControllerCenter.gameManager;
	}

	public void Reset()
	{
		// Drops a pending SkillEnd so it cannot fire in the middle of the next run, then clears
		// the skill state at once.
		CancelInvoke("SkillEnd");
		SkillEnd();
		dead = false;
		cryingUntil = 0f;
		isBack = false;
		rb.velocity = Vector3.zero;
		ghost.transform.rotation = transform.rotation;
		vehicleVelocity.transform.rotation = transform.rotation;
	}

	public void BootPlayer()
	{
		MaxThrust = gm.currentCarInfo.maxSpeed;
		Boot(true);
		accelOn = true;
	}

	public void Pause()
	{
		accelOn = false;
		rb.velocity = Vector3.zero;
	}

	public void EngineKill()
	{
		accelOn = false;
	}

	void FixedUpdate()
	{
		if (!accelOn) {
			return;
		}
		// 画面の左半分で左、右半分で右
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).position.x < Screen.width / 2f) {
				SteerLeft();
			} else {
				SteerRight();
			}
		}
		Accelerate();

		// 車体はゴーストの向きへ、速度も車体とともに曲がる
		Quaternion from = transform.rotation;
		Quaternion to = Quaternion.RotateTowards(from, ghost.transform.rotation, turnSpeed * Time.fixedDeltaTime);
		// The velocity turns by the same delta as the body, so a 5° turn this step bends the
		// heading 5° and keeps the speed.
		rb.velocity = (to * Quaternion.Inverse(from)) * rb.velocity;
		transform.rotation = to;
		Vector3 run = new Vector3(rb.velocity.x, 0f, rb.velocity.z);
		// Below 0.5 the heading object keeps its last rotation instead of following a near-zero,
		// unstable direction.
		if (run.magnitude > 0.5f) {
			vehicleVelocity.transform.rotation = Quaternion.LookRotation(run);
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if (dead) {
			return;
		}
		string colTag = collider.tag;
		if (colTag == "Naraku" || (colTag == "Water" && !surfing)) {
			Fatal(colTag);
			return;
		}
		if (colTag == "Finish") {
			gm.TouchStageGoal();
			return;
		}
		Transform holder = collider.transform.parent;
		DropPoint dp = holder == null ? null : holder.GetComponent<DropPoint>();
		if (dp != null && dp.itemObject == collider.gameObject) {
			collider.gameObject.SetActive(false);
			gm.GotItem(dp.itemType, dp.value);
		}
	}

	public override void Fatal(string reason = "")
	{
		// Keeps the game-over event to one per run; Reset clears the flag.
		if (dead) {
			return;
		}
		dead = true;
		accelOn = false;
		rb.velocity = Vector3.zero;
		gm.EmitGameOverEvent(reason);
	}

	public void FallCatCheck(Vector3 pos)
	{
		gm.EmitCatFallEvent(pos);
	}

	public bool IsCrying()
	{
		return Time.time < cryingUntil;
	}

	public void HitForce(Vector3 from)
	{
		Vector3 away = transform.position - from;
		away.y = 0f;
		rb.AddForce(away.normalized * hitPower, ForceMode.Impulse);
	}

	public void HitDamage(int damage)
	{
		cryingUntil = Time.time + cryDuration;
		if (gm.HeartUpDown(-damage) <= 0) {
			Fatal("Arrested");
		}
	}

	public void CarAction_TurboBoost(float duration, float power)
	{
		nowOnSkill = true;
		booster = 1f + power;
		// With power 0.5, booster becomes 1.5, and for a MaxThrust of 20, MaxThrustAddition
		// becomes 5.
		MaxThrustAddition = MaxThrust * 0.5f * power;
		Invoke("SkillEnd", duration);
	}

	public void CarAction_Bomber(Vector3 pos)
	{
		ControllerCenter.enemyManager.Explosion(pos);
		gm.ShakeCamera();
	}

	public void CarAction_Surf(float duration)
	{
		nowOnSkill = true;
		surfing = true;
		Invoke("SkillEnd", duration);
	}

	void SkillEnd()
	{
		nowOnSkill = false;
		surfing = false;
		booster = 1f;
		MaxThrustAddition = 0f;
	}
}
