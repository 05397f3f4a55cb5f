/*
 * Builds the game scene. Awake creates the loading UI and restores its saved state. Start then
 * creates either the infinite scene manager or a finite one whose level sequence holds the single
 * level chosen by CurrentSceneMode and CurrentLevelID. It spawns the active knight and pet and
 * starts pre-warming. Pre-warm progress drives the loading bar; at 1.0 the UI fades, and when the
 * fade ends the manager's EndPreWarm is called and both references are dropped.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SceneMode 描述我们想要玩无限模式还是限时模式
/// </summary>
public class RootScene : MonoBehaviour
{
    public IndirectReference[] m_PlayerList;
    public IndirectReference[] m_PetList;

    public SceneManagerInfinite m_SceneManagerInfinite;
    public SceneManagerFinite m_SceneManagerFinite;

    public List<IndirectReference> m_BattleNormalLevels;
    public List<IndirectReference> m_BattleHardLevels;
    public List<IndirectReference> m_CoinTrainingLevels;
    public List<IndirectReference> m_GemTrainingLevels;
    public List<IndirectReference> m_EquipTrainingLevels;

    public LoadingUI m_LoadingUI;

    /// <summary>
    /// Static so it can be set before this scene loads and read here in Start, together with
    /// CurrentLevelID.
    /// </summary>
    public static SceneMode CurrentSceneMode;

    public static int CurrentLevelID;

    private static PropBuffItemContainer m_PropBuffItemContainer;
    /// <summary>
    /// Created lazily and held statically, so queued prop buffs outlive this scene object until
    /// ClearAllBuffProp is called.
    /// </summary>
    public static PropBuffItemContainer PropBuffItemContainer
    {
        get
        {
            if(m_PropBuffItemContainer == null)
            {
                m_PropBuffItemContainer = new PropBuffItemContainer();
            }
            return m_PropBuffItemContainer;
        }
    }

    private SceneManager m_SceneManager;
    private LoadingUI m_LoadingUIInst;

    void Awake()
    {
        m_LoadingUIInst = (Instantiate(m_LoadingUI.gameObject) as GameObject).GetComponent<LoadingUI>();
        m_LoadingUIInst.name = m_LoadingUI.name;
        // Pairs with the SaveState calls that the redirect scene made while it loaded this scene.
        m_LoadingUIInst.LoadState();
    }
    
    // Use this for initialization
    void Start()
    {
        if(CurrentSceneMode == SceneMode.eInfnite)
        {
            m_SceneManager = Instantiate(m_SceneManagerInfinite) as SceneManagerInfinite;
            m_SceneManager.name = m_SceneManagerInfinite.name;
        }
        else
        {
            // The sequence on the referenced finite manager is cleared and filled before
            // instantiation, so the copy receives exactly one level; CurrentLevelID must be a
            // valid index into the chosen list.
            m_SceneManagerFinite.m_LevelSequence.Clear();
            // A mode not listed here leaves the sequence empty.
            switch(CurrentSceneMode)
            {
                case SceneMode.eBattleNormal:
                    m_SceneManagerFinite.m_LevelSequence.Add(m_BattleNormalLevels[CurrentLevelID]);
                    break;
                case SceneMode.eBattleHard:
                    m_SceneManagerFinite.m_LevelSequence.Add(m_BattleHardLevels[CurrentLevelID]);
                    break;
                case SceneMode.eCoinTraining:
                    m_SceneManagerFinite.m_LevelSequence.Add(m_CoinTrainingLevels[CurrentLevelID]);
                    break;
                case SceneMode.eGemTraining:
                    m_SceneManagerFinite.m_LevelSequence.Add(m_GemTrainingLevels[CurrentLevelID]);
                    break;
                case SceneMode.eEquipTraining:
                    m_SceneManagerFinite.m_LevelSequence.Add(m_EquipTrainingLevels[CurrentLevelID]);
                    break;
            }
            m_SceneManager = Instantiate(m_SceneManagerFinite) as SceneManagerFinite;
            m_SceneManager.name = m_SceneManagerFinite.name;
        }

        if (IxvaZo.Player.Ins.Asset.Initialized)
        {
            IxvaZo.KnightData knight = IxvaZo.Player.Ins.Asset.ActiveKnight;
            // knight.InGameID indexes m_PlayerList directly, just as pet.InGameID indexes
            // m_PetList below.
            CharacterController2D player = (Instantiate(m_PlayerList[knight.InGameID].gameObject) as GameObject).GetComponent<CharacterController2D>();
            player.name = m_PlayerList[knight.InGameID].gameObject.name;

            IxvaZo.PetData pet = IxvaZo.Player.Ins.Asset.ActivePet;
            PetController2D petCtler = null;
            if (pet != null)
            {
                petCtler = (Instantiate(m_PetList[pet.InGameID].gameObject) as GameObject).GetComponent<PetController2D>();
                petCtler.name = m_PetList[pet.InGameID].gameObject.name;
            }

            // petCtler stays null when there is no active pet.
            knight.ApplyKnightData(player, petCtler);
        }
        else
        {
            // Without initialized player data, the first player entry is spawned with no pet and
            // no knight data applied.
            CharacterController2D player = (Instantiate(m_PlayerList[0].gameObject) as GameObject).GetComponent<CharacterController2D>();
            player.name = m_PlayerList[0].gameObject.name;
        }

        // The same key is checked at start and at fade end, so a first run sends SUCCESS and later
        // END; the key is marked done only after END.
        if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLoading"))
        {
            HttpLogger.LogPacket logPac = HttpLogger.CreateLogPacket(10010, "SUCCESS", false);
            HttpLogger.Ins.SendLog(logPac);
        }

        m_SceneManager.PreWarm(OnPreWarmProgress);
    }

    void OnPreWarmProgress(float progress)
    {
        m_LoadingUIInst.Progress(progress);
        // Exact float comparison, so the fade starts only if the manager reports exactly 1.0.
        if (progress == 1.0f)
        {
            m_LoadingUIInst.Fade(OnLoadingUIFadeComplete);
        }
    }

    void OnLoadingUIFadeComplete()
    {
        // The null check and clear make EndPreWarm run at most once.
        if (m_SceneManager != null)
        {
            m_SceneManager.EndPreWarm();
            m_SceneManager = null;
        }
        m_LoadingUIInst = null;

        if (IxvaZo.FirstLogData.Ins.isNeverDone("KeyFirstLoading"))
        {
            HttpLogger.LogPacket logPac = HttpLogger.CreateLogPacket(10010, "END", false);
            HttpLogger.Ins.SendLog(logPac);
            IxvaZo.FirstLogData.Ins.setDone("KeyFirstLoading");
        }
    }
}
