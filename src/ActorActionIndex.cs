/// <summary>
/// Pool slots of the abilities that the monster brains use; the number ends the name.
/// </summary>
public enum ActorActionIndex {
	KODAMA_ACTION_1 = 1,
	KODAMA_ACTION_2 = 2,
	KODAMA_ACTION_4 = 4,

	MOURYOU_ACTION_1 = 1,
	MOURYOU_ACTION_2 = 2,
	MOURYOU_ACTION_4 = 4,

	NEKOMATA_ACTION_1 = 1,
	NEKOMATA_ACTION_2 = 2,
	NEKOMATA_ACTION_3 = 3,
	NEKOMATA_ACTION_4 = 4,

	NEKOMATA_DEMON_ACTION_1 = 1,

	NOPPERABOU_ACTION_1 = 1,

	NURIKABE_ACTION_1 = 1,
	NURIKABE_ACTION_2 = 2,
	NURIKABE_ACTION_3 = 3,
	NURIKABE_ACTION_4 = 4,

	ONI_ACTION_1 = 1,
	ONI_ACTION_2 = 2,
	ONI_ACTION_3 = 3,
	ONI_ACTION_4 = 4
}
