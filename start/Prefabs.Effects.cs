// Map effects (EffectIndex order), the status effects (StatusEffectIndex order), decor (DecorIndex
// order) and the on-screen effects the abilities instantiate.
using System;
using UnityEngine;

namespace Start {
  public static partial class Prefabs {
    /// <summary>
    /// Twenty-two map effects in EffectIndex order. Other code refers to them by these positions,
    /// so the slots below must not move.
    /// </summary>
    public static GameObject[] effects;
    /// <summary>
    /// Thirty-six status effects. Their array order is their index, e.g. 7 is freezing, 10
    /// immobilized, 31 vaporized and 35 graveDigger.
    /// </summary>
    public static GameObject[] statusEffects;
    /// <summary>
    /// Fifteen decor prefabs, of which 13 and 14 are the two koma inu that the scroll slot needs.
    /// </summary>
    public static GameObject[] decor;

    // On-screen effects that are instantiated but never indexed.
    static GameObject projectile, fireBreath, bakunyan, tengu, auraBeam, cellShake;

    /// <summary>
    /// Makes a prefab carrying T and sets the fields every map effect shares. The optional set runs
    /// last, so it sees spriteRenderer already assigned, which the beartrap relies on to read its
    /// armed sprite.
    /// </summary>
    static GameObject Effect<T>(string name, EffectType type, bool harmful = false, Action<T> set = null) where T : Effect {
      T effect = Prefab<T>(name);
      effect.effectType = type;
      effect.harmful = harmful;
      effect.spriteRenderer = effect.GetComponent<SpriteRenderer>();
      set?.Invoke(effect);
      return effect.gameObject;
    }

    /// An effect that only an animation event ends (its animator's first clip plays on enable).
    static GameObject Animated<T>(string name, params string[] events) where T : Effect {
      // Animated effects are always atmospheric and never harmful.
      GameObject go = Effect<T>(name, EffectType.ATMOSPHERIC);
      var clips = new (string, float, string)[events.Length];
      // Clip i is named name plus i, lasts 0.1 × (i + 1) seconds and sends events[i] at its end.
      // For example, tengu gets tengu0 of 0.1 s ending in OnEffect and tengu1 of 0.2 s ending in
      // OnFinish.
      for (int i = 0; i < events.Length; i++) clips[i] = (name + i, 0.1f * (i + 1), events[i]);
      go.AddComponent<Animator>().runtimeAnimatorController = Make.Clips(clips);
      return go;
    }

    /// The sound an effect plays through its AudioFeedback when it hurts someone in sight.
    static void Sound(Component effect, string clip) {
      effect.gameObject.AddComponent<AudioFeedback>().staticSfx = new AudioClip(clip);
    }

    static GameObject Decor(string name, bool traversable = true, bool lantern = false) {
      Decor decor = Prefab<Decor>(name);
      decor.traversable = traversable;
      // Decor blocks shots exactly where it blocks walking.
      decor.canShootThrough = traversable;
      decor.spriteRenderer = decor.GetComponent<SpriteRenderer>();
      // A lantern gets a child SpriteRenderer named pointLight to serve as its light.
      if (lantern) decor.gameObject.AddComponent<Lantern>().pointLight = Make.Add<SpriteRenderer>("pointLight", decor.transform);
      return decor.gameObject;
    }

