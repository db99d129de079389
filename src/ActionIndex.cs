/// <summary>
/// Pool slots of the abilities that the Chouchin-obake and Enma Daiou brains use.
/// </summary>
public enum ActionIndex {
	AI_SELFDESTRUCTIONACTION = 1,
	AI_SPITFLAMESACTION = 2,
	AI_ILLUMINATEACTION = 3,
	AI_LANTERNSHAPEACTION = 4,

	AI_TORMENTACTION = 1,
	AI_TRANSLOCATEACTION = 2,
	AI_SUMMONONIACTION = 3,
	AI_COINTOSSACTION = 4
}
