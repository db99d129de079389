/*
 * Fills two dictionaries with 100 entries each, keyed by the diagonal points (i, i) as Vec2d and
 * as Vector3. Every frame it looks up Vec2d.zero in the first one and stores the result in a
 * field. IdPosition pairs an integer id with a position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarbageGenerator : MonoBehaviour {

  Dictionary<Vec2d, string> dict;
  Dictionary<Vector3, string> dict2;

  void Start() {
    dict = new Dictionary<Vec2d, string>();
    for(int i = 0; i < 100; ++i) {
      dict.Add(new Vec2d(i, i), string.Empty);
    }
    dict2 = new Dictionary<Vector3, string>();
    for(int i = 0; i < 100; ++i) {
      dict2.Add(new Vector3(i, i, 0), string.Empty);
    }
  }

  string found;
  void Update() {
    dict.TryGetValue(Vec2d.zero, out found);
  }

}

public class IdPosition {

  public int id;
  public Vector3 position;

  public IdPosition(int id, Vector3 position) {
    this.id = id;
    this.position = position;
  }

}
