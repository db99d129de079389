/// <summary>
/// Equipment that adds speedBonus to the actor's bonus speed on equip and subtracts it on unequip.
/// </summary>
public class TimeOmamori : Equippable
{
    public int speedBonus;

    protected override void OnEquipped(Actor actor)
    {
        actor.stats.bonusSpeed += speedBonus;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.bonusSpeed -= speedBonus;
    }
}
