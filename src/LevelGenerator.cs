using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a floor: a grid of slots with one room each, joined by corridors made of 1x1 hallway
/// cells, all wrapped in walls. It draws only from UnityEngine.Random, so a seed always gives the
/// same floor. Rooms keep two tiles from the map edge, because World.PlaceDoors reads one tile
/// past the wall ring around each room.
/// </summary>
public class LevelGenerator : MonoBehaviour {
	const int WIDTH = 40;
	const int HEIGHT = 30;
	const int COLUMNS = 3;
	const int ROWS = 3;
	const int TUTORIAL_HEIGHT = 40;

	const char VOID = ' ';
	const char ROOM = '.';
	const char HALL = ',';
	const char WALL = '#';

	// The tutorial floor, fixed: rooms as left, bottom, width, height (rooms[2] is the start
	// room), and corridors as corner points x, y, x, y, ...
	static readonly int[,] TUTORIAL_ROOMS = {
		{2, 22, 5, 6},
		{13, 24, 4, 3},
		{8, 2, 7, 3},
		{2, 31, 6, 5},
		{30, 29, 6, 5}
	};
	static readonly int[][] TUTORIAL_CORRIDORS = {
		new int[] {11, 5, 11, 20, 14, 20, 14, 23},
		new int[] {12, 25, 7, 25},
		new int[] {4, 28, 4, 30},
		new int[] {4, 36, 4, 38, 33, 38, 33, 34},
		new int[] {17, 37, 22, 37}
	};

	public GameObject stairsUp;
	public GameObject stairsDown;

	char[,] map;

