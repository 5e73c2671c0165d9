/*
 * Reworks the spinning Gambit enemy through Harmony patches and a BepInEx config. GambitRules
 * carries the tunable values, and GambitConfig binds, reads and writes them as config entries.
 * GambitEncounters can add one Gambit to the host's enemy list during level setup, or spawn one on
 * demand through a coroutine that calls the level generator's private methods by reflection.
 * GambitGambler recolours the wheel and snapshots the rules at each spin. It then replaces the
 * landing effect and money-bag payout with its own rewards, steals and bankruptcy, all applied
 * only on the host or in single player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Photon.Pun;
using HarmonyLib;
using BepInEx;
using BepInEx.Configuration;

namespace GambitGambler
{
    /// <summary>Rule set applied to Gambit encounters, rewards and penalties.</summary>
    [Serializable]
    public sealed class GambitRules
    {
        /// <summary>Roll once per gameplay level for an extra Gambit even without a natural direction change.</summary>
        public bool ExtraEncounters = false;
        /// <summary>Percent chance to add one encounter; zero disables the extra encounter path.</summary>
        public float SpawnChance = 50f;
        /// <summary>Maximum number of mod-added Gambits in one Run level.</summary>
        public int MaximumGambits = 3;
        /// <summary>
        /// Scales the quota-based prize in SpawnRewards, for example 1.5 turns a 10000 prize into
        /// 15000. Zero gives a zero payout.
        /// </summary>
        public float RewardMultiplier = 1f;
        /// <summary>
        /// Chooses how SpawnRewards splits a prize between physical bags and direct currency
        /// deposits.
        /// </summary>
        public PayoutDelivery Delivery = PayoutDelivery.CurrentBehavior;
        /// <summary>
        /// Applied in ExecuteSteal after the minimum charge, so it scales the minimum too.
        /// </summary>
        public float StealMultiplier = 1f;
        /// <summary>
        /// Share of run currency taken on black. ExecuteBankruptcy rounds it to a whole percent
        /// before use.
        /// </summary>
        public float BankruptcyPercent = 100f;
        /// <summary>
        /// When false, TriggerEnemyAlert skips the investigate call and shows shorter messages.
        /// </summary>
        public bool AlertEnemies = true;

        /// <summary>
        /// Every field is a bool, int, float or enum, so the shallow MemberwiseClone gives an
        /// independent snapshot.
        /// </summary>
        public GambitRules Copy() => (GambitRules)MemberwiseClone();

        /// <summary>
        /// Same bounds as the config entries' acceptable ranges, with MaximumGambits limited to 1
        /// to 5 and Delivery required to be a declared enum value.
        /// </summary>
        public bool IsValid() =>
            InRange(SpawnChance, 0f, 100f) && InRange(RewardMultiplier, 0f, 5f) && MaximumGambits >= 1 && MaximumGambits <= 5 &&
            InRange(StealMultiplier, 0f, 3f) &&
            InRange(BankruptcyPercent, 0f, 100f) && Enum.IsDefined(typeof(PayoutDelivery), Delivery);

        /// <summary>
        /// NaN fails every comparison, so it is rejected explicitly along with infinities before
        /// the bounds check.
        /// </summary>
        private static bool InRange(float value, float min, float max) => !float.IsNaN(value) && !float.IsInfinity(value) && value >= min && value <= max;
    }

    /// <summary>
    /// CurrentBehavior keeps the colour-based bag counts, BagsOnly forces at least one bag for any
    /// positive prize, and DirectDeposit never spawns bags.
    /// </summary>
    public enum PayoutDelivery { CurrentBehavior, BagsOnly, DirectDeposit }

    /// <summary>BepInEx configuration entries for the local rules.</summary>
    public static class GambitConfig
    {
        /// <summary>
        /// Defaults to F6. The config binds it under a section that is separate from the other
        /// tools.
        /// </summary>
        public static ConfigEntry<KeyCode> MenuKeybind = null!;
        /// <summary>
        /// The entries stay null until Init runs, so LocalRules and Save must not be called before
        /// that.
        /// </summary>
        private static ConfigEntry<bool> extraEncounters = null!;
        private static ConfigEntry<bool> alertEnemies = null!;
        private static ConfigEntry<int> maximumGambits = null!;
        private static ConfigEntry<float> spawnChance = null!, rewardMultiplier = null!, stealMultiplier = null!, bankruptcyPercent = null!;
        private static ConfigEntry<PayoutDelivery> delivery = null!;

        /// <summary>
        /// Each setting is bound under its own section, and the numeric ones carry the same ranges
        /// that GambitRules.IsValid checks.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            MenuKeybind = config.Bind("Controls", "Menu Keybind", KeyCode.F6, "Local settings-menu key; independent of ValuableTracker.");
            extraEncounters = config.Bind("Encounters", "Additional Encounters", false, "Host: roll once per gameplay level without a naturally selected Gambit.");
            spawnChance = config.Bind("Encounters", "Additional Spawn Chance", 50f, new ConfigDescription("Percent chance to add one Gambit; zero leaves natural spawning unchanged.", new AcceptableValueRange<float>(0f, 100f)));
            maximumGambits = config.Bind("Encounters", "Maximum Gambits", 3, new ConfigDescription("Host: limit for mod-added Gambits, counting all existing Gambits including natural and temporarily despawned ones. Lowering it does not remove existing enemies.", new AcceptableValueRange<int>(1, 5)));
            rewardMultiplier = config.Bind("Rewards", "Reward Multiplier", 1f, new ConfigDescription("Multiplier for existing quota-based rewards.", new AcceptableValueRange<float>(0f, 5f)));
            delivery = config.Bind("Rewards", "Payout Delivery", PayoutDelivery.CurrentBehavior, "Current behavior, physical bags only, or direct currency deposits.");
            stealMultiplier = config.Bind("Penalties", "Steal Multiplier", 1f, new ConfigDescription("Multiplier for the red outcome, including its minimum charge.", new AcceptableValueRange<float>(0f, 3f)));
            bankruptcyPercent = config.Bind("Penalties", "Bankruptcy Loss Percent", 100f, new ConfigDescription("Percentage of run currency lost on black.", new AcceptableValueRange<float>(0f, 100f)));
            alertEnemies = config.Bind("Penalties", "Alert Nearby Enemies", true, "Alert nearby enemies when broke or unable to pay.");
        }

        /// <summary>
        /// Builds a fresh GambitRules from the current entry values on every call, so callers never
        /// share an instance.
        /// </summary>
        public static GambitRules LocalRules() => new GambitRules
        {
            ExtraEncounters = extraEncounters.Value, SpawnChance = spawnChance.Value, MaximumGambits = maximumGambits.Value,
            RewardMultiplier = rewardMultiplier.Value, Delivery = delivery.Value,
            StealMultiplier = stealMultiplier.Value, BankruptcyPercent = bankruptcyPercent.Value, AlertEnemies = alertEnemies.Value
        };

        /// <summary>
        /// Writes every field back into its entry, which lets BepInEx persist it. Nothing is
        /// validated here.
        /// </summary>
        public static void Save(GambitRules rules)
        {
            extraEncounters.Value = rules.ExtraEncounters; spawnChance.Value = rules.SpawnChance;
            maximumGambits.Value = rules.MaximumGambits; rewardMultiplier.Value = rules.RewardMultiplier;
            delivery.Value = rules.Delivery; stealMultiplier.Value = rules.StealMultiplier;
            bankruptcyPercent.Value = rules.BankruptcyPercent; alertEnemies.Value = rules.AlertEnemies;
        }
    }

    /// <summary>Adds the optional one-roll-per-level encounter using the original spawn asset and wait rules.</summary>
    [HarmonyPatch]
    public static class GambitEncounters
    {
        /// <summary>
        /// Private LevelGenerator and EnemyParent members are resolved once by name and used by
        /// SpawnRoutine through reflection.
        /// </summary>
        private static readonly MethodInfo Prepare = AccessTools.Method(typeof(LevelGenerator), "PrefabsPrepare");
        private static readonly MethodInfo Spawn = AccessTools.Method(typeof(LevelGenerator), "EnemySpawn");
        private static readonly FieldInfo SpawnTarget = AccessTools.Field(typeof(LevelGenerator), "EnemiesSpawnTarget");
        private static readonly FieldInfo FirstPoint = AccessTools.Field(typeof(EnemyParent), "firstSpawnPoint");
        private static readonly MethodInfo Activate = AccessTools.Method(typeof(EnemyParent), "Spawn");

        /// <summary>
        /// Holds a short message describing the last manual spawn attempt. It is set by SpawnNow
        /// and SpawnRoutine.
        /// </summary>
        public static string Status { get; private set; } = "";
        /// <summary>
        /// True while a SpawnRoutine coroutine is running, which blocks a second SpawnNow call from
        /// starting another.
        /// </summary>
        public static bool Spawning { get; private set; }

        /// <summary>
        /// Finds the loaded EnemySetup with a spawn prefab whose resource path ends in "/Enemy -
        /// Spinny", matched case-insensitively. It returns null when none is loaded.
        /// </summary>
        private static EnemySetup? FindSetup() => Resources.FindObjectsOfTypeAll<EnemySetup>().FirstOrDefault(setup =>
            setup != null && setup.spawnObjects != null && setup.spawnObjects.Any(prefab => prefab != null && prefab.ResourcePath != null && prefab.ResourcePath.EndsWith("/Enemy - Spinny", StringComparison.OrdinalIgnoreCase)));

        /// <summary>
        /// Counts inactive Gambits too, so a temporarily despawned one still counts toward the
        /// limit.
        /// </summary>
        public static int GambitCount() => UnityEngine.Object.FindObjectsByType<EnemySpinny>(FindObjectsInactive.Include, FindObjectsSortMode.None).Length;
        /// <summary>
        /// For example, with MaximumGambits 3 and three EnemySpinny objects present, any further
        /// spawn is refused.
        /// </summary>
        public static bool AtLimit() => GambitCount() >= GambitSession.Instance.Rules.MaximumGambits;

        /// <summary>
        /// Runs after EnemyDirector.AmountSetup has built the level's enemy list, which lets it
        /// append one extra Gambit setup.
        /// </summary>
        [HarmonyPatch(typeof(EnemyDirector), "AmountSetup")]
        [HarmonyPostfix]
        private static void AddEncounter(EnemyDirector __instance,
            List<EnemySetup> ___enemyList, List<EnemySetup> ___enemyListCurrent, int ___enemyListIndex, ref int ___totalAmount)
        {
            // Only the host or a single-player game rolls, only in a run level, and only when
            // ExtraEncounters is on.
            if (!SemiFunc.IsMasterClientOrSingleplayer() || !SemiFunc.RunIsLevel() || !GambitSession.Instance.Rules.ExtraEncounters) return;
            var setup = FindSetup();
            if (setup == null) { GambitGambler.Instance.LogWarning("Gambit setup was not found; additional encounter skipped."); return; }
            // Skips when Gambit is already chosen for this level or any Gambit exists, so this
            // path adds at most one.
            if (___enemyListCurrent.Contains(setup) || GambitCount() > 0 || AtLimit()) return;
            float chance = GambitSession.Instance.Rules.SpawnChance;
            // A chance of 0 never adds and 100 always adds. With 30, a roll from 0 up to 100 must
            // land below 30 to continue.
            if (chance <= 0f || (chance < 100f && UnityEngine.Random.Range(0f, 100f) >= chance)) return;
            // Inserts at enemyListIndex plus totalAmount in the full list, then records the setup
            // in the current list. It bumps totalAmount so the added entry counts in the level's
            // total.
            ___enemyList.Insert(___enemyListIndex + ___totalAmount, setup);
            ___enemyListCurrent.Add(setup); ___totalAmount++;
        }

        /// <summary>
        /// Manual spawn entry point. It validates the request, picks a spawn point, and hands the
        /// rest to SpawnRoutine on the GambitSession object.
        /// </summary>
        public static void SpawnNow()
        {
            // Returns silently when editing is not allowed or a spawn is already in progress. The
            // other failures report through Status.
            if (!GambitSession.CanEdit || Spawning) return;
            if (!SemiFunc.RunIsLevel() || !SemiFunc.LevelGenDone()) { Status = "START A LEVEL FIRST"; return; }
            if (AtLimit()) { Status = "GAMBIT LIMIT REACHED"; return; }
            var setup = FindSetup(); if (setup == null) { Status = "GAMBIT ASSET NOT AVAILABLE"; return; }
            var generator = LevelGenerator.Instance;
            var points = SemiFunc.LevelPointsGetAll();
            var players = GameDirector.instance.PlayerList;
            // A candidate must not be a truck point and must be at least 12 units from every
            // player, skipping destroyed players. Among those, the point farthest from the truck
            // path point wins.
            var target = points.Where(candidate => candidate && !candidate.Truck && players.All(player => !player || Vector3.Distance(player.transform.position, candidate.transform.position) >= 12f))
                .OrderByDescending(candidate => Vector3.Distance(candidate.transform.position, generator.LevelPathTruck.transform.position)).FirstOrDefault();
            if (target == null) { Status = "NO SAFE SPAWN POINT"; return; }
            // Spawning is set before the coroutine starts, and its finally block clears it again.
            Spawning = true; Status = "PREPARING GAMBIT";
            GambitSession.Instance.StartCoroutine(SpawnRoutine(generator, setup, target));
        }

        /// <summary>
        /// Prepares prefabs, spawns through the generator, and waits for the enemy director to
        /// register the new parent before activating it at the chosen point.
        /// </summary>
        private static IEnumerator SpawnRoutine(LevelGenerator generator, EnemySetup setup, LevelPoint point)
        {
            try
            {
                // PrefabsPrepare returns an IEnumerator, and yielding it runs that preparation to
                // completion before continuing.
                yield return (IEnumerator)Prepare.Invoke(generator, new object?[] { setup.spawnObjects, null, null });
                // The level may have changed while preparing, so the generator, point and edit
                // rights are checked again. An exit here leaves Status for the finally block to
                // turn into cancelled.
                if (!generator || generator != LevelGenerator.Instance || !point || !GambitSession.CanEdit || !SemiFunc.RunIsLevel() || !SemiFunc.LevelGenDone()) yield break;
                // Another Gambit may have appeared during the wait, so the limit is checked again.
                if (AtLimit()) { Status = "GAMBIT LIMIT REACHED"; yield break; }
                // Snapshots the existing Gambits so the one created by EnemySpawn can be told
                // apart afterwards.
                var existing = new HashSet<EnemySpinny>(UnityEngine.Object.FindObjectsByType<EnemySpinny>(FindObjectsInactive.Include, FindObjectsSortMode.None));
                // The generator's EnemiesSpawnTarget is saved and restored in the finally block,
                // so this extra spawn leaves that field as it was, even if EnemySpawn throws.
                var previousTarget = SpawnTarget.GetValue(generator);
                try { Spawn.Invoke(generator, new object[] { setup, point.transform.position }); }
                finally { SpawnTarget.SetValue(generator, previousTarget); }
                var gambit = UnityEngine.Object.FindObjectsByType<EnemySpinny>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                    .FirstOrDefault(candidate => !existing.Contains(candidate));
                if (!gambit) { Status = "SPAWN FAILED - CHECK LOG"; yield break; }
                var parent = gambit.GetComponentInParent<EnemyParent>();
                // Uses real time, so a 15-second timeout still expires when game time is slowed or
                // paused.
                float deadline = Time.realtimeSinceStartup + 15f;
                while (parent && generator && generator == LevelGenerator.Instance && GambitSession.CanEdit &&
                    !EnemyDirector.instance.enemiesSpawned.Contains(parent) && Time.realtimeSinceStartup < deadline) yield return null;
                if (!parent || !generator || generator != LevelGenerator.Instance || !GambitSession.CanEdit) yield break;
                if (!EnemyDirector.instance.enemiesSpawned.Contains(parent)) { Status = "GAMBIT SETUP TIMED OUT"; yield break; }
                // The chosen point is written into the private firstSpawnPoint before calling
                // EnemyParent.Spawn, so activation starts there.
                FirstPoint.SetValue(parent, point);
                Activate.Invoke(parent, null);
                Status = "GAMBIT SPAWNED";
            }
            finally
            {
                // Runs on normal completion, on every yield break, on exceptions, and when the
                // coroutine is stopped. Any run still showing PREPARING GAMBIT is reported as
                // cancelled.
                Spawning = false;
                if (Status == "PREPARING GAMBIT") Status = "SPAWN CANCELLED - CHECK LOG";
            }
        }
    }

    [HarmonyPatch]
    [BepInPlugin("GambitGambler", "Gambit Gambler", Version)]
    public class GambitGambler : BaseUnityPlugin
    {
        public const string Version = "1.1.0";
        /// <summary>
        /// Set in Awake. GambitEncounters uses it to log warnings.
        /// </summary>
        public static GambitGambler Instance { get; private set; } = null!;

        /// <summary>Records recoverable diagnostics from patch prerequisites.</summary>
        public void LogWarning(string message) => Logger.LogWarning(message);
        /// <summary>
        /// Written by TriggerMoneyUI and read by PreventHide to keep the currency display up for a
        /// short time.
        /// </summary>
        private static CurrencyUI? currencyDisplay;
        private static float currencyVisibleUntil;
        private const int VAL_1K = 1;
        private const int VAL_5K = 5;
        private const int VAL_10K = 10;

        private void Awake()
        {
            // The config is bound before anything else so the GambitConfig entries exist before
            // the session component or any patch can read rules.
            Instance = this; GambitConfig.Init(Config);
            gameObject.AddComponent<GambitSession>();
            Logger.LogInfo("Gambit Gambler Loaded!");
            // Applies every HarmonyPatch class in this assembly, including GambitEncounters.
            Harmony.CreateAndPatchAll(typeof(GambitGambler).Assembly);
        }

        // ==================================================================================
        // APPEARANCE & VISUAL SYNC
        // ==================================================================================
        [HarmonyPatch(typeof(EnemySpinny), "Awake")]
        [HarmonyPostfix]
        private static void ConfigureWheel(EnemySpinny __instance)
        {
            // Each Gambit gets a GambitSpinState, which holds the per-spin rule snapshot and the
            // reward guard.
            if (!__instance.GetComponent<GambitSpinState>()) __instance.gameObject.AddComponent<GambitSpinState>();
            // Nine slices with four red, two green, and one each of white, black and yellow. The
            // position in this array sets the slice's colour and its tint.
            EnemySpinny.Colors[] sliceOrder = {
                EnemySpinny.Colors.Red, EnemySpinny.Colors.White, EnemySpinny.Colors.Black,
                EnemySpinny.Colors.Red, EnemySpinny.Colors.Green, EnemySpinny.Colors.Red,
                EnemySpinny.Colors.Yellow, EnemySpinny.Colors.Red, EnemySpinny.Colors.Green
            };
            // Takes the shortest of the three arrays so neither of the enemy's arrays is written
            // past its end.
            int slices = Mathf.Min(__instance.SliceColours.Length, __instance.colors.Length, sliceOrder.Length);
            for (int i = 0; i < slices; i++)
            {
                __instance.SliceColours[i] = sliceOrder[i];
                __instance.colors[i] = GetColor(sliceOrder[i]);
            }
        }

        // Each spin carries a copied rule snapshot through to its landing and payout.
        [HarmonyPatch(typeof(EnemySpinny), "GetAndSyncRandomRotationRPC")]
        [HarmonyPostfix]
        private static void CaptureSpinRules(EnemySpinny __instance)
        {
            var state = __instance.GetComponent<GambitSpinState>();
            // Copies the rules at the moment of the spin, so config edits during the spin do not
            // change its payout. RewardHandled is cleared so SpawnRewards can pay once for this
            // spin.
            state.Rules = GambitSession.Instance.Rules.Copy();
            state.RewardHandled = false;
        }
        /// <summary>
        /// Falls back to the live session rules when the spin state holds no snapshot.
        /// </summary>
        private static GambitRules SpinRules(EnemySpinny instance) => instance.GetComponent<GambitSpinState>().Rules ?? GambitSession.Instance.Rules;

        [HarmonyPatch(typeof(EnemySpinny), "Update")]
        [HarmonyPrefix]
        private static void EnemySpinny_Update_Prefix(EnemySpinny __instance)
        {
            // At state value 10, a black target angle plays the red jingle and hurt particles
            // once. Setting jinglePlayed stops it repeating on later frames.
            if (__instance.currentState == (EnemySpinny.State)10)
            {
                if (!(bool)AccessTools.Field(typeof(EnemySpinny), "jinglePlayed").GetValue(__instance))
                {
                    if (__instance.GetCurrentColorbyAngle(__instance.targetAngleDegrees) == EnemySpinny.Colors.Black)
                    {
                        __instance.enemySpinnyAnim.jingleRed.Play(__instance.transform.position);
                        __instance.enemySpinnyAnim.hurtParticle.PlayParticles();
                        AccessTools.Field(typeof(EnemySpinny), "jinglePlayed").SetValue(__instance, true);
                    }
                }
            }

            // At state value 11, the landing effect is resolved once per spin by setting
            // effectDone before acting.
            if (__instance.currentState == (EnemySpinny.State)11)
            {
                bool effectDone = (bool)AccessTools.Field(typeof(EnemySpinny), "effectDone").GetValue(__instance);
                if (!effectDone)
                {
                    EnemySpinny.Colors finalColor = __instance.GetCurrentColorbyAngle(__instance.targetAngleDegrees);
                    AccessTools.Field(typeof(EnemySpinny), "effectDone").SetValue(__instance, true);

                    // Prize colours flag a money spawn, only when this client is the host or
                    // single player, and play the prize particles on every client.
                    if (finalColor == EnemySpinny.Colors.Yellow || finalColor == EnemySpinny.Colors.White || finalColor == EnemySpinny.Colors.Green)
                    {
                        AccessTools.Field(typeof(EnemySpinny), "moneyToBeSpawned").SetValue(__instance, SemiFunc.IsMasterClientOrSingleplayer());
                        AccessTools.Field(typeof(EnemySpinny), "isCollidingMoney").SetValue(__instance, false);
                        __instance.enemySpinnyAnim.moneyPrizeParticle.PlayParticles();
                    }
                    else
                    {
                        __instance.enemySpinnyAnim.smallhurtParticle.Play(true);
                        // Penalties change shared run currency, so only the host or single player
                        // applies them. Other clients only see the particles.
                        if (SemiFunc.IsMasterClientOrSingleplayer())
                        {
                            if (finalColor == EnemySpinny.Colors.Black)
                                ExecuteBankruptcy(__instance);
                            else if (finalColor == EnemySpinny.Colors.Red)
                                ExecuteSteal(__instance);
                        }
                    }
                    // The private CameraShake is invoked with the final colour for both prize and
                    // penalty outcomes.
                    AccessTools.Method(typeof(EnemySpinny), "CameraShake").Invoke(__instance, new object[] { finalColor });
                }
            }
        }

        /// <summary>
        /// Replaces the original SpawnMoneyBag entirely, because the prefix always returns false.
        /// </summary>
        [HarmonyPatch(typeof(EnemySpinny), "SpawnMoneyBag")]
        [HarmonyPrefix]
        private static bool SpawnRewards(EnemySpinny __instance)
        {
            // Clears the spawn flag first so the request is consumed even on clients that return
            // early.
            AccessTools.Field(typeof(EnemySpinny), "moneyToBeSpawned").SetValue(__instance, false);
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return false;
            var state = __instance.GetComponent<GambitSpinState>();
            // One payout per spin. CaptureSpinRules clears this flag when the next spin starts.
            if (state.RewardHandled) return false;
            state.RewardHandled = true;

            var rules = SpinRules(__instance);
            EnemySpinny.Colors finalColor = __instance.GetCurrentColorbyAngle(__instance.targetAngleDegrees);
            int rawHaulGoal = (int)AccessTools.Field(typeof(RoundDirector), "haulGoal").GetValue(RoundDirector.instance);
            // A non-positive haul goal is replaced with VAL_10K before the prize math.
            if (rawHaulGoal <= 0) rawHaulGoal = VAL_10K;
            int baseRawAmount = 0; int bagCount = 0;

            switch (finalColor)
            {
                // White pays the full haul goal in one bag. Yellow pays half the goal, and green
                // pays a random 15 to 30 percent of it, at least 1.
                case EnemySpinny.Colors.White: baseRawAmount = rawHaulGoal; bagCount = 1; break;
                case EnemySpinny.Colors.Yellow: baseRawAmount = rawHaulGoal / 2; bagCount = baseRawAmount > 10000 ? 3 : 2; break;
                case EnemySpinny.Colors.Green:
                    baseRawAmount = (rawHaulGoal * UnityEngine.Random.Range(15, 31)) / 100;
                    if (baseRawAmount < 1) baseRawAmount = 1;
                    bagCount = baseRawAmount > 5000 ? 1 : 0; break;
            }
            // Rounds the scaled prize in double precision and caps it at int.MaxValue.
            int totalAmountRaw = (int)Math.Min(int.MaxValue, Math.Round((double)baseRawAmount * rules.RewardMultiplier));
            // Bag counts are recomputed from the multiplied amount. With a 20000 goal, yellow
            // gives 10000 and 2 bags, but at multiplier 1.5 it gives 15000 and 3 bags.
            if (finalColor == EnemySpinny.Colors.Green) bagCount = totalAmountRaw > 5000 ? 1 : 0;
            else if (finalColor == EnemySpinny.Colors.Yellow) bagCount = totalAmountRaw > 10000 ? 3 : 2;
            // DirectDeposit removes all bags. BagsOnly raises a zero count to one whenever the
            // prize is positive.
            if (rules.Delivery == PayoutDelivery.DirectDeposit) bagCount = 0;
            else if (rules.Delivery == PayoutDelivery.BagsOnly && totalAmountRaw > 0) bagCount = Mathf.Max(1, bagCount);

            AccessTools.Method(typeof(EnemySpinny), "MoneyEffect").Invoke(__instance, null);
            AccessTools.Field(typeof(EnemySpinny), "moneyToBeSpawned").SetValue(__instance, false);

            // Deposits are counted in thousands, so 4000 becomes 4 and 1500 becomes 1. Any
            // positive prize gives at least 1, and a zero prize deposits 0.
            int totalAmountK = totalAmountRaw > 0 ? Mathf.Max(1, totalAmountRaw / 1000) : 0;
            if (bagCount > 0 && totalAmountRaw > 0) SpawnSmartLoot(__instance, totalAmountRaw, bagCount);
            else DirectDeposit(__instance, totalAmountK);

            // Bag payouts are shown in full dollars, while deposits are shown in thousands with a
            // K suffix.
            string wonAmount = bagCount > 0 ? SemiFunc.DollarGetString(totalAmountRaw) : FormatK(totalAmountK);
            string winmsg = finalColor == EnemySpinny.Colors.White ? "JACKPOT! Gambit gave you: $" + wonAmount : "YOU WIN! Gambit gave you: $" + wonAmount;
            GambitSession.Instance.Announce(winmsg, finalColor);
            return false;
        }

        // ==================================================================================
        // CORE MECHANICS & PENALTIES
        // ==================================================================================
        private static void ExecuteSteal(EnemySpinny instance)
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;
            int currentBankK = SemiFunc.StatGetRunCurrency();
            // Four times in five the steal takes 15 to 30 percent, and otherwise 31 to 50 percent,
            // since Range's integer upper bound is exclusive.
            int randomPercent = UnityEngine.Random.Range(1, 101) <= 80
                ? UnityEngine.Random.Range(15, 31)
                : UnityEngine.Random.Range(31, 51);
            int rawHaulGoal = (int)AccessTools.Field(typeof(RoundDirector), "haulGoal").GetValue(RoundDirector.instance);
            int defaultTargetK = rawHaulGoal / 1000;
            // The minimum charge is 5 percent of the haul goal in thousands and never below 1. For
            // example, a 50000 goal gives a minimum of 2.
            int minPenaltyK = Mathf.Max(1, (defaultTargetK * 5) / 100);
            int stolenAmountK = (currentBankK * randomPercent) / 100;
            if (stolenAmountK < minPenaltyK) stolenAmountK = minPenaltyK;
            // With a bank of 100, a 20 percent roll takes 20, and a StealMultiplier of 1.5 raises
            // that to 30.
            stolenAmountK = (int)Math.Min(int.MaxValue, Math.Round(stolenAmountK * (double)SpinRules(instance).StealMultiplier));

            // When the bank cannot cover the charge, any positive balance is zeroed and the alert
            // path runs instead of a normal steal.
            if (currentBankK < stolenAmountK)
            {
                if (currentBankK > 0) SemiFunc.StatSetRunCurrency(0);
                TriggerEnemyAlert(instance, stolenAmountK);
            }
            else
            {
                int newBankK = currentBankK - stolenAmountK;
                SemiFunc.StatSetRunCurrency(newBankK);
                TriggerMoneyUI();
                // Rolls above 30 can only come from the 31 to 50 range, and those get the greedy
                // message.
                string outcomeMsg = randomPercent > 30 ? "GAMBIT WAS GREEDY!" : "YOU LOST!";
                GambitSession.Instance.Announce(outcomeMsg + " Gambit won and stole your money. You lost: $" + FormatK(stolenAmountK), EnemySpinny.Colors.Red);
            }
        }

        private static void ExecuteBankruptcy(EnemySpinny instance)
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;
            int currentMoneyK = SemiFunc.StatGetRunCurrency();
            // An empty or negative balance goes straight to the alert path, and nothing is
            // deducted.
            if (currentMoneyK <= 0)
            {
                TriggerEnemyAlert(instance, 0);
                return;
            }

            // The percent is rounded to an integer, and a long product avoids overflow before the
            // division. For example, 37 at 50 percent gives 18, because the division truncates.
            int bankruptAmount = (int)((long)currentMoneyK * Mathf.RoundToInt(SpinRules(instance).BankruptcyPercent) / 100L);
            string amountStr = FormatK(bankruptAmount);

            SemiFunc.StatSetRunCurrency(currentMoneyK - bankruptAmount);
            TriggerMoneyUI();
            GambitSession.Instance.Announce($"BANKRUPTCY! Gambit took {SpinRules(instance).BankruptcyPercent:0}% of your money (${amountStr})", EnemySpinny.Colors.Black);
            instance.enemySpinnyAnim.HurtSound();
        }

        private static void DirectDeposit(EnemySpinny instance, int kAmount)
        {
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;
            int currentK = SemiFunc.StatGetRunCurrency();
            // Adds in long and caps at int.MaxValue so a large deposit cannot wrap negative.
            SemiFunc.StatSetRunCurrency((int)Math.Min(int.MaxValue, (long)currentK + kAmount));
            TriggerMoneyUI();
        }

        /// <summary>
        /// Splits the prize evenly across count bags. Integer division drops any remainder.
        /// </summary>
        private static void SpawnSmartLoot(EnemySpinny instance, int totalAmountRaw, int count)
        {
            int rawPerBag = totalAmountRaw / count;
            GameObject prefab = AssetManager.instance.surplusValuableSmall;
            ValuableVolume.Type lootSize = ValuableVolume.Type.Small;

            // Bag size comes from the per-bag value: above 10000 is big, above 5000 is medium, and
            // anything else is small. For example, 15000 over 3 bags gives 5000 each, which is
            // small.
            if (rawPerBag > 10000) { prefab = AssetManager.instance.surplusValuableBig; lootSize = ValuableVolume.Type.Big; }
            else if (rawPerBag > 5000) { prefab = AssetManager.instance.surplusValuableMedium; lootSize = ValuableVolume.Type.Medium; }

            for (int i = 0; i < count; i++)
            {
                Vector3 spawnPos = instance.moneyBagSpawnPoint.position + UnityEngine.Random.insideUnitSphere * 0.5f;

                // In multiplayer the bag is created as a Photon room object from the Valuables
                // resource path, so every client gets it. Single player instantiates it locally.
                GameObject bagObj = SemiFunc.IsMultiplayer()
                    ? PhotonNetwork.InstantiateRoomObject("Valuables/" + prefab.name, spawnPos, Quaternion.identity, 0)
                    : UnityEngine.Object.Instantiate(prefab, spawnPos, Quaternion.identity);

                ValuableObject bagValuable = bagObj.GetComponent<ValuableObject>();
                if (bagValuable != null)
                {
                    // Sets the bag's dollar override and volume type, then calls
                    // DollarValueSetLogic by reflection when that method exists.
                    AccessTools.Field(typeof(ValuableObject), "dollarValueOverride").SetValue(bagValuable, rawPerBag);
                    AccessTools.Field(typeof(ValuableObject), "volumeType").SetValue(bagValuable, (int)lootSize);
                    AccessTools.Method(typeof(ValuableObject), "DollarValueSetLogic")?.Invoke(bagValuable, null);
                }
            }
        }

        /// <summary>
        /// Announces an unpayable penalty. A zero amount means the player was already broke, and a
        /// positive amount is the charge that could not be covered.
        /// </summary>
        private static void TriggerEnemyAlert(EnemySpinny instance, int missingAmountK)
        {
            string alertMessage;
            if (missingAmountK <= 0)
                alertMessage = "YOU'RE BANKRUPT! You don't have anything to give Gambit, it got mad and alerted all nearby enemies.";
            else
            {
                string penaltyStr = FormatK(missingAmountK);
                alertMessage = "YOU FOOL! You gambled with Gambit but you don't have the $" + penaltyStr + " it takes to pay him. He took the rest of your money and alerted all nearby enemies.";
            }
            // With AlertEnemies off, softer messages replace the alert text and no investigate
            // call is made.
            if (!SpinRules(instance).AlertEnemies)
                alertMessage = missingAmountK <= 0 ? "YOU'RE BANKRUPT! You have nothing to give Gambit." : "YOU LOST! Gambit took the rest of your money.";
            GambitSession.Instance.Announce(alertMessage, EnemySpinny.Colors.Red);
            instance.enemySpinnyAnim.HurtSound();
            // Sends enemies within 100 units of the Gambit to investigate its position.
            if (SpinRules(instance).AlertEnemies) SemiFunc.EnemyInvestigate(instance.transform.position, 100f);
        }

        /// <summary>
        /// Shows the currency UI and records a 2.5-second window in which PreventHide blocks hiding
        /// it.
        /// </summary>
        public static void TriggerMoneyUI()
        {
            if (CurrencyUI.instance != null)
            {
                currencyDisplay = CurrencyUI.instance;
                currencyVisibleUntil = Time.time + 2.5f;
                AccessTools.Method(typeof(SemiUI), "Show").Invoke(CurrencyUI.instance, null);
            }
        }

        [HarmonyPatch(typeof(SemiUI), "Hide")]
        [HarmonyPrefix]
        private static bool PreventHide(SemiUI __instance)
        {
            // Lets Hide run unless this is the recorded currency display, it is still the current
            // instance, a run level is active, and the window has not expired.
            return __instance != currencyDisplay || __instance != CurrencyUI.instance ||
                !SemiFunc.RunIsLevel() || Time.time >= currencyVisibleUntil;
        }

        /// <summary>
        /// Formats a thousands value for messages, so 4 is shown as the dollar string for 4
        /// followed by K.
        /// </summary>
        private static string FormatK(int kAmount)
        {
            return SemiFunc.DollarGetString(kAmount) + "K";
        }

        /// <summary>
        /// Maps wheel colours to Unity colours for ConfigureWheel. Any colour not listed here is
        /// shown as white.
        /// </summary>
        public static Color GetColor(EnemySpinny.Colors color)
        {
            return color switch
            {
                EnemySpinny.Colors.White => Color.white,
                EnemySpinny.Colors.Yellow => Color.yellow,
                EnemySpinny.Colors.Green => Color.green,
                EnemySpinny.Colors.Red => Color.red,
                EnemySpinny.Colors.Black => Color.black,
                _ => Color.white
            };
        }

    }
}
