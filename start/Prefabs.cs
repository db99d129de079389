// The prefabs the scenes held: the yokai roster and the item, status effect, map effect and decor indices.
using UnityEngine;

namespace Start {
  public static partial class Prefabs {
    /// The persistent YokaiIndex object; its children are the YokaiEntry objects in yokai-index order.
    public static GameObject YokaiIndex() {
      GameObject index = Make.Object("YokaiIndex");
      index.AddComponent<YokaiIndex>();
      return index;
    }

    public static GameObject ItemIndex() {
      GameObject index = Make.Object("ItemIndex");
      index.AddComponent<ItemIndex>();
      return index;
    }

    public static GameObject StatusEffectIndex() {
      GameObject index = Make.Object("StatusEffectIndex");
      index.AddComponent<StatusEffectIndex>();
      return index;
    }

    public static GameObject EffectIndex() {
      GameObject index = Make.Object("EffectIndex");
      index.AddComponent<EffectIndex>();
      return index;
    }

    public static GameObject DecorIndex() {
      GameObject index = Make.Object("DecorIndex");
      index.AddComponent<DecorIndex>();
      return index;
    }
  }
}
