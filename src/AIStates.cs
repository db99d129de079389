/// <summary>
/// String codes for AI states: dormant, wandering, attacking, searching, ambushing, following and
/// player wandering.
/// </summary>
public static class AIStates {
	public const string dormant = "dormant";
	public const string wandering = "wandering";
	public const string attacking = "attacking";
    public const string searching = "searching";
    public const string ambushing = "ambushing";
    public const string following = "following";
    public const string playerWandering = "playerWandering";
}
