/*
 * A persistent singleton registry of yokai types: at startup it numbers its YokaiEntry children by
 * position, then restores their saved state once localisation is ready. Static helpers spawn units
 * from entries with a minimap symbol attached, pick random entries under various filters, track
 * the Locked or Unlocked state of each entry, and save it. Each entry's yokaiIndex equals its
 * position in yokai, so the ID constants index that array directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class YokaiIndex : MonoBehaviour {

    public const int ENMA_ID = 3;
    public const int ONI = 19;
    public const int HITODAMA_ID = 5;
    public const int JOROUGUMO_ID = 7;
    public const int NEKOMATA_DEMON = 16;
    public const int TANUKI_ID = 23;
    public const int RANDOM_YOKAI_ID = 27;

    public static YokaiEntry[] yokai;

    public static int actorIndex;

    public GameObject minimapSymbol;
    public static string MINIMAP_SYMBOL_NAME = "minimapSymbol";

    public GameObject[] tanukiBrains;

    public static YokaiIndex instance;
    
	void Awake () {
        // Only the first instance survives; later copies destroy their GameObject and skip the
        // setup below.
        if (instance == null) {
            instance = this;
        } else {
            DestroyObject(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        yokai = transform.GetComponentsInChildren<YokaiEntry>();

        int index = 0;
        foreach (var entry in yokai) {
            // Numbering follows child order, so yokai[i].yokaiIndex == i.
            entry.yokaiIndex = index++;
        }
	}

    void Start() {
        StartCoroutine(WaitForLanguageToLoad());
    }

    IEnumerator WaitForLanguageToLoad() {
        // Polls once per frame until localisation is ready.
        while (!LocalizationManager.instance.GetIsReady()) {
            yield return null;
        }
        ReloadYokaiInfo();
    }

    public static void ReloadYokaiInfo() {
        // Everything except the random entry starts Locked, and only entries with a matching saved
        // snapshot are restored.
        ResetYokaiInfo();

        if (Persistence.IsYokaiInfoPresent()) {
            var list = Persistence.LoadYokaiInfo();
            if (list != null) {
                foreach (var yokai in YokaiIndex.yokai) {
                    foreach (var entry in list) {
                        if (yokai.yokaiIndex == entry.yokaiIndex) {
                            yokai.Restore(entry);
                            break;
                        }
                    }
                }
            }
        }
    }

    public static bool AreThereAnyUnlockedYokai() {
        foreach (var yokai in YokaiIndex.yokai) {
            if (yokai.playable && yokai.yokaiIndex != RANDOM_YOKAI_ID && yokai.state == YokaiEntry.State.Unlocked) {
                return true;
            }
        }
        return false;
    }

    public static Actor MakeYokai(Object prefab, Vector3 position) {
        // Each spawned actor takes the next value of the static counter.
        var actor = ((GameObject)GameObject.Instantiate(prefab, position, Quaternion.identity)).GetComponent<Actor>();
        actor.actorIndex = actorIndex++;

        // A prefab that isn't registered gets index 0.
        actor.yokaiIndex = GetIndex(prefab);

        var minimapSymbol = GameObject.Instantiate<GameObject>(YokaiIndex.instance.minimapSymbol, Vector3.zero, Quaternion.identity);
        minimapSymbol.name = MINIMAP_SYMBOL_NAME;
        // With worldPositionStays set to false, the symbol sits at the actor's own position.
        minimapSymbol.transform.SetParent(actor.transform, false);

        actor.visibility.UpdateMinimapSymbol(minimapSymbol.GetComponent<SpriteRenderer>());

        return actor;
    }

    public static int GetIndex(Object prefab) {
        foreach (var entry in yokai) {
            if (entry.prefab == prefab) {
                return entry.yokaiIndex;
            }
        } 
        // 0 signals no match, which can't be told apart from entry 0.
        return 0;
    }

    public static int GetIndex(string prefabName) {
        foreach (var entry in yokai) {
            if (entry.prefab.name == prefabName) {
                return entry.yokaiIndex;
            }
        }
        return 0;
    }

    public static Actor MakeYokai(int yokaiIndex, Vector3 position) {
        var actor = MakeYokai(yokai[yokaiIndex].prefab, position);
        actor.actorIndex = actorIndex++;
        // Sets yokaiIndex from the argument rather than the prefab lookup.
        actor.yokaiIndex = yokaiIndex;
        return actor;
    }

    public static Actor MakeYokai(int yokaiIndex) {
        var actor = MakeYokai(yokai[yokaiIndex].prefab, Vector3.zero);
        actor.actorIndex = actorIndex++;
        actor.yokaiIndex = yokaiIndex;
        return actor;
    }
    
    public static Actor RandomYokai(int tier, params GameObject[] exclusions) {
        // Rejection sampling that draws until an entry passes every filter. It never returns if no
        // playable, non-random entry at or below the tier lies outside the exclusions.
        while (true) {
            var randomIndex = Random.Range(0, yokai.Length);
            if (randomIndex == RANDOM_YOKAI_ID) {
                continue;
            }
            if (!yokai[randomIndex].playable || yokai[randomIndex].tier > tier) {
                continue;
            }
            var invalid = false;
            for (var i = 0; i < exclusions.Length; i++) {
                if (yokai[randomIndex].prefab == exclusions[i]) {
                    invalid = true;
                    break;
                }
            }
            if (!invalid) {
                var unit = MakeYokai(randomIndex);
                if (randomIndex == TANUKI_ID) {
                    // A spawned TANUKI_ID unit gets a randomly chosen sub-brain.
                    var subBrainIndex = Random.Range(0, instance.tanukiBrains.Length);
                    ((TanukiBrain)unit.brain).SetSubBrain(subBrainIndex, false);
                }
                return unit;
            }
        }
    }

    public static SubBrain MakeSubBrain(int index) {
        return Instantiate<GameObject>(instance.tanukiBrains[index]).GetComponent<SubBrain>();
    }

    public static int RandomYokaiIndex() {
        while (true) {
            var randomIndex = Random.Range(0, yokai.Length);
            if (randomIndex == RANDOM_YOKAI_ID) {
                continue;
            }
            // Only playable, unlocked entries qualify, so at least one must exist for this loop to
            // end.
            if (!yokai[randomIndex].playable || yokai[randomIndex].state != YokaiEntry.State.Unlocked) {
                continue;
            }
            return randomIndex;
        }        
    }

    public static List<int> SelectStartingYokai(int number) {
        var list = new List<int>();
        // One fixed entry plus two 50/50 picks, so three entries are always chosen whatever number
        // is passed.
        list.Add(8);
        list.Add(Random.value <= 0.5f ? 2 : 10);
        list.Add(Random.value <= 0.5f ? 15 : 21);

        foreach (var y in list) {
            yokai[y].state = YokaiEntry.State.Unlocked;
            // Each chosen entry is unlocked and named from its localised name key passed through
            // RussianHorror.GetCase.
            yokai[y].givenName = RussianHorror.GetCase(LocalizationManager.instance.GetLocalizedValue(yokai[y].yokaiNameKey));
        }
        
        return list;
    }

    /**
     *  Returns a yokai index for a hunt.
     */
    public static int YokaiForHunt() {
        // Draws until it hits a playable Locked entry other than the random one; IsHuntPossible
        // tells whether one exists.
        while (true) {
            var randomIndex = Random.Range(0, yokai.Length);
            if (randomIndex == RANDOM_YOKAI_ID) {
                continue;
            }
            if (!yokai[randomIndex].playable) {
                continue;
            }
            if (yokai[randomIndex].state == YokaiEntry.State.Locked) {
                return randomIndex;
            }
        }
    }

    public static bool IsHuntPossible() {
        foreach (var y in yokai) {
            if (y.playable && y.state == YokaiEntry.State.Locked) {
                return true;
            }
        }
        return false;
    }

    public static int UnlockedYokaiCount() {
        var count = 0;
        foreach (var y in yokai) {
            if (y.playable && y.state == YokaiEntry.State.Unlocked) {
                count++;
            }
        }
        return count;
    }

    public static void ResetYokaiInfo() {
        // Does nothing when called before Awake has filled the array.
        if (yokai == null) {
            return;
        }
        foreach (var e in yokai) {
            if (e.yokaiIndex == YokaiIndex.RANDOM_YOKAI_ID) {
                continue;
            }
            e.state = YokaiEntry.State.Locked;
        }
    }

    public static void SaveYokaiInfo() {
        var list = new List<YokaiEntry.Snapshot>();
        foreach (var yokai in YokaiIndex.yokai) {
            // Every entry, the random one included, is snapshotted.
            list.Add(new YokaiEntry.Snapshot(yokai));
        }
        Persistence.SaveYokaiInfo(list);
    }

    public static int[] GetIds() {
        var result = new int[yokai.Length];
        var index = 0;
        foreach (var e in yokai) {
            // Because Awake numbers entries by position, this yields 0 through Length - 1 in
            // order.
            result[index++] = e.yokaiIndex;
        }
        return result;
    }

    public static void ResetPlayedPreviouslyStatus() {
        foreach (var e in yokai) {
            e.playedPreviously = false;
        }
    }
}