    static void BuildEffects() {
      // The cell shake and the five on-screen effects below are kept only in fields, outside every
      // indexed array.
      cellShake = EngineHost.NewPrefab("CellShake");
      cellShake.AddComponent<CellShake>();
      projectile = Effect<FollowContinousTrajectory>("projectile", EffectType.ATMOSPHERIC);
      fireBreath = Animated<Effect>("fireBreath", "OnFinish");
      bakunyan = Effect<FollowToTheEnd>("bakunyan", EffectType.ATMOSPHERIC);
      tengu = Animated<Tengu>("tengu", "OnEffect", "OnFinish");
      auraBeam = Animated<AuraBeam>("auraBeam", "OnFinish");

      // Slots are assigned by index rather than in line order, and each index from 0 to 21 is set
      // exactly once.
      effects = new GameObject[22];
      // Webs and traps don't turn paths away: travellers stop before them (PlayerTraveling).
      effects[13] = Effect<SpiderWeb>("spiderWeb", EffectType.GROUND, false, e => e.stuckFor = 2);
      effects[0] = Effect<SmokeCloud>("smokeCloud", EffectType.ATMOSPHERIC);
      effects[1] = Effect<FireCloud>("fireCloud", EffectType.ATMOSPHERIC, true);
      effects[2] = Effect<SlimyPool>("slimyPool", EffectType.GROUND, true, e => Sound(e, "slime"));
      effects[3] = Effect<Snowpatch>("snowpatch", EffectType.GROUND, false, e => Sound(e, "frost"));
      effects[4] = Effect<Hole>("hole", EffectType.IN_GROUND);
      effects[5] = Effect<EnchantedSpiderWeb>("enchantedSpiderWeb", EffectType.GROUND, false, e => e.stuckFor = 2);
      effects[6] = Effect<KodamaGrass>("kodamaGrass", EffectType.VEGETATION, false, e => e.healing = new Dice(1, 2));
      effects[7] = Effect<KodamaShrub>("kodamaShrub", EffectType.VEGETATION, true, e => e.damage = new Dice(1, 3));
      effects[8] = Effect<KodamaTree>("kodamaTree", EffectType.VEGETATION, false, e => FillLevels(e));
      effects[9] = Effect<Effect>("filledHole", EffectType.IN_GROUND);
      effects[10] = Effect<Effect>("filledScrollSlot", EffectType.GROUND);
      effects[11] = Effect<Effect>("komaInuActivatedA", EffectType.GROUND);
      effects[12] = Effect<Effect>("komaInuActivatedN", EffectType.GROUND);
      effects[14] = Effect<ScriptHook>("scriptHook", EffectType.SCRIPT_HOOK);
      effects[15] = Effect<MiniAobouzu>("miniAobouzu", EffectType.ATMOSPHERIC, true);
      effects[16] = Effect<BriefCloud>("briefCloud", EffectType.ATMOSPHERIC, false, e => e.lifespan = 0.5f);
      effects[17] = Effect<Ice>("ice", EffectType.GROUND);
      // The armed sprite is whatever the renderer holds at this point. The trap also gains a
      // Usable that toggles it and a Thing with localization keys so it can be looked at.
      effects[18] = Effect<Beartrap>("beartrap", EffectType.GROUND, false, e => {
        e.armedSprite = e.spriteRenderer.sprite;
        e.disarmedSprite = Make.Art("beartrapDisarmed");
        e.gameObject.AddComponent<UsableBeartrap>().verbKey = "verb_toggle_trap";
        Thing thing = e.gameObject.AddComponent<Thing>();
        thing.titleKey = "beartrap_title";
        thing.descriptionKey = "beartrap_description";
        e.gameObject.AddComponent<LocalizationListener>();
      });
      effects[19] = Animated<SpinningWeb>("spinningWeb", "OnEffect", "OnFinish");
      // SpinningWeb holds the plain web prefab, so slot 13 must already be filled when this line
      // runs.
      effects[19].GetComponent<SpinningWeb>().spiderWeb = effects[13];
      effects[20] = Animated<WebBeingEnchanted>("webBeingEnchanted", "OnFinish");
      effects[21] = Effect<ScrollSlot>("scrollSlot", EffectType.GROUND);
    }

    // Wiring that needs the items, decor and status effects made first.
    static void WireEffects() {
      // The hole gets corpse items 400 and 401, the filled-hole prefab (9) and the graveDigger
      // status (35).
      effects[4].GetComponent<Hole>().corpses = new[] { Item(400), Item(401) };
      effects[4].GetComponent<Hole>().filledHole = effects[9];
      effects[4].GetComponent<Hole>().graveDiggerEffect = statusEffects[35];
      // Both webs share the immobilized status (10). The enchanted web also holds poisoned (22)
      // and charmed (3).
      effects[13].GetComponent<SpiderWeb>().immobilizedEffect = statusEffects[10];
      EnchantedSpiderWeb web = effects[5].GetComponent<EnchantedSpiderWeb>();
      web.immobilizedEffect = statusEffects[10];
      web.poisonedEffect = statusEffects[22];
      web.charmedEffect = statusEffects[3];
      // The snow patch applies the freezing status (7).
      effects[3].GetComponent<Snowpatch>().freezingEffect = statusEffects[7];
      // The scroll slot gets scroll item 300, the koma inu decor (13 and 14), their activated
      // effects (11 and 12), the filled-slot effect (10) and the cell shake prefab.
      ScrollSlot slot = effects[21].GetComponent<ScrollSlot>();
      slot.scroll = Item(300);
      slot.filledScrollSlot = effects[10];
      slot.komaInuA = decor[13];
      slot.komaInuN = decor[14];
      slot.komaInuActivatedA = effects[11];
      slot.komaInuActivatedN = effects[12];
      slot.cellShakePrefab = cellShake;
    }

