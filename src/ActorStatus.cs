using UnityEngine;

// NOTE contains flags placed by Based upon some Boolean characteristics of an Actor
// or Actor status, or maintained by various game effects
public class ActorStatus : MonoBehaviour
{
    public bool isAsleep;
    public bool isDead;
    public bool isSummoned;
    public bool isObject; // gone after 1 movement
    public bool isImmuneToSpiderWeb;
    public bool isImmuneToGroundEffects;
    public bool isImmuneToAcid;
    public bool isImmuneToSnow;
    public bool isGreenFingered;
    public bool hasGrassAffinity;
    public bool hasShrubsAffinity;
    public bool isGraveDigger;
    public bool isInvisible;

    // used by special monsters in events
    public bool canDie = true;
    public bool canMove = true;
    public bool canMelee = true;
    public bool canSpecial = true;
}
