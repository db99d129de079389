// The item prefabs by category (ItemIndex order: an item's code is its category code plus its place).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Start {
  public static partial class Prefabs {
    public struct ItemInfo { public GameObject prefab; public float weight; }

    static SortedDictionary<int, List<ItemInfo>> categories;
    static readonly Dictionary<int, float> categoryWeights = new Dictionary<int, float> {
      { 0, 1f }, { 100, 4f }, { 200, 3f }, { 300, 0f }, { 400, 0f }, { 500, 1f }, { 600, 1f },
    };
    public static GameObject tutorialOmamori;

    /// The prefab of an item code, e.g. 401 the pile of bones.
    public static GameObject Item(int code) {
      // Splits the code into category and place: 401 gives 401 / 100 * 100 = 400 and 401 % 100 =
      // 1, the second entry of category 400 (pileOfBones, after corpse). An unknown category
      // throws KeyNotFoundException and a place past the list's end throws
      // ArgumentOutOfRangeException; categories must be built first.
      return categories[code / 100 * 100][code % 100].prefab;
    }

    /// An item prefab: Item (or T when T is an Item), Takable, LocalizationListener, a blank sprite.
    static GameObject NewItem(string name, int category, float weight) {
      GameObject go = EngineHost.NewPrefab(name);
      go.AddComponent<SpriteRenderer>().sprite = Make.Art(name);
      go.AddComponent<LocalizationListener>();
      go.AddComponent<Takable>();
      // A negative category keeps the prefab out of every list, so no code reaches it. A category
      // that is not a key of categoryWeights throws KeyNotFoundException here. The order of these
      // calls fixes each item's place, and so its code.
      if (category >= 0) categories[category].Add(new ItemInfo { prefab = go, weight = weight });
      return go;
    }

    /// <summary>
    /// Derives the three localization keys from the name, e.g. "onigiri" gives "onigiri_title",
    /// "onigiri_description" and "onigiri_name", and returns the same component so calls can chain.
    /// </summary>
    static Item Keys(Item item, string name) {
      item.titleKey = name + "_title";
      item.descriptionKey = name + "_description";
      item.itemNameKey = name + "_name";
      return item;
    }

    static GameObject Plain(string name, int category, float weight) {
      GameObject go = NewItem(name, category, weight);
      Keys(go.AddComponent<Item>(), name);
      return go;
    }

    /// <summary>
    /// Every amulet lands in category 0 with weight 1, so amulet codes run from 0 upward in the
    /// order BuildItems calls this.
    /// </summary>
    static T Amulet<T>(string name) where T : Equippable {
      GameObject go = Plain(name, 0, 1f);
      T amulet = go.AddComponent<T>();
      amulet.equipMessageKey = name + "_equip";
      amulet.unequipMessageKey = name + "_unequip";
      return amulet;
    }

    /// <summary>
    /// Food goes in category 100 unless the caller passes another (corpse and bones pass 400); the
    /// comment key follows the item name.
    /// </summary>
    static Edible Food(string name, int nutrition, float weight, int category = 100) {
      GameObject go = Plain(name, category, weight);
      Edible edible = go.AddComponent<Edible>();
      edible.nutrition = nutrition;
      edible.verbKey = "verb_eat";
      edible.commentKey = name + "_comment";
      return edible;
    }

    /// <summary>
    /// Every powder lands in category 200 with nutrition 100, and gets a UsablePowder next to its
    /// Powder subclass for the inhale verb.
    /// </summary>
    static T Powder<T>(string name, float weight) where T : Powder {
      GameObject go = Plain(name, 200, weight);
      T powder = go.AddComponent<T>();
      powder.nutrition = 100;
      go.AddComponent<UsablePowder>().verbKey = "verb_inhale";
      return powder;
    }

    static void BuildItems() {
      // A fresh dictionary with one empty list per categoryWeights key, so each rebuild numbers
      // every category from place 0 again.
      categories = new SortedDictionary<int, List<ItemInfo>>();
      foreach (int code in categoryWeights.Keys) categories[code] = new List<ItemInfo>();

      // These calls fix the amulet codes 0 to 13: fireOmamori is 0 and hooOmamori, the ninth call,
      // is 8.
      Amulet<FireOmamori>("fireOmamori");
      Amulet<WaterOmamori>("waterOmamori");
      Amulet<WoodOmamori>("woodOmamori");
      Amulet<MetalOmamori>("metalOmamori");
      Amulet<EarthOmamori>("earthOmamori");
      Amulet<SunOmamori>("sunOmamori");
      Amulet<MoonOmamori>("moonOmamori");
      Amulet<TimeOmamori>("timeOmamori").speedBonus = 20;
      Amulet<HooOmamori>("hooOmamori"); // 8: HooDeath looks for it
      Amulet<SoulOmamori>("soulOmamori");
      Amulet<BoneOmamori>("boneOmamori");
      Amulet<PrismOmamori>("prismOmamori").damageReflected = 0.5f;
      Amulet<DeguchiOmamori>("deguchiOmamori");
      Amulet<AllPurposeOmamori>("allPurposeOmamori");
      // Category -1 leaves the tutorial amulet without a code. Its TutorialOmamori gets only an
      // equip key, with no unequip key.
      tutorialOmamori = Plain("tutorialOmamori", -1, 0f);
      tutorialOmamori.AddComponent<TutorialOmamori>().equipMessageKey = "tutorialOmamori_equip";

      // Foods are 100 onigiri, 101 dango, 102 tofu and 103 mochi. ItemIndex uses Item(101), the
      // dango, as amuletReplacement.
      Food("onigiri", 1500, 4f);
      Food("dango", 1000, 2f).gameObject.AddComponent<DangoEffect>().hp = 3;
      TofuEffect tofu = Food("tofu", 1000, 2f).gameObject.AddComponent<TofuEffect>();
      tofu.tofuDefense = statusEffects[32];
      tofu.bonusDefense = 2;
      tofu.duration = 20;
      Food("mochi", 2000, 1f);

      // Powders are 200 to 205 in call order, ending with heartPowder at 205.
      LiverPowder liver = Powder<LiverPowder>("liverPowder", 3f);
      liver.liverPowderEffect = statusEffects[33];
      liver.chanceToResistNegativeEffects = 0.5f;
      liver.duration = 30;
      LungPowder lung = Powder<LungPowder>("lungPowder", 3f);
      lung.hasted = statusEffects[8];
      lung.duration = 20;
      EyePowder eye = Powder<EyePowder>("eyePowder", 3f);
      eye.invisible = statusEffects[12];
      eye.duration = 20;
      eye.damageMultiplier = 2;
      eye.evasionBonus = 3;
      Powder<BrainPowder>("brainPowder", 2f).bonusSp = 1;
      MixedPowder mixed = Powder<MixedPowder>("mixedPowder", 1f);
      mixed.bonusHp = 1;
      mixed.bonusSp = 1;
      Powder<HeartPowder>("heartPowder", 0.5f).bonusHp = 2; // World.heartPowder: the greatest item

      // Built with NewItem rather than Plain, so the scroll gets no Item component here; the
      // Scroll component receives the keys. Code 300.
      Keys(NewItem("scroll", 300, 1f).AddComponent<Scroll>(), "scroll");

      // The corpse must be registered before the bones so they get 400 and 401. Death.drop,
      // MouryouCorpseEating and mitosis look them up by those codes. Ensure runs BuildItems before
      // BuildYokai for this.
      Edible corpse = Food("corpse", 800, 1f, 400);
      corpse.gameObject.AddComponent<MadeFrom>();
      Edible bones = Food("pileOfBones", 100, 1f, 400);
      bones.gameObject.AddComponent<MadeFrom>();
      // A rotting corpse is swapped for the bones prefab itself, not for a code.
      Rotting rotting = corpse.gameObject.AddComponent<Rotting>();
      rotting.replacement = bones.gameObject;
      rotting.messageKey = "corpse_rotted";

      // Sake is code 500. The beartrap below is 600.
      Sake sake = Plain("sake", 500, 1f).AddComponent<Sake>();
      sake.inebriated = statusEffects[11];
      sake.bonusDamage = 2;
      sake.bonusArmour = -1;
      sake.duration = 20;
      sake.verbKey = "verb_drink";

      Plain("beartrapItem", 600, 1f).AddComponent<BeartrapItem>().beartrapEffect = effects[18];
    }
  }
}
