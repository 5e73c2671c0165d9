// Stand-in for the game R.E.P.O. (its Assembly-CSharp): the run and its currency, level generation, the enemy
// director, the Gambit (EnemySpinny) and its wheel, valuables, the HUD and the menu, with the members the plugin
// uses. No renderer and no sound: effects only count or do nothing, and what the HUD would show is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Imitates the game's run, level and enemy flow closely enough for the plugin's tests to drive it
/// frame by frame. LevelGenerator.Generate first has EnemyDirector.AmountSetup append this level's
/// setups to enemyList and remember where they start. For each chosen setup it loads the prefabs,
/// one frame per prefab, into a dictionary that EnemySpawn reads, then instantiates them at the
/// non-truck level points in turn, raising EnemiesSpawnTarget for each copy made. After one more
/// frame it calls Spawn on every EnemyParent that registered itself from Start, and only then sets
/// Generated. GetAndSyncRandomRotationRPC starts a two-second spin that EnemySpinny.Update turns
/// into Result, and each static instance field is null until its component's Awake runs.
/// </summary>
public static class SemiFunc
{
    private static int runCurrency;

    public static bool IsMultiplayer() => PhotonNetwork.InRoom;
    public static bool IsMasterClientOrSingleplayer() => !IsMultiplayer() || PhotonNetwork.IsMasterClient;
    public static bool RunIsLevel() => LevelGenerator.Instance && LevelGenerator.Instance.RunLevel;
    public static bool LevelGenDone() => LevelGenerator.Instance && LevelGenerator.Instance.Generated;
    public static List<LevelPoint> LevelPointsGetAll() => Object.FindObjectsByType<LevelPoint>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).ToList();

    // The run's currency, in thousands.
    public static int StatGetRunCurrency() => runCurrency;
    public static void StatSetRunCurrency(int value) => runCurrency = value;

    public static string DollarGetString(int value) => value.ToString("#,0", CultureInfo.InvariantCulture);
    public static void UIFocusText(string message, Color mainColor, Color flashColor, float time) => Console.WriteLine("[HUD] " + message);

    public static void EnemyInvestigate(Vector3 position, float range)
    {
        int alerted = Object.FindObjectsByType<EnemyParent>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Count(enemy => Vector3.Distance(enemy.transform.position, position) <= range);
        Console.WriteLine($"[Enemies] {alerted} within {range} investigate {position}");
    }

    public static void UIHideAim() { }
    public static void UIHideInventory() { }
    public static void UIHideHaul() { }
    public static void UIHideHealth() { }
    public static void UIHideEnergy() { }
    public static void CameraOverrideStopAim() { }
}

[Serializable]
public class PrefabRef
{
    public string ResourcePath;
}

public class EnemySetup : ScriptableObject
{
    public List<PrefabRef> spawnObjects = new();
}

public class LevelPoint : MonoBehaviour
{
    public bool Truck;
}

public class PlayerAvatar : MonoBehaviour { }

public class GameDirector : MonoBehaviour
{
    public static GameDirector instance;
    public List<PlayerAvatar> PlayerList = new();
    private void Awake() => instance = this;
}

public class RoundDirector : MonoBehaviour
{
    public static RoundDirector instance;
    private int haulGoal;
    private void Awake() => instance = this;
    public void StartRound(int goal) => haulGoal = goal;
}

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;
    public List<EnemySetup> enemySetups = new();
    public List<EnemyParent> enemiesSpawned = new();
    internal List<EnemySetup> enemyList = new(), enemyListCurrent = new();
    internal int enemyListIndex, totalAmount;
    private void Awake() => instance = this;

    // Chooses the level's enemies: they follow the earlier levels' in enemyList.
    internal void AmountSetup()
    {
        enemyListIndex = enemyList.Count;
        enemyListCurrent.Clear();
        enemyListCurrent.AddRange(enemySetups);
        enemyList.AddRange(enemySetups);
        totalAmount = enemySetups.Count;
    }
}

public class EnemyParent : MonoBehaviour
{
    public GameObject Enemy;
    private LevelPoint firstSpawnPoint;
    private void Start() => EnemyDirector.instance.enemiesSpawned.Add(this);

    internal void Spawn()
    {
        if (firstSpawnPoint) transform.position = firstSpawnPoint.transform.position;
        Enemy.SetActive(true);
    }
}

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance;
    public LevelPoint LevelPathTruck;
    public bool RunLevel, Generated;
    private int EnemiesSpawnTarget;
    private readonly Dictionary<string, GameObject> prepared = new();
    private void Awake() => Instance = this;

    // The level: its enemies are chosen, prepared, spawned at the level points in turn and set up.
    public IEnumerator Generate()
    {
        RunLevel = true;
        var director = EnemyDirector.instance;
        director.AmountSetup();
        var points = SemiFunc.LevelPointsGetAll().Where(point => !point.Truck).ToList();
        var chosen = director.enemyList.Skip(director.enemyListIndex).Take(director.totalAmount).ToList();
        for (int i = 0; i < chosen.Count; i++)
        {
            yield return PrefabsPrepare(chosen[i].spawnObjects, null, null);
            EnemySpawn(chosen[i], points[i % points.Count].transform.position);
        }
        yield return null;
        foreach (var parent in director.enemiesSpawned) parent.Spawn();
        Generated = true;
    }

    // Loads the prefabs, one a frame, so that EnemySpawn can make them.
    private IEnumerator PrefabsPrepare(List<PrefabRef> prefabs, List<GameObject> loaded, Action done)
    {
        foreach (var prefab in prefabs)
        {
            yield return null;
            prepared[prefab.ResourcePath] = Resources.Load<GameObject>(prefab.ResourcePath);
            loaded?.Add(prepared[prefab.ResourcePath]);
        }
        done?.Invoke();
    }

    private void EnemySpawn(EnemySetup setup, Vector3 position)
    {
        foreach (var prefab in setup.spawnObjects)
            if (prepared.TryGetValue(prefab.ResourcePath, out var original))
            {
                Object.Instantiate(original, position, Quaternion.identity);
                EnemiesSpawnTarget++;
            }
    }
}

