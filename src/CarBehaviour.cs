/*
 * Drives a rigidbody car. Update caps forward speed every frame. Accelerate, called from outside,
 * pushes the car forward while it touches ground and tracks jumps; a stuck timer then either calls
 * Fatal or starts a timed reverse. SteerRight and SteerLeft feed Yawing, which turns only the
 * ghost object when moving forward and hands off to YawBack when reversing. The fields thrust,
 * isBack, stopTimeStart, slowTimeStart and reverseTimeStart carry state between calls, and a timer
 * value of 0 means the timer is not running. Start must find the VehicleGhost and VehicleVelocity
 * objects before any steering call.
 */
using System;

using UnityEngine;

using DebugUtil;

public class CarBehaviour : MonoBehaviour
{
// Inherit
    protected Rigidbody rb;

// Speed
    protected float thrust;
    /// <summary>
    /// Update and Yawing treat MaxThrust + MaxThrustAddition as the cap on local forward speed.
    /// </summary>
    protected float MaxThrust;
    protected float MaxThrustAddition;
    /// <summary>
    /// Holds the Time.time at which forward speed first fell below MinThrust. It is 0 while the
    /// timer is off, so every exit from the stop check resets it to 0.
    /// </summary>
    protected float stopTimeStart; // 速度ゼロからの計測
    /// <summary>
    /// Low-speed timer used while driving forward; after one second below MinThrust it restores
    /// control.
    /// </summary>
    protected float slowTimeStart;
    protected bool isBack;


//  バック時
    private float reverseTimeStart;
    /// <summary>
    /// Cleared when the car sinks below y -0.5. Boot, the low-speed timer or JumpCheck set it
    /// again. While it is false, leaving the ground does not start a jump.
    /// </summary>
    protected bool controllable;
    /// <summary>
    /// Force magnitude read once when the object is created. The forward and reverse pushes scale
    /// it by booster, and the over-speed brake impulse scales it by -0.072.
    /// </summary>
    float new_speed = WorldData.GlobalParams.mycar_speed;
    protected float booster = 1f;

    /// 下回ったら加速
    protected float MinThrust = 1.8f;
    /// <summary>
    /// Seconds spent below MinThrust before Accelerate treats the car as stopped.
    /// </summary>
    protected float STOP_LIMIT_TIME = 1.0f;
    protected float SLOW_LIMIT_TIME = 2.0f;
    private Vector3 backOriginPosition = new Vector3(0f, 0f, 0f);
    private Vector3 backEndPosition = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Length in seconds of the reverse phase that Accelerate starts.
    /// </summary>
    private float REVERSE_DURATION_TIME = 1f;



// Direction
    /// 旋回可能な速度
    float Steering_Ok_Thrust = 4.5f;

    /// 推進力に対する旋回量。パトカーより気持ち大きめ
    private float steerForce = 4f;
    private float steerForceMax = 4.5f;

//  Front Sprites
    public GameObject[] sprites;

// for DEBUG
    public int hp = 100;

    /// メインの車体位置
    [HideInInspector] public float stable_y;


//  The Car is  not flying when land or road
    private bool contactPatch = true;


//  Skidding Control
    public ParticleSystem skidEmiterR;
    public ParticleSystem skidEmiterL;



    protected float mapChipSize = 0f;


// A Jump
    bool jumper;
    /// <summary>
    /// Ground-plane (x, z) positions at take-off and landing; the distance between them decides
    /// whether a landing leaves skid marks.
    /// </summary>
    Vector2 jumpPoint_start;
    Vector2 jumpPoint_end;


// Ghost Object
    protected GameObject vehicleVelocity;
    /// <summary>
    /// Forward steering rotates only ghost. Reverse steering rotates ghost and vehicleVelocity
    /// together with the car. Skid detection compares the yaw of vehicleVelocity with the car's
    /// yaw.
    /// </summary>
    protected GameObject ghost;
    protected GameObject majorObj;



    //    Switch
    protected void Boot(bool sw)
    {
        // Boot(true) stores the current height in stable_y; the car is snapped back to that height
        // when a reverse ends.
        controllable = sw;
        if (sw)
        {
            stable_y = transform.position.y;
        }
    }

    // Use this for initialization
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        hp = 100;

