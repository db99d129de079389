/// <summary>
/// When it finishes, swaps the plain spider web on its tile for an enchanted one. If the tile has
/// an effect pile, the plain web is removed from it, and an enchanted web is created with the
/// stored durability, stuck time, poison and charm settings and added to the level. A tile with no
/// pile gets nothing.
/// </summary>
public class WebBeingEnchanted : Effect {
    private int stuckFor;
    private Dice poisonDamage;
    private int poisonDuration;
    private int charmedDuration;
    private int durability;

    public void Init(Actor creator, int durability, int stuckFor, Dice poisonDamage,
                     int poisonDuration, int charmedDuration, Level level) {
        Init(creator, level);
        this.durability = durability;
        this.stuckFor = stuckFor;
        this.poisonDamage = poisonDamage;
        this.poisonDuration = poisonDuration;
        this.charmedDuration = charmedDuration;
    }

    public override void OnFinishFinish() {
        EffectPile pile = level.EffectsAt(transform.position);
        if (pile != null) {
            pile.RemoveEffect(EffectIndex.SPIDERWEB);
            EnchantedSpiderWeb web =
                EffectIndex.MakeEffect(EffectIndex.ENCHANTED_SPIDERWEB, transform.position)
                .GetComponent<EnchantedSpiderWeb>();
            web.Init(creator, stuckFor, poisonDamage, poisonDuration, charmedDuration, durability, level);
            level.AddEffect(web);
        }
    }
}
