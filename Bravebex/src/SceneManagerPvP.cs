/*
 * Drives a PvP battle scene with a state machine built in OnAwake. battlePrepare re-centres the
 * scene after the entry story, battleIn runs the round, battleNext settles its result, battleOver
 * plays the final outcome and nullbattle idles between rounds. Start builds both knight rosters
 * and spawns the host from the first left knight. Each round's result is written into the front
 * roster entries; PrepareNewRound then flags the next Update to call OnInvokeEndLevel, and
 * OnLevelDidTransited rotates a beaten front knight to the back, replaces the host and despawns
 * the boss. A timed duel, tracked by pkRoundOver and roundTimeLeft, ends on a death, a
 * quarter-life loss or time-out.
 */
using Bravebex.BattleSystem.Controller;
using Bravebex.BattleSystem.Data;
using Bravebex.BattleSystem.Model;
using Bravebex.BattleSystem.Model.AI;
using Bravebex.BattleSystem.Model.BaseFsm;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManagerPvP : SceneManager
{
    /// <summary>
    /// Stored in currentGameStage by OnAwake, GameStart and GameEnd. The shown code only records
    /// the value and never branches on it.
    /// </summary>
    public enum GameStage
    {
        GS_PREPARE,
        GS_FIRST_CRASH,
        GS_FIGHTING,
        GS_GAMEEND
    }

    /// <summary>
    /// NextCandidate draws a random offset in [0, 1] and picks the first candidate whose normalized
    /// weight exceeds it. The NormalizedWeights list is therefore read as rising thresholds.
    /// </summary>
    [Serializable]
    public class LevelSplit
    {
        public int Start;
        public int End;
        public List<IndirectReference> Candidates;
        public List<float> Weights;
        public List<float> NormalizedWeights;
    }

    /// <summary>
    /// Pairs a knight's data with its blood, the life carried between rounds. Blood above zero
    /// means the knight can still be sent into a round.
    /// </summary>
    public class KnightInf
    {
        public IxvaZo.PKKnightData knight;
        public float blood;
    }

    public class BattleStart : FSMState<SceneManagerPvP>
    {
        float tickTime = 1.0f;
        bool tickRestore = false;
        Transform background;
        Transform cutUIMask;
        SceneLayerRangeBased[] sceneLayers;

        public BattleStart(FiniteStateMachine<SceneManagerPvP> sm) : base(sm)
        {
        }

        public override void Enter(SceneManagerPvP entity)
        {
            base.Enter(entity);
            // These references are cached on entry because the re-centring step shifts them all by
            // the camera's offset.
            background = SceneManager.Instance.m_SceneLevel.transform.FindChild("Background");
            cutUIMask = RootCamera.Instance().transform.FindChild("Cut");
            sceneLayers = SceneManager.Instance.m_SceneLevel.GetComponentsInChildren<SceneLayerRangeBased>();

            tickRestore = false;
            tickTime = 1.0f;

            // Prompt type 3 shows the round banner after a one-second wait.
            entity.StartCoroutine(entity.ShowGameStagePromptInfo(3));
        }

        public override void Execute(SceneManagerPvP entity)
        {
            PKDefaultEntryStory story = StoryManager.Instance.m_ActiveStory as PKDefaultEntryStory;
            // The tickRestore guard arms the 0.1 s delay only once. While the active story is not
            // a PKDefaultEntryStory, the cast yields null and the state keeps waiting.
            if (!tickRestore && story != null && story.m_FinishEntryStory)
            {
                tickRestore = true;
                tickTime = 0.1f;
            }

            if (tickRestore)
            {
                // Once the entry story reports finished, tickTime starts at 0.1 s and counts down
                // by deltaTime. This branch runs when the current frame's deltaTime is larger
                // than the remaining tickTime.
                if (tickTime - Time.deltaTime < 0)
                {
                    // Every object below moves left by the camera's former x, so the camera
                    // returns to x = 0 and the layout stays the same. Example: camera at x = 4 and
                    // host at x = 6 gives camera 0 and host 2, and the boss, background, cut mask
                    // and every scene layer also lose 4.
                    RootCamera cam = RootCamera.Instance();

                    // Reset Camera
                    Vector3 pos = cam.GetRootPosition();
                    float deltaPos = pos.x;
                    pos.x = 0;
                    cam.SetRootPosition(pos);

                    // Reset Character
                    pos = HostCharacter.Instance.transform.position;
                    pos.x -= deltaPos;
                    HostCharacter.Instance.transform.position = pos;

                    // Reset Boss
                    pos = PKBossAIMO.Instance.transform.position;
                    pos.x -= deltaPos;
                    PKBossAIMO.Instance.transform.position = pos;

                    // UI Change
                    pos = background.transform.localPosition;
                    pos.x -= deltaPos;
                    background.transform.localPosition = pos;

                    // Cut UI Change
                    pos = cutUIMask.transform.localPosition;
                    pos.x -= deltaPos;
                    cutUIMask.transform.localPosition = pos;

                    for (int i = 0; i < sceneLayers.Length; ++i)
                    {
                        SceneLayerRangeBased layer = sceneLayers[i];
                        pos = layer.transform.localPosition;
                        pos.x -= deltaPos;
                        layer.transform.localPosition = pos;
                    }

                    // Auto-adjusting the host's target position is enabled only after the shift,
                    // so it works from the re-centred coordinates.
                    HostCharacter.Instance.m_CanAutoAdjutTargetPos = true;

                    // The state hands over to base.Execute only once the scene has been
                    // re-centred.
                    base.Execute(entity);
                }
                else
                    tickTime -= Time.deltaTime;
            }
        }

        public override void Exit(SceneManagerPvP entity)
        {
            base.Exit(entity);
        }
    }

    public class BattleIn : FSMState<SceneManagerPvP>
    {
        float totalTime = 60;

        public BattleIn(FiniteStateMachine<SceneManagerPvP> sm) : base(sm)
        {
        }

        public override void Enter(SceneManagerPvP entity)
        {
            base.Enter(entity);
            // The timer is reset on every entry, so each round starts with the full 60 seconds.
            totalTime = 60;
            PKControlUIManager ui = UIInterface.Instance as PKControlUIManager;
            ui.SetTime(60); // max time
            // Host entrust stays on for the whole time in this state; Exit turns it off again.
            entity.SetHostEntrust(true);
        }

        public override void Execute(SceneManagerPvP entity)
        {
            UpdateRoundTimer();

            if (entity.IsInDuelMode())
            {
                // add the key press ration to duel progress
                float pressBias = 0.5f - HostCharacter.Instance.skillStateController.GetKeyPressRatio();
                // in case of holding one key for too long
                pressBias = Mathf.Clamp(pressBias, -0.5f, 0.5f);

                // Example: a key-press ratio of 0.2 gives a bias of 0.3, so the target x drifts
                // right by 0.3 × 2 = 0.6 units per second. A ratio of 0.5 gives no drift.
                Vector3 newPos = HostCharacter.Instance.m_TargetPos;
                newPos.x += pressBias * Time.deltaTime * 2.0f;
                // The target x is held between 3.0 and 8.5 however long the bias lasts.
                newPos.x = Mathf.Clamp(newPos.x, 3.0f, 8.5f);
                HostCharacter.Instance.m_TargetPos = newPos;

                // UpdateDuelData may end the duel this frame, which makes IsInDuelMode false from
                // the next frame.
                entity.UpdateDuelData();
            }

            // The round leaves this state only when one side is dead; the timer reaching zero does
            // not end it here.
            if (!HostCharacter.Instance.IsAlived() || !PKBossAIMO.Instance.IsAlived())
            {
                // When the host lost, the surviving boss keeps moving at the layer's global speed
                // while the state hands over.
                if (PKBossAIMO.Instance.IsAlived())
                {
                    float absoluteSpeed = PKBossAIMO.Instance.GetLayerGlobalSpeed();
                    PKBossAIMO.Instance.moveController.DoMove(absoluteSpeed);
                }

                base.Execute(entity);
            }
        }

        private void UpdateRoundTimer()
        {
            // Unscaled time keeps the displayed countdown running at real speed during slow
            // motion. The display truncates to whole seconds and stops at 0.
            totalTime -= Time.unscaledDeltaTime;
            if (totalTime < 0)
                totalTime = 0;

            PKControlUIManager ui = UIInterface.Instance as PKControlUIManager;
            ui.SetTime((int)totalTime);
        }

        public override void Exit(SceneManagerPvP entity)
        {
            entity.SetHostEntrust(false);
            base.Exit(entity);
        }
    }

    /// <summary>
    /// Waits one unscaled second, then settles the round once in ShowResult. After that it waits
    /// one scaled second and calls PrepareNewRound once.
    /// </summary>
    public class BattleNextIn : FSMState<SceneManagerPvP>
    {
        float _ShowResultTimer = 1;
        float _WaitUITimer = 1;
        bool _EnterNextRound = false;
        /// <summary>
        /// Keeps PrepareNewRound from running again on later frames while this state stays active.
        /// </summary>
        bool _NoUpdate = false;

        public BattleNextIn(FiniteStateMachine<SceneManagerPvP> sm) : base(sm)
        {
        }

        public override void Enter(SceneManagerPvP entity)
        {
            base.Enter(entity);
            _ShowResultTimer = 1.0f;
            _EnterNextRound = false;
            _WaitUITimer = 1.0f;
            _NoUpdate = false;
        }

        public override void Execute(SceneManagerPvP entity)
        {
            if (!_EnterNextRound)
                ShowResult(entity);
            else
            {
                _WaitUITimer -= Time.deltaTime;
                if (_WaitUITimer < 0)
                {
                    if (!_NoUpdate)
                    {
                        entity.PrepareNewRound();
                        _NoUpdate = true;
                    }
                }
            }
        }

        /// <summary>
        /// An empty list counts as all dead.
        /// </summary>
        private bool IsAllDead(List<KnightInf> lst)
        {
            for (int i = 0; i < lst.Count; ++i)
            {
                if (lst[i].blood > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A living boss means the host lost: the front right knight takes the boss's remaining
        /// life and the front left knight drops to 0. The mirror case applies when the boss is
        /// dead. Only entries whose blood is still above zero are overwritten. The state hands over
        /// through base.Execute when one roster has no living knights left; otherwise it shows the
        /// round win or lose banner.
        /// </summary>
        private void ShowResult(SceneManagerPvP entity)
        {
            _ShowResultTimer -= Time.unscaledDeltaTime;

            if (_ShowResultTimer < 0)
            {
                if (PKBossAIMO.Instance.IsAlived())
                {
                    if (entity.rightKnights[0].blood > 0)
                    {
                        // blood keeps the float life, while the knight data stores it truncated to
                        // an int.
                        entity.rightKnights[0].blood = PKBossAIMO.Instance.m_BattleData.LifeCur;
                        entity.rightKnights[0].knight.LifeCur = (int)PKBossAIMO.Instance.m_BattleData.LifeCur;
                    }
                    if (entity.leftKnights[0].blood > 0)
                    {
                        entity.leftKnights[0].blood = 0;
                        entity.leftKnights[0].knight.LifeCur = 0;
                    }

                    if (IsAllDead(entity.leftKnights))
                    {
                        base.Execute(entity);
                    }
                    else
                    {
                        // Deactivating before activating makes the banner re-enable even if it is
                        // already active from an earlier round.
                        entity.loseRound.SetActive(false);
                        entity.loseRound.SetActive(true);
                    }
                }
                else
                {
                    if (entity.leftKnights[0].blood > 0)
                    {
                        entity.leftKnights[0].blood = HostCharacter.Instance.m_BattleData.LifeCur;
                        entity.leftKnights[0].knight.LifeCur = (int)HostCharacter.Instance.m_BattleData.LifeCur;
                    }
                    if (entity.rightKnights[0].blood > 0)
                    {
                        entity.rightKnights[0].blood = 0;
                        entity.rightKnights[0].knight.LifeCur = 0;
                    }

                    if (IsAllDead(entity.rightKnights))
                    {
                        base.Execute(entity);
                    }
                    else
                    {
                        entity.winRound.SetActive(false);
                        entity.winRound.SetActive(true);
                    }
                }

                // This is set on both branches, so Execute goes on to the next-round countdown
                // even after base.Execute was called.
                _EnterNextRound = true;
            }
        }

        public override void Exit(SceneManagerPvP entity)
        {
            base.Exit(entity);
        }
    }

    /// <summary>
    /// Entry picks the final prompt: type 2 (lose) and a stopped AI when the boss survived,
    /// otherwise type 1 (win). While the boss is alive, Execute moves it with the negated layer
    /// global speed and a zero movement blend each frame.
    /// </summary>
    public class BattleOver : FSMState<SceneManagerPvP>
    {
        public BattleOver(FiniteStateMachine<SceneManagerPvP> sm) : base(sm)
        {
        }

        public override void Enter(SceneManagerPvP entity)
        {
            base.Enter(entity);

            if (PKBossAIMO.Instance.IsAlived())
            {
                PKBossAIMO.Instance.StopAI();
                entity.StartCoroutine(entity.ShowGameStagePromptInfo(2));
            }
            else
                entity.StartCoroutine(entity.ShowGameStagePromptInfo(1));
        }

        public override void Execute(SceneManagerPvP entity)
        {
            if (PKBossAIMO.Instance.IsAlived())
            {
                PKBossAIMO boss = PKBossAIMO.Instance;
                float absoluteSpeed = -boss.GetLayerGlobalSpeed();
                boss.moveController.DoMove(absoluteSpeed);
                boss.animController.UpdateMovementBlendSpeed(0);
            }
        }

        public override void Exit(SceneManagerPvP entity)
        {
            base.Exit(entity);
        }
    }

    /// <summary>
    /// No transitions are added to this state, so the machine stays here until an explicit
    /// FinishChangeState such as the one in GameStart.
    /// </summary>
    public class NUllBattle : FSMState<SceneManagerPvP>
    {
        public NUllBattle(FiniteStateMachine<SceneManagerPvP> sm) : base(sm)
        {
        }

        public override void Execute(SceneManagerPvP entity)
        {
        }
    }

    [HideInInspector]
    public LevelSplit levelSplits;
    /// <summary>
    /// Incremented once per EnterDuelMode call.
    /// </summary>
    public int totalRoundNumber;

    public GameObject winRound;
    public GameObject loseRound;
    public GameObject m_GameBegin;
    public GameObject m_GameWin;
    public GameObject m_GameLose;
    public GameObject m_GameRound;
    public UILabel m_roundLabel;

    /// <summary>
    /// The battle round shown on m_roundLabel. It starts at 1 in Start and PrepareNewRound
    /// increments it.
    /// </summary>
    int totalPkRoundTimes = 0;

    public ATrace trace;

    /// <summary>
    /// Duel length in seconds, copied into roundTimeLeft by EnterDuelMode.
    /// </summary>
    public float OneRoundTime = 5.0f;

    /// <summary>
    /// Set by PrepareNewRound and consumed by the next unpaused Update, which calls
    /// OnInvokeEndLevel and clears the flag.
    /// </summary>
    bool _InvokeNextRound = false;

    QuasiRandom quasiRandom = new QuasiRandom();

    public float roundTimeLeft;

    /// <summary>
    /// True whenever no duel is running, including at startup; IsInDuelMode returns its negation.
    /// </summary>
    protected bool pkRoundOver = true;

    public bool RoundOver { get { return pkRoundOver; } set { pkRoundOver = value; } }

    /// <summary>
    /// Entry 0 of each list is the knight currently fighting. OnLevelDidTransited moves a
    /// zero-blood front entry to the back.
    /// </summary>
    public List<KnightInf> leftKnights = new List<KnightInf>();
    public List<KnightInf> rightKnights = new List<KnightInf>();

    #region Duel
    /// <summary>
    /// Both lives are captured in EnterDuelMode, so UpdateDuelData can measure how much each side
    /// has lost during the duel.
    /// </summary>
    public struct DuelCharacterInfo
    {
        public float bloodHostCharacter;
        public float bloodPKBossAI;

        public bool hostCharacterDead;
        public bool pkBossAIDead;
    }
    public DuelCharacterInfo duelInfo = new DuelCharacterInfo();
    #endregion


    public GameStage currentGameStage;
    FiniteStateMachine<SceneManagerPvP> fsm;

    protected override IndirectReference NextCandidate()
    {
        // Levels that list their own next levels get a uniform random pick; only otherwise is the
        // weighted split used.
        if(m_SceneLevel != null && m_SceneLevel.NextLevel.Count > 0)
        {
            return m_SceneLevel.NextLevel[quasiRandom.Range(0, m_SceneLevel.NextLevel.Count)];
        }
        else
        {
            LevelSplit split = SelectedLevelSplit();
            float offset = quasiRandom.Range(0.0f, 1.0f);

            // Example: NormalizedWeights [0.25, 1.0] with offset 0.6 returns candidate 1. If no
            // weight exceeds the offset, for instance with no candidates, the error is logged and
            // null is returned.
            for (int i = 0; i < split.NormalizedWeights.Count; ++i)
            {
                if (split.NormalizedWeights[i] > offset)
                    return split.Candidates[i];
            }

            Debuger.LogError("Unexpected candidate!");
            return null;
        }
    }

    protected override string GetSceneLevelKey()
    {
        // The key is one-based: with no levels passed it is "1".
        return (m_LevelPassCount + 1).ToString();
    }

    private LevelSplit SelectedLevelSplit()
    {
        return levelSplits;
    }

    public override bool CanInvokeEndLevel()
    {
        return false;
    }

    /// <summary>
    /// Creates the split and its candidate list if they are absent. It then passes the candidate
    /// count and 1.0 to ValidateList for Weights and recomputes NormalizedWeights, so NextCandidate
    /// reads current values.
    /// </summary>
    public void Validate()
    {
        if (levelSplits == null)
            levelSplits = new LevelSplit();

        LevelSplit split = levelSplits;{
            if (split.Candidates == null)
                split.Candidates = new List<IndirectReference>();
            Utilities.ValidateList<float>(ref split.Weights, split.Candidates.Count, 1.0f);
            split.NormalizedWeights = Utilities.CalculateNormalizedWeights(split.Weights);
        }
    }

    public void SetHostEntrust(bool enable)
    {
        Bravebex.BattleSystem.Model.HostCharacter.Instance.SetEntrustFight(enable);
    }

    protected override void OnAwake()
    {
        trace = Singleton<ATrace>.Instance;
        currentGameMode = SceneMode.ePvpInfnite;

        // Validate runs before base.OnAwake, so the split exists and its weights are normalized by
        // then.
        Validate();

        base.OnAwake();
        currentGameStage = GameStage.GS_PREPARE;
        
        fsm = new FiniteStateMachine<SceneManagerPvP>(this);
        BattleStart battleStart = new BattleStart(fsm);
        BattleIn battleIn = new BattleIn(fsm);
        BattleNextIn battleNextIn = new BattleNextIn(fsm);
        BattleOver battleOver = new BattleOver(fsm);
        NUllBattle nullBattle = new NUllBattle(fsm);

        // Resulting flow: battlePrepare to battleIn, battleIn to battleNext or battleOver, and
        // battleNext to battleOver.
        BoolTransition<SceneManagerPvP> prepareToIn = new BoolTransition<SceneManagerPvP>(battleIn);
        battleStart.AddTransition(prepareToIn);

        BoolTransition<SceneManagerPvP> inToNextIn = new BoolTransition<SceneManagerPvP>(battleNextIn);
        battleIn.AddTransition(inToNextIn);

        BoolTransition<SceneManagerPvP> inToEnd = new BoolTransition<SceneManagerPvP>(battleOver);
        battleIn.AddTransition(inToEnd);

        BoolTransition<SceneManagerPvP> nextToEnd = new BoolTransition<SceneManagerPvP>(battleOver);
        battleNextIn.AddTransition(nextToEnd);

        fsm.AddState("battlePrepare", battleStart);
        fsm.AddState("battleIn", battleIn);
        fsm.AddState("battleNext", battleNextIn);
        fsm.AddState("battleOver", battleOver);
        fsm.AddState("nullbattle", nullBattle);

        SkillTable.Init();
    }

    protected void Start()
    {
        IxvaZo.PKKnightData initialData = null;

        IxvaZo.PKPlayer leftPlayer = IxvaZo.PKData.GetMyAllKnights();
        // initialData ends up as the first left knight whenever the roster is not empty; an empty
        // roster spawns no host.
        for(int i = 0; i < leftPlayer.knights.Count; ++i)
        {
            KnightInf knight = new KnightInf();
            knight.blood = leftPlayer.knights[i].LifeMax;
            knight.knight = leftPlayer.knights[i];
            this.leftKnights.Add(knight);
            initialData = leftPlayer.knights[0];
        }

        if (initialData != null)
        {
            CreateNewHostKnight(initialData);
            initialData = null;
        }

        IxvaZo.PKPlayer rightPlayer = IxvaZo.PKData.GetOpponentPlayer();
        for (int i = 0; i < rightPlayer.knights.Count; ++i)
        {
            KnightInf knight = new KnightInf();
            knight.blood = rightPlayer.knights[i].LifeMax;
            knight.knight = rightPlayer.knights[i];
            this.rightKnights.Add(knight);
        }

        totalPkRoundTimes = 1;
        m_roundLabel.text = "" + totalPkRoundTimes;
        // Prompt type 0 activates the game-begin object after one second.
        StartCoroutine(ShowGameStagePromptInfo(0));
    }

    /// <summary>
    /// Despawns any current host and clears HostCharacter.Instance before spawning. The new prefab
    /// is chosen by the knight's KnightId and placed at the prefab's own position. The name suffix
    /// is a random 1 to 9.
    /// </summary>
    private void CreateNewHostKnight(IxvaZo.PKKnightData data)
    {
        PKKnightVO knightVO = GetComponent<PKKnightVO>();

        if (Bravebex.BattleSystem.Model.HostCharacter.Instance != null)
        {
            PoolSpawner.DeSpawn(Bravebex.BattleSystem.Model.HostCharacter.Instance.gameObject);
            Bravebex.BattleSystem.Model.HostCharacter.Instance = null;
        }

        Vector3 pos = knightVO.knightsPrefab[data.KnightId].gameObject.transform.position;
        GameObject go = PoolSpawner.Spawn(knightVO.knightsPrefab[data.KnightId].gameObject, null);
        go.transform.position = pos;
        go.name = "HostCharacter:" + data.KnightId + "_" + UnityEngine.Random.Range(1, 10);
    }

    protected override void Update()
    {
        if (!Pause)
        {
            //----------
            // Entering
            //----------
            PlayEntrance();

            // The level-end request is handled before the state machine updates in the same frame.
            if (CanQuickEndLevel() || _InvokeNextRound)
            {
                m_DisablingPoolableAnchorAfterBossDead = true;
                OnInvokeEndLevel();
                _InvokeNextRound = false;
            }
            //----------
        }

        if (!Pause)
        {
            fsm.Update();

            // The duel countdown uses scaled time. Example: with OneRoundTime 5 the duel ends
            // after five scaled seconds unless EndDuelMode has already set pkRoundOver.
            if (roundTimeLeft > 0)
            {
                roundTimeLeft -= Time.deltaTime;
                if (roundTimeLeft <= 0 && !pkRoundOver)
                {
                    EndDuelMode();
                }
            }
        }
    }

    /// <summary>
    /// Prompt types: 0 is the game-begin object after 1 s, 1 is the win prompt, 2 is the lose
    /// prompt and 3 is the round banner after 1 s. Any other value shows nothing. Prompts other
    /// than 0 are toggled off and on so they re-enable.
    /// </summary>
    public IEnumerator ShowGameStagePromptInfo(int type)
    {
        switch (type)
        {
            case 0:
                yield return new WaitForSeconds(1.0f);
                m_GameBegin.SetActive(true);
                break;
            case 1:
                m_GameWin.SetActive(false);
                m_GameWin.SetActive(true);
                break;
            case 2:
                m_GameLose.SetActive(false);
                m_GameLose.SetActive(true);
                break;
            case 3:
                yield return new WaitForSeconds(1.0f);
                m_GameRound.SetActive(false);
                m_GameRound.SetActive(true);
                break;
        }
        yield return 0;
    }

    void LateUpdate()
    {
        if (!Pause)
        {
            //-----------------------
            // Update global distance
            //-----------------------
            float delta = Utilities.CalcuateLayerDelta(+1, 0);
            // Both distances grow by the same layer delta each frame; OnLevelDidTransited resets
            // only m_TotalDistance. The global value is also pushed to shaders as _GlobalDistance.
            m_GlobalDistance += delta;
            m_TotalDistance += delta;
            Shader.SetGlobalFloat("_GlobalDistance", m_GlobalDistance);
            //-----------------------

            UpdateSlowMotion();
        }
    }

    #region Duel

    IEnumerator ShowDuelPromptAnimation()
    {
        // The duel button appears only after a one-second delay; HideDuelPromptAnimation can
        // cancel the wait.
        yield return new WaitForSeconds(1.0f);

        PKControlUIManager uiMgr = UIInterface.Instance as PKControlUIManager;
        uiMgr.duelButton.SetActive(true);

        yield return 0;
    }

    void HideDuelPromptAnimation()
    {
        PKControlUIManager uiMgr = UIInterface.Instance as PKControlUIManager;
        uiMgr.duelButton.SetActive(false);

        // StopAllCoroutines cancels every coroutine on this component, including a
        // ShowGameStagePromptInfo still in its one-second wait.
        base.StopAllCoroutines();
    }

    // both must be alived
    public void EnterDuelMode()
    {
        // Starts a duel: it counts it, arms the countdown, snapshots both lives for
        // UpdateDuelData's quarter-life test, and moves the host straight into EnDuelAttackState.
        ++totalRoundNumber;
        roundTimeLeft = OneRoundTime;
        RoundOver = false;

        PKControlUIManager ui = UIInterface.Instance as PKControlUIManager;
        ui.SetDuelMode(true);
        StartCoroutine(ShowDuelPromptAnimation());

        duelInfo.bloodHostCharacter = HostCharacter.Instance.m_BattleData.LifeCur;
        duelInfo.bloodPKBossAI = PKBossAIMO.Instance.m_BattleData.LifeCur;
        duelInfo.hostCharacterDead = false;
        duelInfo.pkBossAIDead = false;

        PKBossAIMO.Instance.EnterDuelMode();

        HostEntrustStateMachine machine = HostCharacter.Instance.stateMachine;
        machine.FinishChangeState(machine.GetState("EnDuelAttackState"));
    }

    public void UpdateDuelData()
    {
        // The dead flags are refreshed only here. When the countdown ends the duel from Update,
        // EndDuelMode sees the values from the last call or from EnterDuelMode.
        duelInfo.hostCharacterDead = !(HostCharacter.Instance.IsAlived());
        duelInfo.pkBossAIDead = !(PKBossAIMO.Instance.IsAlived());

        if(duelInfo.pkBossAIDead || duelInfo.hostCharacterDead)
        {
            EndDuelMode();
            return;
        }

        // host character attacking
        if(duelInfo.bloodHostCharacter - HostCharacter.Instance.m_BattleData.LifeCur >= 0.25f * HostCharacter.Instance.m_BattleData.LifeMax)
        {
            // Example: with a LifeMax of 400 and a life of 300 at duel start, the duel ends once
            // the host's life falls to 200 or below. The boss check below uses the same
            // quarter-of-max rule.
            EndDuelMode();
            return;
        }

        // boss attacking
        if (duelInfo.bloodPKBossAI - PKBossAIMO.Instance.m_BattleData.LifeCur >= 0.25f * PKBossAIMO.Instance.m_BattleData.LifeMax)
        {
            EndDuelMode();
            return;
        }
    }

    // exit from duel
    public void EndDuelMode()
    {
        // Zeroing roundTimeLeft stops Update's countdown from calling this again.
        pkRoundOver = true;
        roundTimeLeft = 0;

        HostEntrustStateMachine machine = HostCharacter.Instance.stateMachine;
        machine.FinishChangeState(machine.GetState("EnIdleState"));
        HostCharacter.Instance.StopDuelAttackNow();
        PKBossAIMO.Instance.ExitDuelMode();

        if (!duelInfo.pkBossAIDead && !duelInfo.hostCharacterDead)
        {
            // jump back
            HostCharacter.Instance.DoSkill(8);
        }
        else
        {
            // When the host is dead, no extra action is triggered.
            if(duelInfo.pkBossAIDead)
            {
                HostCharacter.Instance.animController.TriggerAction(CharacterActionType.Action_Duel_Abort);
            }
        }

        PKControlUIManager ui = UIInterface.Instance as PKControlUIManager;
        ui.SetDuelMode(false);
        // Hiding the prompt also cancels its pending coroutine, so the duel button cannot reappear
        // after the duel ends.
        HideDuelPromptAnimation();
    }

    public void ResetHostCharacterTargetPos()
    {
        HostCharacter.Instance.ResetTargetPos();
    }

    public bool IsInDuelMode()
    {
        return !pkRoundOver;
    }

    #endregion

    /// <summary>
    /// Also the way the machine leaves nullbattle, since that state has no transitions.
    /// </summary>
    public void GameStart()
    {
        currentGameStage = GameStage.GS_FIRST_CRASH;
        FSMState<SceneManagerPvP> state = this.fsm.GetState("battlePrepare");
        this.fsm.FinishChangeState(state);
    }

    public void GameEnd()
    {
        currentGameStage = GameStage.GS_GAMEEND;
    }


    /// <summary>
    /// Sets the flag that makes the next Update call OnInvokeEndLevel and advances the round label.
    /// When the boss survived, it resets the global speed to 1 and stops the boss's movement.
    /// Finally it parks the machine in nullbattle so no round logic runs during the level change.
    /// </summary>
    public void PrepareNewRound()
    {
        _InvokeNextRound = true;
        totalPkRoundTimes++;
        m_roundLabel.text = "" + totalPkRoundTimes;

        if (PKBossAIMO.Instance.IsAlived())
        {
            SceneManager.Instance.m_GlobalSpeed = 1.0f;

            // stop movement and reset animation
            PKBossAIMO boss = PKBossAIMO.Instance;
            float absoluteSpeed = -boss.GetLayerSpeed();
            if (boss.moveController != null)
            {
                boss.moveController.DoMove(absoluteSpeed);
                boss.animController.UpdateMovementBlendSpeed(0);
            }
        }

        this.fsm.FinishChangeState(this.fsm.GetState("nullbattle"));
    }

    protected override void OnLevelDidTransited()
    {
        base.OnLevelDidTransited();

        // Only the front entry is checked and moved, once per side. Example: left [A(0), B(50)]
        // becomes [B, A].
        if (rightKnights[0].blood == 0)
        {
            KnightInf knight = rightKnights[0];
            rightKnights.RemoveAt(0);
            rightKnights.Add(knight);
        }

        if (leftKnights[0].blood == 0)
        {
            KnightInf knight = leftKnights[0];
            leftKnights.RemoveAt(0);
            leftKnights.Add(knight);
        }

        PKControlUIManager ui = UIInterface.Instance as PKControlUIManager;
        // A dead boss means the host won and stays in place; otherwise the first left knight with
        // blood left is spawned as the new host.
        if (!PKBossAIMO.Instance.IsAlived())
        {
            // boss is dead
            ui.ResetAllControls(1);
        }
        else
        {
            ui.ResetAllControls(0);
            for(int i = 0; i < leftKnights.Count; ++i)
            {
                if(leftKnights[i].blood > 0)
                {
                    CreateNewHostKnight(leftKnights[i].knight);
                    break;
                }
            }
        }

        // Spawn a new boss
        PKBossAIMO.Instance.gameObject.SetActive(true); // spawn deactived it
        // The boss is despawned on both branches, and Instance is cleared.
        PoolSpawner.DeSpawn(PKBossAIMO.Instance.gameObject);
        PKBossAIMO.Instance = null;

        Story story = StoryManager.Instance.Spawn(m_SceneLevel.m_EntranceStory);
        // The entrance story's despawn is handed to OnEntranceStoryDeSpawn.
        story.OnStoryDeSpawnEvent = OnEntranceStoryDeSpawn;

        ui.SetTime(60); // max time
        m_TotalDistance = 0;
    }


    /// <summary>
    /// Copies the life of the front right knight into the new boss. Because ShowResult wrote the
    /// previous round's result into that entry, damage carries over between rounds.
    /// </summary>
    public void OnPKBossAIMOStart()
    {
        // set boss hp from server
        PKBossAIMO.Instance.m_BattleData.LifeCur = rightKnights[0].knight.LifeCur;
        PKBossAIMO.Instance.m_BattleData.LifeMax = rightKnights[0].knight.LifeMax;
    }
}
