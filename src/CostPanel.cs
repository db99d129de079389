/*
 * Writes HP, SP and turn counts into each block's first child Text, including inactive ones, and
 * hides any block whose value is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostPanel : MonoBehaviour {

	public GameObject hpCost;
	public GameObject spCost;
	public GameObject cooldown;

	public void SetCosts(int hp, int sp, int turns) {
		hpCost.GetComponentInChildren<Text>(true).text = "" + hp;
		hpCost.SetActive(hp == 0 ? false : true);
		spCost.GetComponentInChildren<Text>(true).text = "" + sp;
		spCost.SetActive(sp == 0 ? false : true);
		cooldown.GetComponentInChildren<Text>(true).text = "" + turns;
		cooldown.SetActive(turns == 0 ? false : true);
	}

}
