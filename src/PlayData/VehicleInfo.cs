/*
 * Builds the fixed vehicle table with prices, stamina, skills, ownership, drift and top speed, and
 * turns those values into star ratings and skill descriptions. Speeds are multiples of
 * mycar_maxThrustBase, read when the table is built. CalcStar's speed scale uses the same 0.8 to
 * 1.5 multiples, so the two must change together. Lookups and purchases index db by vehicle
 * number, which equals each entry's id.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PlayData {
	public class Spec {
		public int id;
		public string name;
		public int cost;
		public int stamina;
		public SkillType skill;
		public int skillStock;
		public int own;
		public float drift;
		public float maxSpeed;
		/// <summary>
		/// Arguments arrive as cost, stamina, skill, skill stock, ownership, drift and speed; own 1
		/// marks an owned vehicle, which only vehicle 0 starts as.
		/// </summary>
		public Spec(int i,string n,int c,int hp,SkillType sk, int ss, int o, float df, float sp) {
			id=i;
			name=n;
			cost=c;
			stamina=hp;
			skill=sk;
			own=o;
			drift=df;
			maxSpeed=sp;
			skillStock = ss;
		}
	};
	
	public class VehicleInfo  {
		public List<Spec> db;

		/// <summary>
		/// Indexed by vehicle number when the table is built, so its order must match db.
		/// </summary>
		public string[] NameTable = new string[] {"ChuChu","Dog","PiyoPiyo","Bat","Tcar",
												  "Ghost","Kangaroo","Chu Dash","Marmalade",
												  "Dragon","Tyrannon",
												  "BabyCar","Dung beetle","Daibutsu","Neko"};
		public VehicleInfo() {
			// These drift values feed the grip stars: 0.4 gives 2, 0.1 gives 4 and 0.08 gives 5.
			float driftGaugeOrg=0.4f;
			float driftGaugePlus=0.4f-0.16f;
			float driftGaugePlusSpr=0.08f;
			float driftGaugePlusCar=0.1f;
			float speedGaugeOrg=WorldData.GlobalParams.mycar_maxThrustBase*0.8f;
			float speedGaugePlus=WorldData.GlobalParams.mycar_maxThrustBase*0.975f;
			float speedGaugePlus2=WorldData.GlobalParams.mycar_maxThrustBase*1.15f;
			float speedGaugePlus2_spr=WorldData.GlobalParams.mycar_maxThrustBase*1.325f;
			float speedGaugePlus3_spr=WorldData.GlobalParams.mycar_maxThrustBase*1.5f;

			db=new List<Spec> () {
				new Spec (0,NameTable[0],      0,3,SkillType.Boost,   1, 1, driftGaugeOrg,speedGaugePlus2),
				new Spec (1,NameTable[1],    200,2,SkillType.Bomber,  1, 0, driftGaugeOrg,speedGaugePlus2_spr),
				new Spec (2,NameTable[2],      0,2,SkillType.Surfer,  1, 0, driftGaugePlus,speedGaugePlus2),
				new Spec (3,NameTable[3],    300,1,SkillType.Boost,   1, 0, driftGaugeOrg,speedGaugePlus2_spr),
				new Spec (4,NameTable[4],    800,4,SkillType.Surfer,  1, 0, driftGaugeOrg,speedGaugePlus),
				new Spec (5,NameTable[5],    800,1,SkillType.Surfer,  1, 0, driftGaugePlusCar,speedGaugePlus2_spr),
				new Spec (6,NameTable[6],    500,2,SkillType.Boost,   1, 0, driftGaugePlusCar,speedGaugePlus2 ),

				new Spec (7,NameTable[7] ,   500,3,SkillType.Surfer,  1, 0, driftGaugePlus,speedGaugePlus2_spr),
				new Spec (8,NameTable[8] ,   500,2,SkillType.Bomber,  1, 0, driftGaugeOrg,speedGaugePlus2_spr),
				new Spec (9,NameTable[9] ,   2000,4,SkillType.Bomber,  2, 0, driftGaugePlus,speedGaugePlus),
				new Spec (10,NameTable[10] ,  1000,4,SkillType.Surfer,  1, 0, driftGaugePlus,speedGaugePlus),
				
				new Spec (11,NameTable[11] ,  1000,1,SkillType.Boost,   1, 0, driftGaugePlusCar,speedGaugePlus2_spr),
				new Spec (12,NameTable[12], 1000,3,SkillType.Bomber,  2, 0, driftGaugePlusCar,speedGaugePlus),
				new Spec (13,NameTable[13], 1500,2,SkillType.Surfer,  1, 0, driftGaugePlusCar,speedGaugePlus2),
				new Spec (14,NameTable[14],   22,4,SkillType.Bomber,  3, 0, driftGaugePlusSpr,speedGaugePlus3_spr),
			};
		}

		public int CalcStar(string section,float val) {
			int result=1;

			if(section=="grip") {
				if(val>=0.4f) {
					result=2;
				} else if (val>=0.24f) {
					result=3;
				} else if (val>=0.1f) {
					result=4;
				} else {
					result=5;
				}
			} else if(section=="speed") {
				// Maps val linearly from 0.8 to 1.5 times the base thrust onto 0 to 5 stars: 1.325
				// times gives rate 0.25 and 4 stars, and 0.975 times gives rate 0.75 and 1 star.
				float limitMax=1.5f;
				float limitMin=0.8f;
				float range=WorldData.GlobalParams.mycar_maxThrustBase*limitMax-WorldData.GlobalParams.mycar_maxThrustBase*limitMin;
				float rate=((WorldData.GlobalParams.mycar_maxThrustBase*limitMax)-val)/range;

				result=Mathf.RoundToInt(5f-(5f*rate));

			} else if(section=="hp") {
				// Stamina is used directly as the star count; unknown sections keep the default of
				// 1.
				result=(int)val;
			}

			return result;


		}

		public Spec GetVehicleData(int no) {
			Spec result=null;
			// Numbers at or above the count give null; a negative number reaches the list indexer,
			// which throws.
			if(no<db.Count) {
				result=db[no];
			}
			return result;
		}

		public bool BuyIt(int no) {
			// db index should match
			if(no<db.Count) {
				// Only the in-memory entry changes here.
				db[no].own=1;
				return true;
			}
			return false;
		}

		public string GetSkillText(Spec db) {
			SkillType st=db.skill;
			
			string result="なし";
			// Bomber text shows the skill stock instead of a duration; skills not in the switch
			// keep the default text.
			int duration=(int)GetSkillDuration(st);
			
			switch(st) {
			case SkillType.Boost:
			case SkillType.HiBoost:
				result=duration.ToString()+"秒間、加速することができる！";break;
			case SkillType.Bomber:
				result="敵をふき飛ばす！"+" ✕ "+db.skillStock.ToString();break;
			case SkillType.Surfer:
				result=duration.ToString()+"秒間、水の上を走ることができる！";break;
			}
			return result;
		}

		public float GetSkillDuration(SkillType type,int level=0) {

			float result=0f;

			// Every listed skill lasts 5 s at any level; other types give 0.
			switch(type) {
			case SkillType.Boost:
			case SkillType.Bomber:
			case SkillType.HiBoost:
			case SkillType.Ghost:
			case SkillType.Surfer:
				result=5f;break;
			}

			return result;
		}

		public int GetTotal() {
			return db.Count;
		}
	}
}
