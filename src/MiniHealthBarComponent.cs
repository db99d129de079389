/*
 * Creates the bar prefab as a child in Awake, then in Start subscribes to HP changes and pushes
 * the current value. It hides the bar when visibility changes and destroys the bar along with its
 * owner.
 */
using UnityEngine;

public class MiniHealthBarComponent : MonoBehaviour {

    public GameObject healthBarPrefab;
    public Vector3 healthBarPosition;

    private MiniHealthBar healthBar;

    void Awake()
    {
        this.healthBar = Instantiate(this.healthBarPrefab, this.healthBarPosition, Quaternion.identity).GetComponent<MiniHealthBar>();
        // With worldPositionStays false, healthBarPosition becomes the bar's local offset on the
        // owner.
        this.healthBar.transform.SetParent(this.transform, false);
    }

    void Start()
    {
        Attributes attributes = this.GetComponent<Attributes>();
        attributes.hp.changedEvent.AddListener(this.OnHpChanged);
        this.OnHpChanged(attributes.hp);
    }

    private void OnHpChanged(Stat hp)
    {
        // Float division, so 3 of 10 gives 0.3.
        this.healthBar.SetValue((float)hp.currentValue / (float)hp.maximumValue);
    }

    public void OnVisibilityChanged(bool visible)
    {
        this.healthBar.gameObject.SetActive(visible);
    }

    void OnDestroy()
    {
        Destroy(this.healthBar.gameObject);
    }
}
