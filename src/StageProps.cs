/*
 * Keeps a prop's home pose and sends a drop event to the game manager when, after the player has
 * touched it, it enters a trigger tagged goalTag. Falling below a height of -10 queues a reset to
 * that pose after 5 seconds, followed by reactivation.
 */
using UnityEngine;
using System.Collections;

public class StageProps : MonoBehaviour
{
	private Vector3 orgPosition;
	private Transform orgTransform;
	private Quaternion orgRotation;
	public string goalTag = "Naraku";
	public int life = 3;
	private bool reachGoal = false;

	private bool hitByPlayer = false;
	private bool resetting = false;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }
	
	/// <summary>
	/// Restores the pose stored in OnEnable, stops all motion and clears the hit, goal and reset
	/// flags, so the prop can score again.
	/// </summary>
	public void Reset()
	{
		gameObject.transform.localPosition = orgPosition;
		gameObject.transform.localRotation = orgRotation;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        life = 3;
        hitByPlayer = false;
        reachGoal = false;
        resetting = false;
    }

    public void OnEnable()
    {
		// Home pose is taken again on every enable, and Reset returns here. Disabling stops a
		// queued reset, so a new one may be queued.
		orgPosition = gameObject.transform.localPosition;
		orgRotation = gameObject.transform.localRotation;
		resetting = false;
    }

	void Update()
	{
		// Below -10 one delayed reset is queued, and Reset allows the next.
		if( gameObject.transform.position.y < -10.0f && !resetting )
		{
			resetting = true;
			DelayReset(5.0f);
		}
	}
	public void DelayReset(float sec)
	{
		StartCoroutine(ToDelete(sec));
	}
	IEnumerator ToDelete(float sec)
	{
		// WaitForSeconds counts scaled Unity time.
		yield return new WaitForSeconds(sec);
			
		Reset();
		gameObject.SetActive(true);
	}


	void OnCollisionEnter(Collision col)
	{
		if( hitByPlayer == false )
		{
			GameObject coll = col.gameObject;
			if( coll.tag == "Player" )
			{
				hitByPlayer = true;
			}
		}
	}
	// Collider.isTriggerをONにしたCollの場合にはこちらで処理する。
	void OnTriggerEnter(Collider collider)
	{
		// An empty goalTag disables scoring, and a prop that has already scored or has not been
		// touched by the player is ignored.
		if (goalTag == string.Empty || reachGoal || !hitByPlayer)
        {
			return;
		}
		GameObject collider_obj = collider.gameObject;

		if( goalTag != string.Empty )
		{
			if (collider_obj.tag == goalTag)
            {
				ReachGoal();
			}
		}
	}

	public void SetGoalObjectTag(string tag)
	{
		// A new tag re-arms the goal, though a player touch is still needed before it counts.
		goalTag = tag;
		reachGoal = false;
	}

	private void ReachGoal()
	{
		if( reachGoal == false )
		{
			// hitByPlayer is cleared but reachGoal stays set until Reset or SetGoalObjectTag, so
			// at most one event is sent until one of those runs.
			reachGoal = true;
			hitByPlayer = false;
			ControllerCenter.gameManager.SendMessage("EmitBallDropEvent",this);
		}
	}


}
