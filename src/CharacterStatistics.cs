/// <summary>
/// Names of the character stats; four action files alias StatType as Stat.
/// </summary>
public class CharacterStatistics {
    public enum StatType {
        Hp,
        Sp,
        Strength,
        Agility,
        Intelligence,
        Armour,
        Evasion,
        Speed
    }
}
