// The yokai roster: one actor prefab a roster index, with its brain, stats and action pool
// (slot 0 the attack, slots 1.. the abilities in the order the brains and AbilityIndex fix).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Start {
  public static partial class Prefabs {
    /// <summary>
    /// One roster slot: the key is prefixed "yokai_", and YokaiIndex() extends it into the name,
    /// description, lore, icon and art keys.
    /// </summary>
    public struct Entry { public string key; public bool playable; public int tier; public bool countsAsKill; }

    /// <summary>
    /// Indexed like the yokai array. Yokai fills one slot per call, and BuildYokai fills the random
    /// slot.
    /// </summary>
    static Entry[] roster;
    /// <summary>
    /// One shared AttackActionAnimated prefab. Most roster entries put it in pool slot 0, so the
    /// EffectDestroyer that CutsWebs adds applies to all of them.
    /// </summary>
    static AnimatedAction attack;
    /// <summary>
    /// Built once in BuildYokai and handed to every SoulMirror, so all yokai share the same two
    /// icon prefabs.
    /// </summary>
    static GameObject wanderingIcon, attackingIcon; // the AI state icons over a yokai

    /// An ability prefab: Ability (locked, per-level costs) + T + a blank icon; T's per-level arrays
    /// that set leaves empty get plain rising values.
    static AnimatedAction A<T>(string key, Action<T> set = null) where T : AbilityAction {
      // Level -1 leaves the ability locked until the loop at the end of BuildYokai opens some. The
      // four-entry arrays hold levels 0 to 3, e.g. actorMinLevel 0, 3, 6, 9.
      T action = Prefab<T>("ability_" + key);
      Ability ability = action.gameObject.AddComponent<Ability>();
      ability.level = -1;
      ability.abilityNameKey = "ability_" + key + "_name";
      ability.descriptionKey = "ability_" + key + "_description";
      ability.levelSpecificKey = "ability_" + key + "_levels";
      ability.cost = new[] { 1, 2, 2, 3 };
      ability.hpCost = new[] { 0, 0, 0, 0 };
      ability.cooldown = new[] { 4, 3, 3, 2 };
      ability.actorMinLevel = new[] { 0, 3, 6, 9 };
      ability.upgradable = true;
      ability.unlockable = true;
      // Runs before FillLevels. FillLevels only fills array fields that are still null or empty,
      // so any array set here is kept; an array type it has no default for, such as string, stays
      // as set.
      set?.Invoke(action);
      FillLevels(action);
      return action;
    }

    /// An attack or ability that ends the effects listed (webs) on the cells it cuts through.
    static void CutsWebs(Component action) {
      // Assigns a new list each call, replacing any earlier one on the same prefab.
      action.gameObject.AddComponent<EffectDestroyer>().destroyedEffects = new[] { effects[13], effects[5] };
    }

    static void Yokai<TBrain>(int index, string key, bool playable, int tier, int hp, int sp, Dice damage,
        AnimatedAction attack, params AnimatedAction[] abilities) where TBrain : Component {
      // Only the hitodama slot has countsAsKill false.
      roster[index] = new Entry { key = "yokai_" + key, playable = playable, tier = tier, countsAsKill = index != global::YokaiIndex.HITODAMA_ID };
      // The object must already exist. Ensure makes every slot but the random one before
      // BuildYokai, and go.name throws NullReferenceException on a null slot.
      GameObject go = yokai[index];
      go.name = key;

      // The puppet: a clip for every trigger the actions fire, with the event that ends the action,
      // and a clip named as each action asks for its duration.
      bool hidden = abilities.Length > 0 && abilities[0] is HiddenAbility;
      // Each tuple is clip name, length, event. Controller moves every event to half the clip's
      // length, so Attack's PerformSavedAction fires at 0.15 of 0.3.
      var clips = new List<(string, float, string)> { ("Idle", 1f, null), ("Attack", 0.3f, "PerformSavedAction"), ("Attacked", 0.2f, "OnAttackedAnimation") };
      // Clip names count from 1 to match pool slots 1 onward: four abilities give Ability1 to
      // Ability4.
      for (int i = 1; i <= abilities.Length; i++) clips.Add(("Ability" + i, 0.3f, hidden ? null : "PerformSavedAction"));
      foreach (AnimatedAction action in abilities) {
        // Reads a CLIP_NAME constant on the action's own type, public or not. GetRawConstantValue
        // only works on constant fields, and a type without one adds no clip.
        FieldInfo clip = action.GetType().GetField("CLIP_NAME", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        if (clip != null) clips.Add(((string)clip.GetRawConstantValue(), 0.3f, null));
      }
      // The sprite and animator live on a child, which is why YokaiIndex() takes the controller
      // with GetComponentInChildren.
      GameObject puppet = Make.Object("Puppet", go.transform);
      puppet.AddComponent<SpriteRenderer>().sprite = Make.Art(key);
      puppet.AddComponent<Animator>().runtimeAnimatorController = Controller(clips.ToArray());
      puppet.AddComponent<Puppet>();

      // Must match the "Attacked" clip name added above.
      go.AddComponent<Actor>().attackedClipName = "Attacked";
      Attributes stats = go.AddComponent<Attributes>();
      stats.hp = new Stat(hp);
      stats.sp = new Stat(sp);
      stats.damage = damage;
      // Every roster entry gets toHit 2. Only hp, sp and damage vary.
      stats.toHit = 2;
      go.AddComponent<TBrain>();
      go.AddComponent<FOV>();
      go.AddComponent<Energy>();
      // Slot 0 holds the attack and slots 1 onward hold the abilities in argument order. The
      // unlock loop and SubBrain read this order.
      AnimatedAction[] actions = new AnimatedAction[abilities.Length + 1];
      actions[0] = attack;
      abilities.CopyTo(actions, 1);
      go.AddComponent<ActionPool>().actions = actions;
      go.AddComponent<Visibility>();
      SoulMirror mirror = go.AddComponent<SoulMirror>();
      mirror.wanderingImage = wanderingIcon;
      mirror.attackingImage = attackingIcon;
      SoundGenerator sounds = go.AddComponent<SoundGenerator>();
      sounds.move = new[] { new AudioClip("move") };
      sounds.bump = new AudioClip("bump");
      sounds.open = new AudioClip("open");
      sounds.close = new AudioClip("close");
      sounds.attack = new AudioClip("attack");
      sounds.miss = new AudioClip("miss");
      sounds.alert = new AudioClip("alert");
      go.AddComponent<ActorStatus>();
      go.AddComponent<Traversability>();
      go.AddComponent<TurnExecutor>();
      go.AddComponent<CharacterProgression>();
      go.AddComponent<ActiveEffects>();
      ActiveEffectsDrawer drawer = go.AddComponent<ActiveEffectsDrawer>();
      // Two sprite children act as the drawer's effect icon slots.
      drawer.icons = new[] { Make.Add<SpriteRenderer>("icon0", go.transform), Make.Add<SpriteRenderer>("icon1", go.transform) };
      go.AddComponent<Inventory>();
      go.AddComponent<HpRegen>();
      go.AddComponent<MpRegen>();
      go.AddComponent<Hunger>().hungerFactor = 1f; // 0 would freeze calories
      Death death = go.AddComponent<Death>();
      // The corpse, code 400, so items must be built before yokai.
      death.drop = Item(400);
      death.deathSoundLog = true;
      death.deathSfx = new AudioClip("death");
    }

    static void BuildYokai() {
      // The random slot gets only a roster entry, "yokai_random" and playable. Ensure never makes
      // its prefab.
      roster = new Entry[YokaiCount];
      roster[global::YokaiIndex.RANDOM_YOKAI_ID] = new Entry { key = "yokai_random", playable = true };
      // Built before the first Yokai call, because every call receives this same instance.
      attack = EngineHost.NewPrefab("attack").AddComponent<AttackActionAnimated>();
      wanderingIcon = EngineHost.NewPrefab("wanderingIcon");
      wanderingIcon.AddComponent<SpriteRenderer>().sprite = Make.Art("wanderingIcon");
      attackingIcon = EngineHost.NewPrefab("attackingIcon");
      attackingIcon.AddComponent<SpriteRenderer>().sprite = Make.Art("attackingIcon");
      CutsWebs(attack);

      // Arguments: roster index, key, playable, tier, hp, sp, damage dice, slot-0 attack, then the
      // abilities. The index must agree with the global YokaiIndex ids this file checks
      // (HITODAMA_ID, TANUKI_ID).
      Yokai<AobouzuBrain>(0, "aobouzu", true, 1, 14, 8, new Dice(1, 6),
        attack, A<FadeAnimated>("fade"), A<ScreamAnimated>("scream"), A<EmesisAnimated>("emesis"), A<EvolutionAnimated>("evolution"));
      Yokai<BakuBrain>(1, "baku", true, 2, 14, 10, new Dice(1, 5),
        attack, A<SoporificBreathAnimated>("soporificBreath"), A<DreamFuelAnimated>("dreamFuel", a => {
          a.tastes = new[] { "taste_sweet", "taste_bitter", "taste_sour" };
          a.baseTastes = new[] { "taste_faint", "taste_rich", "taste_rich", "taste_divine" };
        }), A<HiruneAnimated>("hirune"), A<NightmareFieldAnimated>("nightmareField"));
      Yokai<ChouchinObakeBrain>(2, "chouchinObake", true, 0, 10, 8, new Dice(1, 4),
        attack, A<SelfDestructionAnimated>("selfDestruction", a => { a.fireCloud = fireBreath; a.fireCloudLifeSpan = 3; }),
        A<SpitFlamesAnimated>("spitFlames", a => { a.fireBreath = fireBreath; a.fireCloud = effects[1]; }),
        A<IlluminateAnimated>("illuminate"), A<LanternShapeAnimated>("lanternShape"));
      // summonOni points at yokai[25] before that slot is built. This works because Ensure made
      // every object up front; Yokai fills it in later in this method.
      Yokai<EnmaDaiouBrain>(3, "enmaDaiou", false, 4, 40, 20, new Dice(2, 6),
        attack, A<TormentAnimated>("torment"), A<TranslocateAnimated>("translocate"),
        A<SummonOniAnimated>("summonOni", a => a.oniPrefab = yokai[25]), A<CoinTossAnimated>("coinToss"));
      Yokai<HanyaBrain>(4, "hanya", true, 1, 12, 10, new Dice(1, 6),
        attack, A<SpiritShurikenAnimated>("spiritShuriken", a => a.dart = projectile), A<IronMaidenAnimated>("ironMaiden"),
        A<SyphonSpiritAnimated>("syphonSpirit"), A<ShinigamiMaskAnimated>("shinigamiMask"));
      // Hitodama has its own attack prefab instead of the shared one, so CutsWebs does not apply
      // to it.
      Yokai<HitodamaBrain>(5, "hitodama", true, 0, 3, 3, new Dice(1, 1),
        EngineHost.NewPrefab("hitodamaAttack").AddComponent<HitodamaAttackAction>(), A<PossessAnimated>("possess"));
      // Hibiki has only the attack, so the unlock loop skips it; kiEcho below uses it as the echo
      // prefab.
      Yokai<HibikiBrain>(6, "hibiki", false, 0, 1, 0, new Dice(1, 1), attack);
      Yokai<JorougumoBrain>(7, "jorougumo", true, 1, 12, 10, new Dice(1, 6),
        attack, A<SpinWebAnimated>("spinWeb", a => a.spinningWeb = effects[19]), A<PoisonKissAnimated>("poisonKiss"),
        A<CharmAnimated>("charm"), A<EnchantedThreadAnimated>("enchantedThread", a => a.webEnchantingEffect = effects[20]));
      Yokai<KitsuneBrain>(8, "kitsune", true, 0, 10, 10, new Dice(1, 5),
        attack, A<AuraRailgunAnimated>("auraRailgun", a => a.beams = new[] { auraBeam, auraBeam, auraBeam, auraBeam, auraBeam, auraBeam, auraBeam, auraBeam }),
        A<AuraBulletAnimated>("auraBullet", a => a.bullet = projectile), A<RechargeAnimated>("recharge"), A<AuraBubbleAnimated>("auraBubble"));
      Yokai<KarakasaBrain>(9, "karakasa", true, 0, 11, 6, new Dice(1, 5),
        attack, A<TasteAnimated>("taste"), A<GlideAnimated>("glide", a => a.glidingKasa = projectile), A<KaitenAnimated>("kaiten"), A<UmbrellaShapeAnimated>("umbrellaShape"));
      // Lingchi cuts webs like the shared attack, through the same EffectDestroyer.
      Yokai<KamaitachiBrain>(10, "kamaitachi", true, 0, 10, 8, new Dice(1, 6),
        attack, A<HamstringAnimated>("hamstring"), A<LingchiAnimated>("lingchi", a => CutsWebs(a)), A<MedicineAnimated>("medicine"), A<TatsumakiAnimated>("tatsumaki"));
      Yokai<IttanMomenBrain>(11, "ittanMomen", true, 1, 12, 10, new Dice(1, 5),
        attack, A<UltimateBindingAnimated>("ultimateBinding"), A<BindingOfSilenceAnimated>("bindingOfSilence"),
        A<BindingOfPeaceAnimated>("bindingOfPeace"), A<WarpAnimated>("warp"));
      Yokai<KannushiBrain>(12, "kannushi", true, 2, 12, 12, new Dice(1, 6),
        attack, A<KiEchoAnimated>("kiEcho", a => a.echoPrefab = yokai[6]), A<KiStanceAnimated>("kiStance"),
        A<MassExorcismAnimated>("massExorcism", a => { a.pushTime = 0.2f; a.pushSteps = 2; }), A<KiArrowAnimated>("kiArrow", a => a.arrow = projectile));
      Yokai<KarasuTenguBrain>(13, "karasuTengu", true, 3, 14, 10, new Dice(1, 8),
        attack, A<KazekiriAnimated>("kazekiri", a => CutsWebs(a)), A<SmokescreenAnimated>("smokescreen"), A<BlindSpotAnimated>("blindSpot"),
        A<SynchroStrikeAnimated>("synchroStrike", a => a.tengu = new[] { tengu }));
      // The kodama and its sapling share these ability prefabs. When the loop unlocks softGrass
      // for the playable kodama, the sapling's pool sees level 0 as well.
      AnimatedAction[] kodama = {
        A<SoftGrassAnimated>("softGrass"), A<SpikyShrubsAnimated>("spikyShrubs"), A<ToweringTreesAnimated>("toweringTrees"),
        A<MitosisAnimated>("mitosis", a => { a.pileOfBones = Item(401); a.kodama = yokai[24]; }),
      };
      Yokai<KodamaBrain>(14, "kodama", true, 0, 9, 10, new Dice(1, 4), attack, kodama);
      Yokai<NekomataBrain>(15, "nekomata", true, 0, 10, 10, new Dice(1, 5),
        attack, A<ConjureFireAnimated>("conjureFire", a => a.fireball = projectile), A<CurseAnimated>("curse"),
        A<DeadPlaythingsAnimated>("deadPlaythings", a => a.skeleton = yokai[22]), A<DemonFormAnimated>("demonForm"));
      Yokai<NekomataDemonBrain>(16, "nekomataDemon", false, 3, 20, 12, new Dice(2, 5),
        attack, A<BakunyanAnimated>("bakunyan", a => { a.bakunyan = bakunyan; a.fireCloud = effects[1]; a.fireCloudLifeSpan = 3; }));
      Yokai<MouryouBrain>(17, "mouryou", true, 1, 13, 8, new Dice(1, 6),
        attack, A<SlashAnimated>("slash"), A<SprintAnimated>("sprint"), A<BurrowAnimated>("burrow"), A<LifestealAnimated>("lifesteal"));
      // Added after this Yokai call so the Mouryou prefab already has its other components. Both
      // corpse codes restore hp.
      MouryouCorpseEating eating = yokai[17].AddComponent<MouryouCorpseEating>();
      eating.hpRestoringFood = new[] { Item(400), Item(401) };
      Yokai<NurikabeBrain>(18, "nurikabe", true, 2, 18, 8, new Dice(1, 5),
        attack, A<GuardAnimated>("guard"), A<CrushAnimated>("crush"), A<PasswallAnimated>("passwall"), A<WallpressAnimated>("wallpress"));
      // Shared by oni (19) and summonedOni (25), like the kodama array.
      AnimatedAction[] oni = {
        A<BreathFireAnimated>("breathFire", a => { a.fireBreath = fireBreath; a.fireCloud = effects[16]; a.fireCloudLifeSpan = 3; }),
        A<ImpaleAnimated>("impale", a => a.tacklingOni = projectile), A<ShakeAnimated>("shake", a => a.cellShakePrefab = cellShake), A<OniStrikeAnimated>("oniStrike"),
      };
      Yokai<OniBrain>(19, "oni", true, 3, 18, 8, new Dice(2, 4), attack, oni);
      Yokai<NopperabouBrain>(20, "nopperabou", true, 0, 10, 6, new Dice(1, 5), attack, A<SmileAnimated>("smile"));
      Yokai<YukiOnnaBrain>(21, "yukiOnna", true, 0, 10, 10, new Dice(1, 5),
        Breath<YukiOnnaAttackActionAnimated>("yukiOnnaAttack", (a, fx) => a.freezingBreath = fx),
        A<ThrowIcicleAnimated>("throwIcicle", a => a.icicle = projectile), A<FreezingHugAnimated>("freezingHug"), A<WinterAnimated>("winter"), A<VaporizeAnimated>("vaporize"));
      Yokai<MonsterBrain>(22, "skeleton", false, 0, 5, 0, new Dice(1, 4), attack);
      Yokai<TanukiBrain>(23, "tanuki", true, 2, 12, 10, new Dice(1, 6),
        Breath<TanukiAttackActionAnimated>("tanukiAttack", (a, fx) => a.steamingBreath = fx),
        A<HiddenAbility>("hidden1"), A<HiddenAbility>("hidden2"), A<HiddenAbility>("hidden3"), A<HiddenAbility>("hidden4"));
      Yokai<KodamaBrain>(24, "kodamaSapling", false, 0, 4, 4, new Dice(1, 3), attack, kodama);
      Yokai<OniBrain>(25, "summonedOni", false, 3, 12, 6, new Dice(1, 8), attack, oni);
      Yokai<MonsterBrain>(26, "gaki", true, 0, 8, 0, new Dice(1, 4), attack);

      // Every playable yokai but the tanuki (whose abilities are borrowed) starts with its first
      // ability learned.
      for (int i = 0; i < YokaiCount; i++)
        if (yokai[i] != null && roster[i].playable && i != global::YokaiIndex.TANUKI_ID) {
          AnimatedAction[] actions = yokai[i].GetComponent<ActionPool>().actions;
          if (actions.Length > 1) actions[1].GetComponent<Ability>().level = 0;
        }
    }

    /// An attack that also shows a breath effect on its target, ended by its clip.
    static AnimatedAction Breath<T>(string name, Action<T, GameObject> set) where T : AnimatedAction {
      // Pairs a new attack prefab with an effect prefab named name + "Fx" whose clip fires
      // OnFinish. The caller stores the effect in its own field.
      T action = EngineHost.NewPrefab(name).AddComponent<T>();
      set(action, Animated<Effect>(name + "Fx", "OnFinish"));
      return action;
    }

    /// The tanuki's fighting styles: each borrows four roster abilities, in its pool's slot order.
    static void BuildTanukiBrains() {
      // Must run after BuildYokai, because SubBrain searches the finished action pools.
      tanukiBrains = new[] {
        SubBrain<ComboTanuki>(typeof(ImpaleAnimated), typeof(GlideAnimated), typeof(OniStrikeAnimated), typeof(MassExorcismAnimated)),
        SubBrain<CondemningTanuki>(typeof(CurseAnimated), typeof(SlashAnimated), typeof(TormentAnimated), typeof(ScreamAnimated)),
        SubBrain<DisablingTanuki>(typeof(HamstringAnimated), typeof(BindingOfPeaceAnimated), typeof(BindingOfSilenceAnimated), typeof(TranslocateAnimated)),
        SubBrain<FickleTanuki>(typeof(SmokescreenAnimated), typeof(WarpAnimated), typeof(PasswallAnimated), typeof(TranslocateAnimated)),
        SubBrain<FieryTanuki>(typeof(SpitFlamesAnimated), typeof(BreathFireAnimated), typeof(ConjureFireAnimated), typeof(SelfDestructionAnimated)),
        SubBrain<HunterTanuki>(typeof(FadeAnimated), typeof(KazekiriAnimated), typeof(SprintAnimated), typeof(LifestealAnimated)),
        SubBrain<ManyFacedTanuki>(typeof(DemonFormAnimated), typeof(VaporizeAnimated), typeof(LanternShapeAnimated), typeof(UmbrellaShapeAnimated)),
        SubBrain<NotAChouchinTanuki>(typeof(SpitFlamesAnimated), typeof(FreezingHugAnimated), typeof(UmbrellaShapeAnimated), typeof(SelfDestructionAnimated)),
        SubBrain<RubberBombTanuki>(typeof(TranslocateAnimated), typeof(RechargeAnimated), typeof(SelfDestructionAnimated), typeof(ShinigamiMaskAnimated)),
        SubBrain<SummonerTanuki>(typeof(KiEchoAnimated), typeof(CharmAnimated), typeof(DeadPlaythingsAnimated), typeof(SummonOniAnimated)),
      };
    }

    /// <summary>
    /// For each requested type, walks the yokai in roster order and each pool in slot order, taking
    /// the first action of exactly that type (subclasses never match). The null check keeps that
    /// first match, so TranslocateAnimated resolves to enmaDaiou's slot-2 ability. The brain holds
    /// that same prefab. A type found in no pool leaves its slot null.
    /// </summary>
    static GameObject SubBrain<T>(params Type[] abilities) where T : SubBrain {
      T brain = EngineHost.NewPrefab(typeof(T).Name).AddComponent<T>();
      brain.abilities = new AnimatedAction[abilities.Length];
      for (int i = 0; i < abilities.Length; i++)
        foreach (GameObject prefab in yokai)
          foreach (AnimatedAction action in prefab == null ? new AnimatedAction[0] : prefab.GetComponent<ActionPool>().actions)
            if (brain.abilities[i] == null && action.GetType() == abilities[i]) brain.abilities[i] = action;
      return brain.gameObject;
    }
  }
}