    /// <summary>
    /// Message keys come from the name, e.g. "sleep" gives status_sleep and status_sleep_finished,
    /// which StatusEffect's logs look up. Classes used twice, such as Shapeshifted and Objectified,
    /// therefore get separate keys for each name.
    /// </summary>
    static GameObject Status<T>(string name, bool negative, Action<T> set = null) where T : StatusEffect {
      T status = Prefab<T>(name);
      status.isNegative = negative;
      status.messageKey = "status_" + name;
      status.finishedMessageKey = "status_" + name + "_finished";
      set?.Invoke(status);
      return status.gameObject;
    }

    /// <summary>
    /// Entry order here is the index, so inserting or moving an entry shifts every number after it,
    /// including those used just below and in WireEffects. Vaporized reads effects[3], so
    /// BuildEffects must run before this.
    /// </summary>
    static void BuildStatusEffects() {
      statusEffects = new[] {
        Status<Bleeding>("bleeding", true),
        Status<Blinded>("blinded", true),
        Status<BubbledUpEffect>("bubbled", false),
        Status<Charmed>("charmed", true, s => { s.enemyCharmedSprite = Make.Art("enemyCharmed"); s.playerCharmedSprite = Make.Art("playerCharmed"); }),
        Status<Cursed>("cursed", true),
        Status<Shapeshifted>("demonForm", false, s => { s.whatWereYou = "shapeshift_were"; s.whatAreYou = "shapeshift_are"; }),
        Status<EnvelopedInSmoke>("envelopedInSmoke", false),
        Status<Freezing>("freezing", true, s => { s.damage = 1; s.slowdown = 50; }),
        Status<Hasted>("hasted", false, s => s.caloriesPerTurn = 5),
        Status<HiruneEffect>("hirune", false, s => { s.nappingBaku = Decor("nappingBaku"); s.nutritionPerTurn = 5; }),
        Status<Immobilized>("immobilized", true, s => { s.evasionPenalty = 2; s.toHitPenalty = 2; }),
        Status<Inebriated>("inebriated", false),
        Status<Invisible>("invisible", false, s => s.caloriesPerTurn = 5),
        Status<IronMaidenEffect>("ironMaiden", true),
        Status<Objectified>("lanternized", false),
        Status<KiStanceEffect>("meditation", false, s => s.kiStanceKannushi = Decor("kiStanceKannushi")),
        Status<Nightmares>("nightmares", true),
        Status<Shapeshifted>("nopperabou", false, s => { s.whatWereYou = "shapeshift_were"; s.whatAreYou = "shapeshift_are"; }),
        Status<DamageEachTurn>("onFire", true, s => s.whatKey = "status_fire_what"),
        Status<Pacified>("pacified", true),
        Status<Paralyzed>("paralyzed", true),
        Status<PasswallEffect>("passwall", false),
        Status<DamageEachTurn>("poisoned", true, s => s.whatKey = "status_poison_what"),
        Status<Protected>("protected", false),
        Status<ShinigamiMaskEffect>("shinigamiMask", false),
        Status<Silenced>("silenced", true),
        Status<Sleep>("sleep", true),
        Status<Sprinting>("sprinting", false),
        Status<Summoned>("summoned", false, s => s.enemySummonedSprite = Make.Art("enemySummoned")),
        Status<Terrified>("terrified", true),
        Status<Objectified>("umbrellized", false),
        Status<Vaporized>("vaporized", false, s => { s.freezingCloud = Decor("freezingCloud"); s.snowpatch = effects[3]; }),
        Status<TofuDefense>("tofuDefense", false),
        Status<LiverPowderEffect>("liverPowder", false),
        Status<ChargingAbility>("synchroStrikeCharging", false),
        Status<Buffed>("graveDigger", false),
      };
      // Vaporized (31) and EnvelopedInSmoke (6) are wired after the array exists, because an entry
      // cannot refer to the array while it is still being built.
      statusEffects[31].GetComponent<Vaporized>().freezingEffect = statusEffects[7];
      statusEffects[6].GetComponent<EnvelopedInSmoke>().smokeCloud = effects[0];
    }

    static void BuildDecor() {
      // The second argument marks decor that cannot be walked through and the third adds a light,
      // so the stone lantern blocks movement while the paper lantern does not.
      decor = new[] {
        Decor("dirt"), Decor("water1", false), Decor("water2", false), Decor("laundry"), Decor("rock", false),
        Decor("barrel", false), Decor("pot"), Decor("fence", false), Decor("stoneLantern", false, true), Decor("paperLantern", true, true),
        Decor("shrine", false), Decor("bench"), Decor("stool"), Decor("komaInuA", false), Decor("komaInuN", false),
      };
      // WireEffects runs at the end of this method because it reads decor 13 and 14 together with
      // the status effects, so BuildStatusEffects must have run before BuildDecor.
      WireEffects();
    }
  }
}
