// The prefabs the scenes held: the yokai roster and the item, status effect, map effect and decor indices.
using System;
using System.Reflection;
using UnityEngine;

namespace Start {
  public static partial class Prefabs {
    public const int YokaiCount = 28;

    // Made once per engine reset (a prefab survives scene loads; EngineHost.Reset destroys it).
    public static GameObject[] yokai;
    public static GameObject minimapSymbol;
    public static GameObject[] tanukiBrains;

    /// Builds every prefab unless they are alive already.
    public static void Ensure() {
      if (minimapSymbol != null) return;
      minimapSymbol = EngineHost.NewPrefab("minimapSymbol");
      minimapSymbol.AddComponent<SpriteRenderer>().sprite = Make.Art("minimapSymbol");
      yokai = new GameObject[YokaiCount];
      for (int i = 0; i < YokaiCount; i++) if (i != global::YokaiIndex.RANDOM_YOKAI_ID) yokai[i] = EngineHost.NewPrefab("yokai" + i);
      BuildEffects();
      BuildStatusEffects();
      BuildItems();
      BuildDecor();
      BuildYokai();
      BuildTanukiBrains();
    }

    /// The persistent YokaiIndex object; its children are the YokaiEntry objects in yokai-index order.
    public static GameObject YokaiIndex() {
      Ensure();
      GameObject index = Make.Object("YokaiIndex");
      YokaiIndex component = index.AddComponent<YokaiIndex>();
      component.minimapSymbol = minimapSymbol;
      component.tanukiBrains = tanukiBrains;
      for (int i = 0; i < YokaiCount; i++) {
        Entry info = roster[i];
        YokaiEntry entry = Make.Add<YokaiEntry>(info.key, index.transform);
        entry.yokaiNameKey = info.key + "_name";
        entry.descriptionKey = info.key + "_description";
        entry.lore1Key = info.key + "_lore1";
        entry.lore2Key = info.key + "_lore2";
        entry.lore3Key = info.key + "_lore3";
        entry.icon = Make.Art(info.key + "_icon");
        entry.art = Make.Art(info.key + "_art");
        entry.controller = yokai[i] == null ? null : yokai[i].GetComponentInChildren<Animator>().runtimeAnimatorController;
        entry.prefab = yokai[i];
        entry.playable = info.playable;
        entry.tier = info.tier;
        entry.countsAsKill = info.countsAsKill;
        // The random slot is always open; its state survives a reset of the yokai info.
        if (i == global::YokaiIndex.RANDOM_YOKAI_ID) entry.state = YokaiEntry.State.Unlocked;
      }
      return index;
    }

    public static GameObject ItemIndex() {
      Ensure();
      GameObject index = Make.Object("ItemIndex");
      ItemIndex component = index.AddComponent<ItemIndex>();
      component.amuletReplacement = Item(101);
      foreach (var category in categories) {
        ItemCategory made = Make.Add<ItemCategory>("category" + category.Key, index.transform);
        made.code = category.Key;
        made.weight = categoryWeights[category.Key];
        foreach (var item in category.Value) {
          ItemEntry entry = Make.Add<ItemEntry>(item.prefab.name, made.transform);
          entry.prefab = item.prefab;
          entry.weight = item.weight;
          entry.icon = item.prefab.GetComponent<SpriteRenderer>().sprite;
        }
      }
      return index;
    }

    public static GameObject StatusEffectIndex() {
      Ensure();
      GameObject index = Make.Object("StatusEffectIndex");
      index.AddComponent<StatusEffectIndex>();
      foreach (GameObject prefab in statusEffects) Make.Add<StatusEffectEntry>(prefab.name, index.transform).prefab = prefab;
      return index;
    }

    public static GameObject EffectIndex() {
      Ensure();
      GameObject index = Make.Object("EffectIndex");
      index.AddComponent<EffectIndex>().effects = effects;
      return index;
    }

    public static GameObject DecorIndex() {
      Ensure();
      GameObject index = Make.Object("DecorIndex");
      index.AddComponent<DecorIndex>().decor = decor;
      return index;
    }

    /// A prefab object with a blank sprite and the component T.
    static T Prefab<T>(string name) where T : Component {
      GameObject go = EngineHost.NewPrefab(name);
      go.AddComponent<SpriteRenderer>().sprite = Make.Art(name);
      return go.AddComponent<T>();
    }

    /// Per-level arrays the inspector held (4 entries, levels 0..3) that a caller left unset get
    /// plain rising values.
    static void FillLevels(object component) {
      foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
        if (!field.FieldType.IsArray || field.GetValue(component) is Array set && set.Length > 0) continue;
        Type type = field.FieldType.GetElementType();
        object value = null;
        if (type == typeof(int)) value = new[] { 1, 2, 3, 4 };
        else if (type == typeof(float)) value = new[] { 0.3f, 0.4f, 0.5f, 0.6f };
        else if (type == typeof(bool)) value = new[] { false, false, true, true };
        else if (type == typeof(Dice)) value = new[] { new Dice(1, 4), new Dice(1, 6), new Dice(2, 4), new Dice(2, 6) };
        else if (type == typeof(Color)) value = new[] { Color.white, Color.white, Color.white, Color.white };
        else if (type == typeof(Sprite)) value = new[] { Make.Art(field.Name + "0"), Make.Art(field.Name + "1"), Make.Art(field.Name + "2"), Make.Art(field.Name + "3") };
        if (value != null) field.SetValue(component, value);
      }
    }

    /// An animator controller whose clips send their event halfway through, so the work is done
    /// before the clip (the action's blocking time) ends.
    static RuntimeAnimatorController Controller(params (string name, float length, string evt)[] clips) {
      RuntimeAnimatorController controller = Make.Clips(clips);
      foreach (AnimationClip clip in controller.animationClips)
        foreach (AnimationEvent e in clip.events) e.time = clip.length / 2;
      return controller;
    }
  }
}
