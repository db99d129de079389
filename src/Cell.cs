/// <summary>
/// An axis-aligned rectangle of the map: a room or a piece of hallway. Left and bottom are
/// inclusive, right and top exclusive.
/// </summary>
public class Cell {
	public int id;
	public int left;
	public int bottom;
	public int right;
	public int top;
	public int width;
	public int height;
	public int centerX;
	public int centerY;
	// Carved for a RoomBlueprint: it gets no stairs, items, monsters or generated decor.
	public bool isBlueprint;

	public Cell(int id, int left, int bottom, int width, int height, bool isBlueprint) {
		this.id = id;
		this.left = left;
		this.bottom = bottom;
		this.width = width;
		this.height = height;
		right = left + width;
		top = bottom + height;
		centerX = left + width/2;
		centerY = bottom + height/2;
		this.isBlueprint = isBlueprint;
	}
}