	/// <summary>
	/// Builds floor index with the biome's tiles and one room per blueprint, and puts the cell id
	/// of each blueprint's room into roomsWithBlueprints, in the blueprints' order. Null blueprints
	/// give the tutorial floor.
	/// </summary>
	public Level MakeLevel(int index, Biome biome, List<RoomBlueprint> blueprints, List<int> roomsWithBlueprints) {
		List<Cell> roomCells = new List<Cell>();
		if (blueprints == null) {
			map = new char[TUTORIAL_HEIGHT, WIDTH];
			Clear();
			for (int i = 0; i < TUTORIAL_ROOMS.GetLength(0); i++) {
				roomCells.Add(CarveRoom(i, TUTORIAL_ROOMS[i, 0], TUTORIAL_ROOMS[i, 1], TUTORIAL_ROOMS[i, 2], TUTORIAL_ROOMS[i, 3], null));
			}
			foreach (int[] corridor in TUTORIAL_CORRIDORS) {
				for (int i = 2; i < corridor.Length; i += 2) {
					CarveLine(corridor[i-2], corridor[i-1], corridor[i], corridor[i+1]);
				}
			}
		} else {
			map = new char[HEIGHT, WIDTH];
			Clear();
			int slots = COLUMNS*ROWS;
			int[] slotBlueprints = new int[slots];
			for (int i = 0; i < slots; i++) {
				slotBlueprints[i] = -1;
			}
			for (int i = 0; i < blueprints.Count; i++) {
				int slot = Random.Range(0, slots);
				while (slotBlueprints[slot] >= 0) {
					slot = Random.Range(0, slots);
				}
				slotBlueprints[slot] = i;
			}
			for (int slot = 0; slot < slots; slot++) {
				int col = slot % COLUMNS;
				int row = slot / COLUMNS;
				int x0 = col*WIDTH/COLUMNS;
				int x1 = (col+1)*WIDTH/COLUMNS;
				int y0 = row*HEIGHT/ROWS;
				int y1 = (row+1)*HEIGHT/ROWS;
				RoomBlueprint blueprint = slotBlueprints[slot] < 0 ? null : blueprints[slotBlueprints[slot]];
				int width = blueprint == null ? Random.Range(4, 10) : blueprint.width;
				int height = blueprint == null ? Random.Range(3, 7) : blueprint.height;
				// Two tiles stay free on each side of the slot, so the wall rings of neighbouring
				// rooms are at least two tiles apart and a corridor can turn between them.
				int left = Random.Range(x0 + 2, x1 - 1 - width);
				int bottom = Random.Range(y0 + 2, y1 - 1 - height);
				roomCells.Add(CarveRoom(slot, left, bottom, width, height, blueprint));
			}
			for (int i = 0; i < blueprints.Count; i++) {
				roomsWithBlueprints.Add(System.Array.IndexOf(slotBlueprints, i));
			}

			// A random spanning tree over the slots keeps every room reachable; two more links
			// make some loops.
			bool[] joined = new bool[slots];
			joined[Random.Range(0, slots)] = true;
			int joinedCount = 1;
			while (joinedCount < slots) {
				int a = Random.Range(0, slots);
				int b = Neighbour(a, Random.Range(0, 4));
				if (!joined[a] || b < 0 || joined[b]) {
					continue;
				}
				Connect(roomCells[a], roomCells[b], a / COLUMNS == b / COLUMNS);
				joined[b] = true;
				joinedCount++;
			}
			for (int i = 0; i < 2; i++) {
				int a = Random.Range(0, slots);
				int b = Neighbour(a, Random.Range(0, 4));
				if (b >= 0) {
					Connect(roomCells[a], roomCells[b], a / COLUMNS == b / COLUMNS);
				}
			}
		}

		int mapHeight = map.GetLength(0);
		List<TileCell> rooms = new List<TileCell>();
		foreach (Cell cell in roomCells) {
			rooms.Add(FindPortals(cell));
		}
		List<TileCell> hallways = new List<TileCell>();
		for (int y = 0; y < mapHeight; y++) {
			for (int x = 0; x < WIDTH; x++) {
				if (map[y, x] == HALL) {
					TileCell hallway = new TileCell(new Cell(rooms.Count + hallways.Count, x, y, 1, 1, false));
					hallway.portals.Add(new Vector3(x, y, 0));
					hallways.Add(hallway);
				}
			}
		}
		Wrap();

		Transform boardHolder = new GameObject("Board").transform;
		TileMetaInfo[,] mapLayer = new TileMetaInfo[mapHeight, WIDTH];
		for (int y = 0; y < mapHeight; y++) {
			for (int x = 0; x < WIDTH; x++) {
				if (map[y, x] == VOID) {
					continue;
				}
				GameObject prefab = map[y, x] == WALL ? biome.wall : biome.floor;
				GameObject tile = Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);
				tile.transform.SetParent(boardHolder);
				mapLayer[y, x] = tile.GetComponent<TileMetaInfo>();
			}
		}
		return new Level(index, boardHolder, mapLayer, rooms, hallways);
	}

	void Clear() {
		for (int y = 0; y < map.GetLength(0); y++) {
			for (int x = 0; x < WIDTH; x++) {
				map[y, x] = VOID;
			}
		}
	}

	Cell CarveRoom(int id, int left, int bottom, int width, int height, RoomBlueprint blueprint) {
		for (int row = 0; row < height; row++) {
			for (int col = 0; col < width; col++) {
				bool wall = blueprint != null && blueprint.map[row][col] == WALL;
				map[bottom + height - 1 - row, left + col] = wall ? WALL : ROOM;
			}
		}
		return new Cell(id, left, bottom, width, height, blueprint != null);
	}

	// Straight line of hallway floor; room floor it crosses stays room floor.
	void CarveLine(int x0, int y0, int x1, int y1) {
		int dx = x1 > x0 ? 1 : (x1 < x0 ? -1 : 0);
		int dy = y1 > y0 ? 1 : (y1 < y0 ? -1 : 0);
		int x = x0;
		int y = y0;
		while (true) {
			if (map[y, x] != ROOM) {
				map[y, x] = HALL;
			}
			if (x == x1 && y == y1) {
				break;
			}
			x += dx;
			y += dy;
		}
	}

	// The slot next to this one in a direction (0 right, 1 left, 2 up, 3 down), or -1 off the grid.
	int Neighbour(int slot, int direction) {
		int col = slot % COLUMNS;
		int row = slot / COLUMNS;
		if (direction == 0) {
			return col + 1 < COLUMNS ? slot + 1 : -1;
		} else if (direction == 1) {
			return col > 0 ? slot - 1 : -1;
		} else if (direction == 2) {
			return row + 1 < ROWS ? slot + COLUMNS : -1;
		}
		return row > 0 ? slot - COLUMNS : -1;
	}

	/// <summary>
	/// Joins two neighbouring rooms with a corridor that leaves one through its wall ring, turns
	/// twice in the gap between them and enters the other through its ring.
	/// </summary>
	void Connect(Cell a, Cell b, bool sideBySide) {
		if (sideBySide) {
			if (a.left > b.left) {
				Cell c = a;
				a = b;
				b = c;
			}
			int y0 = Random.Range(a.bottom, a.top);
			int y1 = Random.Range(b.bottom, b.top);
			int x = Random.Range(a.right + 1, b.left - 1);
			CarveLine(a.right, y0, x, y0);
			CarveLine(x, y0, x, y1);
			CarveLine(x, y1, b.left - 1, y1);
		} else {
			if (a.bottom > b.bottom) {
				Cell c = a;
				a = b;
				b = c;
			}
			int x0 = Random.Range(a.left, a.right);
			int x1 = Random.Range(b.left, b.right);
			int y = Random.Range(a.top + 1, b.bottom - 1);
			CarveLine(x0, a.top, x0, y);
			CarveLine(x0, y, x1, y);
			CarveLine(x1, y, x1, b.bottom - 1);
		}
	}

	// The room's portals are its tiles next to an opening in its wall ring.
	TileCell FindPortals(Cell cell) {
		TileCell room = new TileCell(cell);
		for (int x = cell.left; x < cell.right; x++) {
			if (map[cell.bottom - 1, x] == HALL) {
				AddPortal(room, x, cell.bottom);
			}
			if (map[cell.top, x] == HALL) {
				AddPortal(room, x, cell.top - 1);
			}
		}
		for (int y = cell.bottom; y < cell.top; y++) {
			if (map[y, cell.left - 1] == HALL) {
				AddPortal(room, cell.left, y);
			}
			if (map[y, cell.right] == HALL) {
				AddPortal(room, cell.right - 1, y);
			}
		}
		return room;
	}

	void AddPortal(TileCell room, int x, int y) {
		Vector3 portal = new Vector3(x, y, 0);
		if (!room.portals.Contains(portal)) {
			room.portals.Add(portal);
		}
	}

	// Walls go on every void tile within two tiles of floor: the ring around each room and the
	// tile past its corners that World.PlaceDoors reads.
	void Wrap() {
		int mapHeight = map.GetLength(0);
		for (int y = 0; y < mapHeight; y++) {
			for (int x = 0; x < WIDTH; x++) {
				if (map[y, x] != VOID) {
					continue;
				}
				for (int ny = Mathf.Max(0, y - 2); ny <= Mathf.Min(mapHeight - 1, y + 2) && map[y, x] == VOID; ny++) {
					for (int nx = Mathf.Max(0, x - 2); nx <= Mathf.Min(WIDTH - 1, x + 2); nx++) {
						if (map[ny, nx] == ROOM || map[ny, nx] == HALL) {
							map[y, x] = WALL;
							break;
						}
					}
				}
			}
		}
	}
}
