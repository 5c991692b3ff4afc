/*
 * Drives a rigidbody forward with impulses, spins it in place after it bumps into an obstacle, and
 * destroys it when it falls below a height of -1. Pause makes the body kinematic and halts all of
 * this. While tilted more than 15 degrees on x or z, it neither pushes nor turns.
 */
using UnityEngine;

public class Roomba : MonoBehaviour
{
	public enum RoombaState {Stop=0,Run,Turn};
	public enum RoombaType {Normal=0,Old};

	private Rigidbody rb;
	public RoombaType type;

	public RoombaState status = RoombaState.Run;

	public float power = 75.0f;
	private float crazyDuration;
	private float crazyCount;
	private 	float rotPow = 3.0f;
	public Vector3 angle;

	void Start()
	{
		// Scaled once here, so power values set after Start are not scaled.
		power *= WorldData.GlobalParams.gravityScale;
		rb = gameObject.GetComponent<Rigidbody>();
		float r = Random.Range(0.0f,360.0f);
		transform.Rotate(0,r,0);

		rb.centerOfMass = new Vector3(0,0.01f,0);
	}

	public void Pause(bool stop)
	{
		if (stop) {
			status = RoombaState.Stop;
			rb.isKinematic = true;	// fixedupdateでtransform.positionを書き換えてもいいモード
		} else {
			status = RoombaState.Run;
			rb.isKinematic = false;
		}
	}

	void Update()
	{
		if( status == RoombaState.Stop )
		{
			return;
		}
		angle = transform.localEulerAngles;
		float ax = Mathf.Abs(angle.x);
		float az = Mathf.Abs(angle.z);
		// localEulerAngles lie in 0 to 360, so a value from 15 to 345 means a tilt of more than 15
		// degrees either way; the fall check at the end is skipped too.
		if( ax > 15.0f && ax < 345.0f )
		{
			return;
		}
		if( az > 15.0f && az < 345.0f )
		{
			return;
		}

		if( status == RoombaState.Run )
		{
			// Pushes only while the speed is under 11, which caps how much repeated impulses can
			// build up.
			if( rb.GetRelativePointVelocity(Vector3.zero).magnitude < 11.0f)
			{
				rb.AddRelativeForce(Vector3.forward*power,ForceMode.Impulse);
			}
		}
		else if( status == RoombaState.Turn )
		{
			// Turns rotPow degrees per frame for crazyDuration frames, then casts three 4-unit
			// rays, straight ahead and slightly to each side; any hit gives 30 more frames.
			transform.Rotate(Vector3.up*rotPow);
			crazyCount++;
			if( crazyCount >= crazyDuration )
			{
				if( Physics.Raycast(transform.position,transform.forward,4.0f) ||
					Physics.Raycast(transform.position,transform.forward+(transform.right*-0.2f),4.0f) ||
					Physics.Raycast(transform.position,transform.forward+(transform.right*0.2f),4.0f) )
				{
					crazyDuration = 30.0f;
					crazyCount = 0.0f;
					return;
				}
				status = RoombaState.Run;
			}
		}
		if( transform.position.y < -1.0f)
		{
			Reset();
		}
	}
	void OnCollisionEnter (Collision collision)
	{
		string collTag = collision.gameObject.tag;
		if( collTag != "Player" && collTag != "Enemy" && collTag != "Map" )
		{
			// いずれの障害物にも進めなくなった場合
			if( status == RoombaState.Run )
			{
				status = RoombaState.Turn;

				if( type == RoombaType.Normal )
				{
					// Integer Random.Range excludes the upper bound, so this gives 30 to 179
					// frames.
					crazyDuration = Random.Range(30,180);
				}
				else
				{
					crazyDuration = 30.0f;
					int a = Random.Range(0,2);
					if( a == 1)
					{
						// The flipped sign persists, so the Old type keeps this turn direction
						// until another flip.
						rotPow = -rotPow;
					}
				}
				crazyCount = 0;
			}
		}
	}
	private void Reset()
	{
		Destroy(gameObject);
	}
}