[Serializable]
public class Sound
{
    public int Plays;
    public void Play(Vector3 position) => Plays++;
}

[Serializable]
public class ParticlePlayer
{
    public void PlayParticles() { }
}

public class EnemySpinnyAnim : MonoBehaviour
{
    public Sound jingleRed = new();
    public ParticlePlayer hurtParticle = new(), moneyPrizeParticle = new();
    public ParticleSystem smallhurtParticle;
    private void Awake() => smallhurtParticle = gameObject.AddComponent<ParticleSystem>();
    public void HurtSound() { }
}

public class EnemySpinny : MonoBehaviour
{
    public enum Colors { White, Yellow, Green, Red, Black }
    public enum State { Idle, Spin = 10, Result }

    public Colors[] SliceColours = new Colors[9];
    public Color[] colors = new Color[9];
    public State currentState;
    public float targetAngleDegrees;
    public Transform moneyBagSpawnPoint;
    public EnemySpinnyAnim enemySpinnyAnim;
    private bool jinglePlayed, effectDone, moneyToBeSpawned, isCollidingMoney;
    private float spinTimer;

    private void Awake() => enemySpinnyAnim = GetComponent<EnemySpinnyAnim>();

    // The master's RPC that gives every client the landing angle: the wheel spins down, then shows its result.
    public void GetAndSyncRandomRotationRPC(float targetAngle)
    {
        targetAngleDegrees = targetAngle;
        currentState = State.Spin;
        jinglePlayed = false;
        spinTimer = 2f;
    }

    private void Update()
    {
        if (currentState == State.Spin && (spinTimer -= Time.deltaTime) <= 0f)
        {
            currentState = State.Result;
            effectDone = false;
        }
        if (moneyToBeSpawned) SpawnMoneyBag();
    }

    // Nine equal slices, the first from 0 degrees.
    public Colors GetCurrentColorbyAngle(float angle)
    {
        float degrees = (angle % 360f + 360f) % 360f;
        return SliceColours[Math.Min((int)(degrees / (360f / SliceColours.Length)), SliceColours.Length - 1)];
    }

    private void SpawnMoneyBag() => moneyToBeSpawned = false;
    private void MoneyEffect() { }
    private void CameraShake(Colors color) { }
}

public class AssetManager : MonoBehaviour
{
    public static AssetManager instance;
    public GameObject surplusValuableSmall, surplusValuableMedium, surplusValuableBig;
    private void Awake() => instance = this;
}

public class ValuableVolume
{
    public enum Type { Tiny, Small, Medium, Big, Wide, Tall, VeryTall }
}

public class ValuableObject : MonoBehaviour
{
    public float dollarValueCurrent;
    private int dollarValueOverride;
    private ValuableVolume.Type volumeType;

    private void DollarValueSetLogic()
    {
        if (dollarValueOverride > 0) dollarValueCurrent = dollarValueOverride;
    }
}

public class SemiUI : MonoBehaviour
{
    public bool Visible { get; private set; }
    public void Show() => Visible = true;
    public void Hide() => Visible = false;
}

// The run's money on the HUD: in a level it hides each frame unless something keeps it shown.
public class CurrencyUI : SemiUI
{
    public static CurrencyUI instance;
    private void Awake() => instance = this;
    private void Update() { if (SemiFunc.RunIsLevel()) Hide(); }
}

public class MenuHolder : MonoBehaviour
{
    public static MenuHolder instance;
    private void Awake() => instance = this;
}

public class MenuCursor : MonoBehaviour
{
    public static MenuCursor instance;
    private void Awake() => instance = this;
}

public class CursorManager : MonoBehaviour
{
    public static CursorManager instance;
    public float unlockTimer;
    private void Awake() => instance = this;
    private void Update() => unlockTimer = Math.Max(0f, unlockTimer - Time.deltaTime);
    public void Unlock(float time) => unlockTimer = time;
}

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;
    private float InputDisableTimer;
    private void Awake() => instance = this;
    private void Update() => InputDisableTimer = Math.Max(0f, InputDisableTimer - Time.deltaTime);
}

public class MenuPage : MonoBehaviour
{
    public enum PageState { Opening, Active, Inactive, Closing, Closed }
    private PageState currentPageState = PageState.Closed;
}

public class MenuManager : MonoBehaviour
{
    public enum MenuState { Open, Closed }
    public enum MenuClickEffectType { Action, Confirm, Deny, Tick }
    public static MenuManager instance;
    private int currentMenuState = (int)MenuState.Closed;
    private MenuPage currentMenuPage;
    private void Awake() => instance = this;
    public void StateSet(MenuState state) => currentMenuState = (int)state;
    public void MenuEffectPopUpOpen() { }
    public void MenuEffectPopUpClose() { }
    public void MenuEffectHover() { }
    public void MenuEffectClick(MenuClickEffectType effectType, MenuPage parentPage, float pitch, float volume, bool soundOnly, bool always) { }
}
