/*
 * Waits each frame until a child named after this object plus " Input Caret" exists, then sets
 * that child's RectTransform pivot once.
 */
using UnityEngine;

public class CaretFixer : MonoBehaviour {

	public float fixX = 0.5f, fixY = 0.3f;
	bool needsFixing;

	public CaretFixer(){ }

	void Start(){
		needsFixing = true;
	}

	void Update () {
		if(needsFixing){
			Transform caret_tf = transform.Find(name + " Input Caret");
			if(caret_tf == null){
				return;
			}

			caret_tf.GetComponent<RectTransform>().pivot = new Vector2(fixX, fixY);
			needsFixing = false;
		}
	}
}
