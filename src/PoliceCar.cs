using UnityEngine;

/// <summary>
/// A police car: chases the target handed to Attach with RivalCar's rules, but follows no
/// checkpoints. Its end takes it out of the EnemyManager.
/// </summary>
public class PoliceCar : RivalCar
{
	protected override void SetFirstTarget()
	{
	}

	// チェックポイントを追わない
	void OnTriggerEnter(Collider collider)
	{
	}

	public override void Fatal(string reason = "")
	{
		ControllerCenter.enemyManager.OnRemoveEnemy(this);
		base.Fatal(reason);
	}
}
