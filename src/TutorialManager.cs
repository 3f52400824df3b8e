using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Guided tutorial. Each key is a short list of steps; a step shows a message on the tutorial
/// panel and may run one of the game's tutorial hooks when it starts. Next goes to the following
/// step and, after the last one, saves the key as had ("Tutorial_key") and hides the panel. Off
/// hides it without saving. The first voyage is one chain (start, move_base, goldbox,
/// firstbattle, secondbattle, battlewasperfect); the other keys are one-time hints that show only
/// after that chain and never cut into a running tutorial. Works with no UI wired.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    class Step
    {
        public string message;
        public System.Action onStart;
        /// <summary>
        /// False when the step ends by a game action (a kill, a pickup), not by tapping the panel.
        /// </summary>
        public bool canTap = true;
        /// <summary>
        /// Checked every frame; when true the step goes on by itself.
        /// </summary>
        public System.Func<bool> autoNext;
    }

    class Tutorial
    {
        public List<Step> steps = new List<Step>();
        public System.Action onComplete;
        public System.Action onHide;
    }

    private static TutorialManager sInstance;
    public static TutorialManager Instance
    {
        get
        {
            // Callers never null-check, so a scene without one gets a bare manager (no UI).
            if (sInstance == null)
            {
                GameObject gameObject = new GameObject("_TutorialManager");
                gameObject.AddComponent<TutorialManager>();
            }
            return sInstance;
        }
    }

    private const string PREFS_PREFIX = "Tutorial_";
    private static readonly string[] mainChain =
    {
        "start", "move_base", "goldbox", "firstbattle", "secondbattle", "battlewasperfect"
    };

    public GameObject panel;
    public Text messageText;
    [SerializeField] private UI_GeneratorSlot tutorialGeneratorSlot;
    [SerializeField] private Transform rewardBoxTutorialParent;
    [SerializeField] private Transform rewardBoxOriginalParent;

    private Dictionary<string, Tutorial> tutorials;
    private string playingKey;
    private int stepIndex;

    private void Awake()
    {
        // The scene's own manager replaces a bare one made before it woke up.
        if (sInstance != null && sInstance != this)
        {
            Destroy(sInstance.gameObject);
        }
        sInstance = this;
        tutorials = BuildTutorials();

        if (panel != null)
        {
            panel.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    private void Update()
    {
        Step step = CurrentStep;
        if (step != null && step.autoNext != null && step.autoNext())
        {
            Next();
        }
    }

    public bool IsHadTutorial(string key)
    {
        // The chain is over once myData says so (that flag is also in the cloud save).
        if (System.Array.IndexOf(mainChain, key) >= 0 && PlayerInfo.Instance.myData.isWatchedTutorial)
        {
            return true;
        }
        return ObscuredPrefs.GetBool(PREFS_PREFIX + key, false);
    }

    public bool IsPlaying(string key)
    {
        return playingKey != null && playingKey == key;
    }

    public void SetHadTutorial(string key)
    {
        ObscuredPrefs.SetBool(PREFS_PREFIX + key, true);
    }

    public void StartTutorial(string key)
    {
        if (string.IsNullOrEmpty(key) || IsPlaying(key) || IsHadTutorial(key) || !tutorials.ContainsKey(key))
        {
            return;
        }

        int chainIndex = System.Array.IndexOf(mainChain, key);
        if (chainIndex >= 0)
        {
            // Reaching a later link means the earlier ones are done, including those that end
            // with Off (move_base, goldbox) or were skipped, so they never come back.
            for (int i = 0; i < chainIndex; i++)
            {
                SetHadTutorial(mainChain[i]);
            }
            if (playingKey != null)
            {
                Hide();
            }
        }
        else if (playingKey != null || !IsHadTutorial("battlewasperfect"))
        {
            return;
        }

        playingKey = key;
        stepIndex = 0;
        if (panel != null)
        {
            panel.SetActive(true);
        }
        SetButtons(false);
        ShowStep();
    }

    public void Next()
    {
        if (playingKey == null)
        {
            return;
        }

        stepIndex++;
        Tutorial tutorial = tutorials[playingKey];
        if (stepIndex < tutorial.steps.Count)
        {
            ShowStep();
            return;
        }

        SetHadTutorial(playingKey);
        Hide();
        if (tutorial.onComplete != null)
        {
            Run(tutorial.onComplete);
        }
    }

    public void Off()
    {
        if (playingKey != null)
        {
            Hide();
        }
    }

    /// <summary>
    /// For the panel's button: goes on only on steps that wait for a tap.
    /// </summary>
    public void OnClickPanel()
    {
        Step step = CurrentStep;
        if (step != null && step.canTap)
        {
            Next();
        }
    }

    private Step CurrentStep
    {
        get
        {
            if (playingKey == null)
            {
                return null;
            }
            List<Step> steps = tutorials[playingKey].steps;
            return stepIndex < steps.Count ? steps[stepIndex] : null;
        }
    }

    private void ShowStep()
    {
        Step step = CurrentStep;
        if (messageText != null)
        {
            messageText.text = step.message;
        }
        if (step.onStart != null)
        {
            Run(step.onStart);
        }
    }

    private void Hide()
    {
        Tutorial tutorial = tutorials[playingKey];
        playingKey = null;
        stepIndex = 0;

        if (panel != null)
        {
            panel.SetActive(false);
        }
        SetButtons(true);
        if (tutorial.onHide != null)
        {
            Run(tutorial.onHide);
        }
    }

    /// <summary>
    /// The buttons UI_Manager lists as unusable while a tutorial shows.
    /// </summary>
    private static void SetButtons(bool active)
    {
        if (UI_Manager.Instance != null)
        {
            Run(() => UI_Manager.Instance.TutorialPlayingButtonsSetActive(active));
        }
    }

    private static UI_WorldMap WorldMap
    {
        get { return UI_Manager.Instance != null ? UI_Manager.Instance.ui_worldMap : null; }
    }

    /// <summary>
    /// Hooks reach scene objects that may be missing; a failing hook must not stop the tutorial.
    /// </summary>
    private static void Run(System.Action action)
    {
        try
        {
            action();
        }
        catch (System.Exception e)
        {
            Debug.LogError("Tutorial hook failed: " + e.Message);
        }
    }

    private static Step Tap(string message, System.Action onStart = null)
    {
        Step step = new Step();
        step.message = message;
        step.onStart = onStart;
        return step;
    }

    private static Step Act(string message, System.Action onStart = null)
    {
        Step step = Tap(message, onStart);
        step.canTap = false;
        return step;
    }

    private Dictionary<string, Tutorial> BuildTutorials()
    {
        Dictionary<string, Tutorial> dic = new Dictionary<string, Tutorial>();
        Tutorial t;

        // Docked at the home port on the first launch (GameManager.InIsland).
        t = new Tutorial();
        t.steps.Add(Tap("Welcome, Captain! This harbor is your home port."));
        t.steps.Add(Tap("Build escort ships at the shipyard. They sail and fight beside your flagship.",
            () => { if (tutorialGeneratorSlot != null) tutorialGeneratorSlot.TutoDataSet(); }));
        t.steps.Add(Tap("When you are ready, tap the sail button to head out to sea."));
        dic.Add("start", t);

        // Ended by TouchPad (a long hold), which then has the tutorial gold box spawned.
        t = new Tutorial();
        t.steps.Add(Act("Touch and hold the control pad, then drag to steer your ship."));
        dic.Add("move_base", t);

        // Ended by RootBox when the box is picked up; firstbattle follows.
        t = new Tutorial();
        t.steps.Add(Act("A gold box! Sail into it to pick it up."));
        dic.Add("goldbox", t);

        // The kill calls Next (ShipBase.Die); the second battle starts a second after the end.
        t = new Tutorial();
        t.steps.Add(Act("An enemy ship! Sail close to it. Your cannons fire on their own.",
            () => { if (EnemySpawnManager.Instance != null) EnemySpawnManager.Instance.TutorialEnemySpawn(); }));
        t.steps.Add(Tap("Well done, Captain! Sunken ships drop gold."));
        t.onComplete = () => { if (GameManager.Instance != null) GameManager.Instance.FirstBattleOver(); };
        dic.Add("firstbattle", t);

        // Must be had before the last of the two ships sinks, so ShipBase starts
        // battlewasperfect; if both sink before the tap, the step ends itself and starts it.
        t = new Tutorial();
        Step second = Tap("Two more enemy ships! Sink them both.",
            () => { if (EnemySpawnManager.Instance != null) EnemySpawnManager.Instance.TutorialSecondEnemySpawn(); });
        second.autoNext = () => EnemySpawnManager.Instance == null || EnemySpawnManager.Instance.spawnEnemyList.Count <= 0;
        t.steps.Add(second);
        t.onComplete = () =>
        {
            if (EnemySpawnManager.Instance == null || EnemySpawnManager.Instance.spawnEnemyList.Count <= 0)
            {
                StartTutorial("battlewasperfect");
            }
        };
        dic.Add("secondbattle", t);

        // The last link: opens the home dock again, points at the first island on the world map
        // (its highlighted copy calls Next) and turns on the enemy waves.
        t = new Tutorial();
        t.steps.Add(Tap("A perfect battle! From now on, sunken enemies can drop treasure chests."));
        t.steps.Add(Tap("Your port is open again. Open the world map and tap the marked island.", () =>
        {
            if (GameManager.Instance != null) GameManager.Instance.TutorialIslandDockOpen();
            if (WorldMap != null) WorldMap.GenerateTutorialIslandTarget();
        }));
        t.steps.Add(Tap("Set it as your destination and capture it. Good luck, Captain!",
            () => { if (WorldMap != null) WorldMap.TutorialNext(); }));
        t.onHide = () => { if (WorldMap != null) WorldMap.TutorialNext(); };
        t.onComplete = () => { if (GameManager.Instance != null) GameManager.Instance.AllTutorialOver(); };
        dic.Add("battlewasperfect", t);

        // One-time hints.
        AddHint(dic, "firstisland", "This island is guarded by an enemy fleet. Sink them all to capture it!");
        // A double tap only hides it (TouchPad); tapping the panel finishes it.
        AddHint(dic, "doubletap", "Double-tap the sea to sail there automatically.");
        AddHint(dic, "battleguide", "This button shows or hides the HP bars and firing ranges.");
        AddHint(dic, "heal", "Your fleet is damaged. It repairs over time in port, or you can repair it at once here.");
        AddHint(dic, "upgradepopup", "Upgrade your flagship here to raise its attack and health.");
        AddHint(dic, "crewpopup", "Crew members give your fleet bonuses. Collect duplicate cards to upgrade them.");

        // The chest panel is lifted above the tutorial dimmer while this shows.
        t = AddHint(dic, "rewardbox", "A treasure chest! Tap it in its slot to start unlocking it.");
        t.steps[0].onStart = () => MoveRewardBoxUI(rewardBoxTutorialParent);
        t.onHide = () => MoveRewardBoxUI(rewardBoxOriginalParent);

        return dic;
    }

    private static Tutorial AddHint(Dictionary<string, Tutorial> dic, string key, string message)
    {
        Tutorial t = new Tutorial();
        t.steps.Add(Tap(message));
        dic.Add(key, t);
        return t;
    }

    private void MoveRewardBoxUI(Transform parent)
    {
        if (rewardBoxTutorialParent != null && rewardBoxOriginalParent != null && UI_Manager.Instance != null)
        {
            UI_Manager.Instance.TutorialRewardBoxUIParent(parent);
        }
    }
}
