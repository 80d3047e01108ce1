/*
 * Job codes; the negative values are categories that Rank expands into lists of codes, and Baby is
 * an offset that Rank adds to a base code.
 */
namespace LibRoz
{
	public enum Job
	{
		// category
		All = -1,
		AllFirst = -2,
		AllSecond = -3,
		AllFirstTranscendent = -4,
		AllSecondTranscendent = -5,

		Novice = 0,
		Swordsman = 1,
		Magician = 2,
		Archer = 3,
		Acolyte = 4,
		Merchant = 5,
		Thief = 6,
		Knight = 7,
		Priest = 8,
		Wizard = 9,
		Blacksmith = 10,
		Hunter = 11,
		Assassin = 12,
		TaeKwonKid = 13,
		Crusader = 14,
		Monk = 15,
		Sage = 16,
		Rogue = 17,
		Alchemist = 18,
		Bard = 19,
		Dancer = 20,
		/// <summary>
		/// A baby Ninja does not follow the Baby offset; Rank uses 4222 for it.
		/// </summary>
		Ninja = 25,
		NoviceHigh = 4001,
		SwordsmanHigh = 4002,
		MagicianHigh = 4003,
		ArcherHigh = 4004,
		AcolyteHigh = 4005,
		MerchantHigh = 4006,
		ThiefHigh = 4007,
		LordKnight = 4008,
		HighPriest = 4009,
		HighWizard = 4010,
		Whitesmith = 4011,
		Sniper = 4012,
		AssassinCross = 4013,
		TaekwonMaster = 4014,
		Paladin = 4015,
		Champion = 4016,
		Professor = 4017,
		Stalker = 4018,
		Creator = 4019,
		Minstrel = 4020,
		Gypsy = 4021,

		Baby = 4023, // add it with other jobs to get baby
    }
}