        // Moves the centre of mass 0.2 units forward along local z.
        rb.centerOfMass = new Vector3(0, 0, 0.2f);
        // Looked up by name once; BackSteer, YawBack, Yawing and VelocityFollow all dereference
        // these objects.
        vehicleVelocity = GameObject.Find("VehicleVelocity");
        ghost = GameObject.Find("VehicleGhost");
        majorObj = gameObject;
    }


    // Update is called once per frame
    void Update()
    {
        // Velocity expressed in local space, so z is the speed along the car's nose and is
        // negative while backing up.
        Vector3 lv = transform.InverseTransformDirection(rb.velocity);
        thrust = lv.z; // 進行方向と速度ベクトルの座標系で差分を取る

        // 最高速度制限
        if (thrust > MaxThrust + MaxThrustAddition)
        {
            // Only the local z component is clamped; sideways and vertical speed stay. For
            // example, local (1, 0, 12) with a cap of 10 becomes (1, 0, 10).
            lv.z = MaxThrust + MaxThrustAddition;
            rb.velocity = transform.TransformDirection(lv);
        }
    }

    // 衝突死
    public virtual void Fatal(string reason = "")
    {

    }

    // 加速
    public void Accelerate()
    {

        // Stop detection runs only while driving forward.
        if (isBack == false)
        {
            if (thrust < MinThrust)
            {
                if (stopTimeStart == 0)
                {
                    stopTimeStart = Time.time;
                }
                // After STOP_LIMIT_TIME seconds of low speed, exactly one of four outcomes
                // follows: flipped, clear road ahead, boxed in, or start reversing.
                if ((Time.time - stopTimeStart) > STOP_LIMIT_TIME) // 加速が０なら
                {
                    float zr = rb.transform.rotation.eulerAngles.z;
                    float xr = rb.transform.rotation.eulerAngles.x;
                    // Euler angles lie in 0..360, so the test 45 < a < 315 means a tilt of more
                    // than 45 degrees either way. A roll of z 350 passes, while z 90 counts as
                    // flipped. A height of 3.6 or more also counts as flipped.
                    if ((zr > 45 && zr < 315) || (xr > 45 && xr < 315) || transform.position.y >= 3.6f)
                    {
                        // 引っくり返っている
                        Trace.Log("ひっくりかえっている");
                        stopTimeStart = 0;
                        Fatal("upsidedown");
                        return;
                    }

                    // Three 2-unit rays go forward from the centre and from 0.75 units to each
                    // side. If none hits, nothing blocks the nose, so only the timer restarts and
                    // no reverse begins.
                    if (Physics.Raycast(transform.position, transform.forward, 2.0f) == false
                        && Physics.Raycast(transform.position + transform.right * 0.75f, transform.forward, 2.0f) == false
                        && Physics.Raycast(transform.position + transform.right * -0.75f, transform.forward, 2.0f) == false
                        )
                    {
                        // 停止後直線
                        Trace.Log("壁がない");
                        isBack = false;
                        stopTimeStart = 0;
                      
                        return;
                    }

                    // Hits within 4 units to the front and back and 2 units on both sides mean the
                    // car is boxed in.
                    if (RayCastTest(transform.forward, 4) && RayCastTest(-transform.forward, 4)
                        && RayCastTest(transform.right, 2) && RayCastTest(-transform.right, 2))
                    {
                        stopTimeStart = 0;
                        Fatal("busted");
                        return;
                    }

                    // Otherwise the reverse starts: timers reset, velocity is zeroed and the start
                    // time is recorded. Later calls then take the reverse branches further down.
                    stopTimeStart = 0;
                    slowTimeStart = 0;
                    reverseTimeStart = Time.time;
                    rb.velocity = Vector3.zero;
                    backOriginPosition = transform.position;
                    isBack = true;
                    // Back Start
                }
            }
            else
            {
                stopTimeStart = 0; // 加速中
            }
        }

        if (isBack == false)
        {
            float waisty = transform.position.y;

            // A single 0.3-unit ray straight down from the centre decides ground contact;
            // SteerRight and SteerLeft also read contactPatch.
            contactPatch = Physics.Raycast(transform.position, -transform.up, 0.3f);


            if (jumper == true)
            {
                // ポート、スターボート側の前輪がタイヤが着陸してたのでRayCastを追加。
                Vector3 startr = transform.right * 0.6f + transform.forward * -0.5f;
                Vector3 startl = transform.right * -0.6f + transform.forward * -0.5f;
                bool stest1 = Physics.Raycast(transform.position + startr, -transform.up, 0.3f);
                bool stest2 = Physics.Raycast(transform.position + startl, -transform.up, 0.3f);
                // While airborne, a hit from any of the three rays counts as ground contact.
                contactPatch = contactPatch | stest1 | stest2;
            }

            if (contactPatch)
            { // 地表に接している
                // Forward force is applied only on grounded frames; airborne frames add nothing.
                rb.AddRelativeForce(Vector3.forward * new_speed * booster);

                if (contactPatch && jumper == true)
                { // 着陸したらジャングルジム の上はＯＫ
                    jumper = false;
                    // Landing cancels the pending forced-landing check.
                    CancelInvoke("JumpCheck");
                    jumpPoint_end = new Vector2(transform.position.x, transform.position.z);

                    float jumpDistance = Vector2.Distance(jumpPoint_start, jumpPoint_end);
                    // Only jumps longer than 0.5 units over the ground plane leave skid marks.
                    if (jumpDistance > 0.5f)
                    {
                        Trace.Log("～着地！ " + jumpDistance);
                        PlaySkidMark();
                    }
                    isBack = false;
                }
            }
            else if (jumper == false && controllable == true)
            { // !contactPatch 飛んでる
                Trace.Log("とんで～");
                jumper = true;
                // Schedules JumpCheck 4 seconds after take-off in case the car never registers a
                // landing.
                Invoke("JumpCheck", 4.0f);
                jumpPoint_start = new Vector2(transform.position.x, transform.position.z);
            }

            // 速度がかなり落ちてしまった場合（後輪空転）は、加速させる
            if (thrust < MinThrust)
            {
                if (slowTimeStart == 0)
                {
                    slowTimeStart = Time.time;
                }
                // After one second of low speed, control is restored and the timer restarts.
                if ((Time.time - slowTimeStart) > 1.0f)
                {
                    if (controllable == false)
                    {
                        controllable = true;
                    }
                    slowTimeStart = 0;
                }
            }
            else
            { // 加速中
                slowTimeStart = 0;
            }

            // 車体が沈みこんだら制御不能
            if (waisty < -0.5f)
            {
                controllable = false;
            }

        }
        else if (Time.time - reverseTimeStart < REVERSE_DURATION_TIME) // バック計測
        {
            // During the reverse window, no backward push is applied while pitch is between 17 and
            // 343 degrees. None is applied either once the local speed magnitude reaches the cap.
            float xa = Mathf.Abs(transform.localRotation.eulerAngles.x);
            if (xa > 17 && xa < 343)
            {
            } // 前輪旋回制限角度の３倍
            else if (Mathf.Abs(thrust) < MaxThrust + MaxThrustAddition)
            { // 最高速度以下。バックなのに非常識な最高速度にならないように
                rb.AddRelativeForce(Vector3.back * new_speed * booster);
            }
            // The boxed-in test is repeated on every reverse frame, using the same distances as
            // the stop check.
            if (RayCastTest(transform.forward, 4) && RayCastTest(-transform.forward, 4)
                && RayCastTest(transform.right, 2) && RayCastTest(-transform.right, 2))
            {
                stopTimeStart = 0;
                Fatal("busted");
                return;
            }
        }
        else
        {
            // Reverse over.
            isBack = false;
            // The reverse is over: timers and velocity are cleared, and the car is snapped to the
            // stable_y height recorded by Boot.
            reverseTimeStart = 0;
            stopTimeStart = 0;
            slowTimeStart = 0;
            rb.velocity = Vector3.zero;

            Vector3 reversepos = transform.position;
            transform.position = new Vector3(reversepos.x, stable_y, reversepos.z);


            backEndPosition = transform.position;

            // バック終了時
            int count = 0;
            // These rays are longer than in the stop check: 5 units to the front and back, 3 to
            // the sides. The run ends only when all four hit.
            if (RayCastTest(transform.forward, 5.0f))
            {
                count++;
                Trace.Log("前");
            }
            if (RayCastTest(-transform.forward, 5.0f))
            {
                count++;
                Trace.Log("後");
            }
            if (RayCastTest(transform.right, 3.0f))
            {
                count++;
                Trace.Log("右");
            }
            if (RayCastTest(-transform.right, 3.0f))
            {
                count++;
                Trace.Log("左");
            }
            if (count >= 4)
            {
                stopTimeStart = 0;
                Fatal("dead end");
                return;
            }

            rb.AddRelativeForce(Vector3.forward * 0.01f); // バック終了後の大回転を止めるため
        }
    }

    // 浮きすぎて着陸できず、制御不能も面白くないので強制着陸
    void JumpCheck()
    {
        // Runs 4 seconds after take-off. If the car is still flagged airborne, slow and
        // non-kinematic, it clears the jump and returns control.
        if (jumper && thrust <= MinThrust && rb.isKinematic == false)
        {
            Trace.Log("Engine Blow " + rb.isKinematic);
            jumper = false;
            controllable = true;
        }
    }

    /// <summary>
    /// Returns true when any collider lies within distance along vDir from the car's centre; the
    /// hit details are discarded.
    /// </summary>
    internal bool RayCastTest(Vector3 vDir, float distance)
    {
        Ray myRay = new Ray(transform.position, vDir);
        RaycastHit rch;
        return Physics.Raycast(myRay, out rch, distance);
    }

    public void SteerRight()
    {
        // Steering is ignored at or below Steering_Ok_Thrust in either direction, and while the
        // car is airborne.
        if (Mathf.Abs(thrust) <= Steering_Ok_Thrust
            || contactPatch == false)
        {
            return;
        }
        Yawing(steerForce);
    }

    public void SteerLeft()
    {
        if (Mathf.Abs(thrust) <= Steering_Ok_Thrust
            || contactPatch == false)
        {
            return;
        }
        Yawing(-steerForce);
    }

    /// <summary>
    /// Rotates the velocity by force degrees about y, flips it by 180 degrees and points the car,
    /// ghost and vehicleVelocity that way; the velocity itself is left unchanged. Zero force or
    /// zero velocity does nothing.
    /// </summary>
    void BackSteer(float force)
    {
        float steer = force;
        if (0 == steer)
        {
            return;
        }
        Vector3 explode = Quaternion.Euler(new Vector3(0, steer, 0)) * rb.velocity;
        if (explode != Vector3.zero)
        {
            explode = Quaternion.Euler(new Vector3(0, 180, 0)) * explode;
            Quaternion qt = Quaternion.LookRotation(explode);
            transform.rotation = qt;

            ghost.transform.rotation = qt;
            vehicleVelocity.transform.rotation = qt;

        }
    }

    /// <summary>
    /// Rotates the velocity by force degrees about y and aligns the car, ghost and vehicleVelocity
    /// with it. For example, force 4 while reversing becomes 3.6 degrees.
    /// </summary>
    internal void YawBack(float force)
    {
        if (isBack == true)
        {
            force = force * 0.9f; // 旋回性能をかなり落として横回転を抑制する #223
        }
        float steer = force;
        if (0 == steer)
        {
            return;
        }
        Vector3 explode = Quaternion.Euler(new Vector3(0, steer, 0)) * rb.velocity;
        if (explode != Vector3.zero)
        {
            if (isBack)
            {
                // While reversing, vertical velocity is dropped. The heading is turned 180 degrees
                // so the nose faces away from the backward travel.
                rb.velocity = new Vector3(explode.x, 0, explode.z);
                explode = Quaternion.Euler(new Vector3(0, 180, 0)) * explode;
            }
            else
            {
                rb.velocity = explode;
            }
            Quaternion qt = Quaternion.LookRotation(explode);
            transform.rotation = qt;

            ghost.transform.rotation = qt;
            vehicleVelocity.transform.rotation = qt;

        }
    }

    /// <summary>
    /// When reversing, steer is negated before YawBack, so turning while backing is mirrored.
    /// </summary>
    void Yawing(float steer)
    {
        if (isBack)
        {
            YawBack(-steer);
        }
        else
        {
            if (thrust >= MaxThrust + MaxThrustAddition)
            {
                // At or above the cap, each steer call applies a backward impulse of 0.072 ×
                // new_speed.
                rb.AddRelativeForce(Vector3.forward * (new_speed * -0.072f), ForceMode.Impulse);
            }

            // Only the ghost is turned here. A skid starts when the vehicleVelocity heading differs
            // from the car by over 42 degrees. DeltaAngle handles the 0/360 wrap.
            ghost.transform.Rotate(new Vector3(0, steer, 0));
            float carRot = transform.eulerAngles.y;
            float vRot = vehicleVelocity.transform.eulerAngles.y;

            float deltaRot = Mathf.Abs(Mathf.DeltaAngle(carRot, vRot));

            if (deltaRot > 42)
            {
                PlaySkidMark();
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// 機体の進行方向に速度ベクトルを強制的に合わせる。
    /// 機体の挙動がおかしくなるので非推奨。
    ///
    /// </summary>
    ///
    protected void VelocityFollow()
    {
        Vector3 vel;
        vel = rb.velocity;
        float spd = new Vector3(vel.x, 0f, vel.z).magnitude;
        // Horizontal speed and y velocity are kept, and the horizontal direction is forced along
        // the vehicleVelocity forward.
        vel.x = spd * vehicleVelocity.transform.forward.normalized.x;
        vel.z = spd * vehicleVelocity.transform.forward.normalized.z;

        rb.velocity = vel;
    }

    /// <summary>
    /// 車体がカーブしたときにスキッド痕をつける
    /// </summary>
    protected void PlaySkidMark()
    {
        // Both emitters start together, gated only on the right one's state, so calls made while
        // it is playing do not restart them.
        if (!skidEmiterR.isPlaying)
        {
            skidEmiterR.Play();
            skidEmiterL.Play();
        }
    }
}
