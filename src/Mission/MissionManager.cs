using UnityEngine;
using PlayData;

namespace Mission {
	public enum MissionType {
		EndlessMode,
		CheeseCollect,
		Pitfall,
		BallKick,
		TimeTrial,
		Race,
	}

	public enum MissionLevel {
		Easy = 0,
		Normal,
		Hard,
	}

	/// <summary>
	/// The missions of the nine stages, three levels each; the clear marks (UserData.clearStageMission,
	/// saved as "passed") and the record times; and the running mission with its count and time limit.
	/// </summary>
	public class MissionManager : MonoBehaviour {
		// ステージごとに Easy, Normal, Hard の {ミッション, ノルマ(-1:なし), 制限時間(秒), パトカー数}
		static readonly int[,,] missions = new int[,,] {
			{ { 0, -1, 0, 3 }, { 0, -1, 0, 4 }, { 0, -1, 0, 5 } },			// とにかく逃げろ
			{ { 1, 10, 60, 1 }, { 1, 20, 60, 2 }, { 1, 30, 60, 3 } },		// チーズを集めろ
			{ { 2, 1, 60, 2 }, { 2, 2, 60, 3 }, { 2, 3, 60, 4 } },			// 落とし穴
			{ { 5, -1, 40, 0 }, { 5, -1, 30, 0 }, { 5, -1, 25, 0 } },		// ワープの迷宮
			{ { 4, 1, 60, 0 }, { 4, 2, 90, 0 }, { 4, 3, 120, 0 } },			// サーキット
			{ { 3, 1, 60, 0 }, { 3, 2, 60, 1 }, { 3, 3, 60, 2 } },			// サッカー
			{ { 4, 2, 90, 0 }, { 4, 3, 120, 0 }, { 4, 4, 150, 0 } },		// サーキット
			{ { 1, 8, 60, 1 }, { 1, 12, 60, 2 }, { 1, 16, 60, 3 } },		// マグマ
			{ { 5, -1, 40, 0 }, { 5, -1, 30, 0 }, { 5, -1, 20, 0 } },		// クロッシーロード
		};
		static readonly int[] clearBonus = { 30, 60, 100 };

		int norm;
		int achieve;
		bool running;

		public MissionType GetMissionType(int stage, MissionLevel level) {
			return (MissionType)missions[stage, (int)level, 0];
		}
		public int GetNorm(int stage, MissionLevel level) {
			return missions[stage, (int)level, 1];
		}
		public int GetTimeLimit(int stage, MissionLevel level) {
			return missions[stage, (int)level, 2];
		}
		public int GetNumberOfEnemy(int stage, MissionLevel level) {
			return missions[stage, (int)level, 3];
		}
		public int GetMissionClearBonus(MissionLevel level) {
			return clearBonus[(int)level];
		}

		// エンドレスは空（ゲーム側の文言を使う）
		public string GetDescription(int stage, MissionLevel level) {
			int n = GetNorm(stage, level);
			switch (GetMissionType(stage, level)) {
				case MissionType.CheeseCollect:
					return "チーズを" + n + "こ集めろ！";
				case MissionType.Pitfall:
					return "パトカーを落とし穴に" + n + "台落とせ！";
				case MissionType.BallKick:
					return "ボールをゴールに" + n + "回入れろ！";
				case MissionType.TimeTrial:
					return "サーキットを" + n + "周しろ！";
				case MissionType.Race:
					return "ゴールまでたどり着け！";
			}
			return string.Empty;
		}
		public string GetShortDescription(int stage, MissionLevel level, bool withTime = false) {
			int n = GetNorm(stage, level);
			MissionType type = GetMissionType(stage, level);
			string[] texts = { "とにかく逃げろ！", "チーズ " + n + "こ", "落とし穴 " + n + "台", "ゴール " + n + "回", n + "周", "ゴールへ！" };
			string text = texts[(int)type];
			if (withTime && type != MissionType.EndlessMode) {
				text += " (制限時間 " + GetTimeLimit(stage, level) + "秒)";
			}
			return text;
		}

		// クリア印は ",ステージ-レベル" の並び
		static string Mark(int stage, int level) {
			return stage + "-" + level;
		}
		public bool IsCleard(int stage, int level) {
			return System.Array.IndexOf(UserData.clearStageMission.Split(','), Mark(stage, level)) >= 0;
		}
		public string AddClearMark(int stage, int level) {
			if (!IsCleard(stage, level)) {
				UserData.clearStageMission += "," + Mark(stage, level);
			}
			return UserData.clearStageMission;
		}
		public bool IsAllClear() {
			for (int stage = 0; stage < missions.GetLength(0); stage++) {
				for (int level = 0; level < missions.GetLength(1); level++) {
					if (!IsCleard(stage, level)) {
						return false;
					}
				}
			}
			return true;
		}

		// 記録は1/100秒、0は記録なし
		public int LoadRecordTime100(int stage, int level) {
			return LocalData.GetIntData("record_" + Mark(stage, level));
		}
		public bool CompareRecordTime100(int stage, int level, int time100) {
			int record = LoadRecordTime100(stage, level);
			if (record != 0 && time100 >= record) {
				return false;
			}
			LocalData.SetIntData("record_" + Mark(stage, level), time100);
			LocalData.Save();
			return true;
		}

		/// <summary>
		/// Counts from 0; when the time limit runs out GameManager.Mission_TimeUpCallBack is called.
		/// </summary>
		public void StartMission(int stage, MissionLevel level) {
			norm = GetNorm(stage, level);
			achieve = 0;
			running = true;
			CancelInvoke("TimeUp");
			Invoke("TimeUp", GetTimeLimit(stage, level));
		}
		void TimeUp() {
			running = false;
			ControllerCenter.gameManager.Mission_TimeUpCallBack();
		}
		public void Close() {
			CancelInvoke("TimeUp");
			running = false;
		}
		/// <summary>
		/// -1 when the event doesn't count (no mission running, no norm, or the norm already reached);
		/// else counts it and returns what is left to the norm. GameManager has checked the type.
		/// </summary>
		public int Dispatch(MissionType type, int stage, object param) {
			if (!running || norm < 0 || IsCompleted()) {
				return -1;
			}
			achieve++;
			return norm - achieve;
		}
		public int GetAchieve() {
			return achieve;
		}
		public bool IsCompleted() {
			return norm >= 0 && achieve >= norm;
		}
	}
}
