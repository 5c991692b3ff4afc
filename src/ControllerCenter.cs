using UnityEngine;

/// <summary>
/// The main parts of the running scenes, set by their owners so that the others can reach them.
/// </summary>
public static class ControllerCenter {
	public static GameObject gameMasterObject;
	public static GameManager gameManager;
	public static PanelController panelController;
	public static PlayerController playerController;
	public static EnemyManager enemyManager;
	public static SoundManager soundManager;
}
