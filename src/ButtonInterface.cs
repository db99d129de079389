/// <summary>
/// Lets a button be told whether it currently has focus.
/// </summary>
public interface ButtonInterface {
	void SetInFocus (bool inFocus);
}
