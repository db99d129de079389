using UnityEngine;

/// <summary>
/// Registry of decor prefabs; a decor's index is its position in the list.
/// </summary>
public class DecorIndex : MonoBehaviour {
	public static DecorIndex instance;
	public GameObject[] decor;

	void Awake() {
		instance = this;
	}

	public static Decor MakeDecor(GameObject prefab, Vector3 position) {
		Decor decor = Instantiate(prefab, position, Quaternion.identity).GetComponent<Decor>();
		decor.index = GetIndex(prefab);
		return decor;
	}

	public static Decor MakeDecor(int index, Vector3 position) {
		return MakeDecor(instance.decor[index], position);
	}

	public static int GetIndex(GameObject prefab) {
		return System.Array.IndexOf(instance.decor, prefab);
	}
}
