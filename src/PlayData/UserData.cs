/*
 * Holds game-wide static state: settings, play counters, ad flags, selections, and coin and garage
 * values kept in XOR-masked or bit-packed form.
 */
using UnityEngine;

namespace PlayData {
	public static class UserData {
		static public int maskedCoin=-1;	// -1 mean no initilaized until title from gamedata
		static public int soundVolume=100;
		static public int playcountFromLaunch;
		static public int preparePhase;

		static public long launchTime;
		static public int lastGiftTime;
		static public bool getNowGift;
		static public int totalPlay;

		static public bool adInitializeCalled;
		static public bool adMobIsReady;
		static public int maskPlayCount;
		static public bool needInterstitialReload;

		static public int current_vehicle;
		static public int highscore;
		static public bool scoreRanking;

		static public int garageBit1;
		static public int garageBit2;


		static public int select_level;
		static public int select_stageNo;

		static public int lastSelected_point;
		static public int lastSelected_level;

		static public string clearStageMission = string.Empty;	// this will be key.
		static public string unlockStage = string.Empty;	// this will be key.

		static public int ratePhase;
		static public int gameCenterFailedCount;

		/// <summary>
		/// Unmasks the coin count and adds the amount without storing the result; e.g. 500 coins
		/// and -200 give 300, which the caller masks again.
		/// </summary>
		static public int TestAddSubCoin(int plusMinus) {	// use plus N or minus N
			return (maskedCoin^LocalData.MaskCode)+plusMinus;
		}

		/// <summary>
		/// Vehicles 0 to 31 set a bit in garageBit1 and higher numbers set one in garageBit2;
		/// vehicle 35 sets bit 3 (mask 8) of garageBit2, and the updated word is returned.
		/// </summary>
		static public int SetGarageBit(int vehicleNo) {
			int bitShift;
			int maskToSet;
			if(vehicleNo<32) {
				bitShift=vehicleNo;
				maskToSet=(1 << bitShift);
				garageBit1|=maskToSet;
				return garageBit1;
			}
			
			bitShift=vehicleNo-32;
			maskToSet=(1 << bitShift);
			garageBit2|=maskToSet;
			return garageBit2;
		}
	}
}
