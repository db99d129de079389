/// <summary>
/// Predicate delegate that tests a grid cell given as a Vec2d.
/// </summary>
public delegate bool CheckLocation (Vec2d location);
