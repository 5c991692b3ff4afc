namespace WorldData {
	/// <summary>
	/// Settings of the world and of the rules. maxEnemyNum and RateUs_Value change in play.
	/// </summary>
	public static class GlobalParams {
		public static int mapChipSizeLarge = 60;		// 街・デザインマップのチップ
		public static int mapChipSizeSmall = 15;		// サーキットのチップ
		public static float mycar_speed = 20f;			// 自機の推進力
		public static float mycar_maxThrustBase = 20f;	// 自機の最高速度の基準
		public static float enemy_speed = 11f;
		public static float enemy_rotSpeed = 108f;
		public static float gravityScale = 0.1f;		// ルンバの推進力の倍率
		public static float PlayCameraSize = 12f;
		public static int maxEnemyNum = 3;
		public static int checkPointNorma = 5;			// チェックポイントが出るチーズの数
		public static int Norma_PlayAD = 3;				// 動画ボタンのプレイ回数
		public static int Norma_GetGift = 2;			// プレゼントのプレイ回数
		public static int Norma_Share = 3;				// シェアのプレイ回数
		public static int RateUs_Value = 100;
		public static int Present_Value = 50;
		public static string screenShot_filename = "screenshot.png";
	}
}
