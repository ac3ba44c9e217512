/*
 * Job codes are numbered 1 to 20. No member has the value 0, so a default JobType value has no
 * name.
 */
namespace RennoFen.GMTool.CommonUtil{
		public enum JobType : int{
			Fighter =1,
			Magician =2,
			Archer =3,
			Thief =4,
			Knight =5,
			Warrior =6,
			Mage =7,
			BattleMage =8,
			Hunter =9,
			Ranger =10,
			Clown =11,
			Assassin =12,
			Paladin =13,
			Gladiator =14,
			Wizard =15,
			WarMage =16,
			Trapper =17,
			Sniper =18,
			Dancer =19,
			Ninja =20 
			} ;
		}
