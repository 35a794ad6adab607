/*
 * Drives the talent-learning button and its popup panel, which persist across scene loads and
 * attach to whichever parent scale container claims them. Game and player events funnel into
 * CheckTalentButton. It sets the button to one of four states in order of priority: a talent being
 * learned, a finished talent, a hero with talents to upgrade, or nothing to learn. Clicks and
 * popup callbacks then open the talents window, show the popup, or offer a crystal speed-up. No
 * check runs until the landlord is ready on the player's own planet; m_FirstPlayerInit tracks
 * this, and a GameManager destroy clears it.
 */
using System.Collections.Generic;
using DorsaLor.Info;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
    public class PnlTalents : MonoBehaviour, IUpdateble, IAttachable
    {
        public RectTransform m_RTransform;
        public PnlTalentLearning m_PnlTalentLearning;
        public TalentLearningButton m_BtnTalLearning;

        /// <summary>
        /// Set in Start; the update loop skips this panel until then.
        /// </summary>
        bool m_Started = false;
        bool m_Visible = false;
        bool m_Hidden = true;
        ICanParentScale m_Parent;
        bool m_FirstPlayerInit = false;
        Price m_Price;
        /// <summary>
        /// True during test attacks, arenas or dungeons, and planet walking; computed on enable,
        /// and it suppresses button updates.
        /// </summary>
        bool m_InWar = false;

        private void Awake()
        {
            GUIEventManager.m_OnTalentResearchStartClbck += TalentResearchStart;
            GUIEventManager.m_OnTalentResearchEndClbck += TalentResearchEnd;
            GUIEventManager.m_OnTalentSpeedUpResponseClbck += TalentSpeedUpResponse;
            GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
            GUIEventManager.m_OnPlayerInitClbck += PlayerInit;
            GUIEventManager.m_OnTalentViewedClbck += TalentViewed;
            GUIEventManager.AddGameManagerDestroyListener(GameManagerDestroy);
            EventManager.m_ConstructionCallback += BuildingConstruct;
            m_BtnTalLearning.m_OnBtnClickClbck += TalLearnBtnClick;

            // Runs once here in case the player is already loaded; otherwise the scene-load event
            // retries it.
            FirstScenePlayerInit();
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            m_Started = true;
        }

        private void OnEnable()
        {
            m_Visible = true;
            // Recomputed on each enable, and the button is hidden while in one of these modes.
            m_InWar = GUIManager.m_MyGameManager.IsPlanetTestAttack() || GUIManager.m_MyGameManager.IsArenaOrDungeon() || GUIManager.m_MyGameManager.IsPlanetWalking();
            m_BtnTalLearning.Hide(m_InWar);
            CheckTalentButton();
        }

        private bool FirstScenePlayerInit()
        {
            // Gives up unless a game manager with a player exists and the view is the player's own
            // planet; the crystal subscription is made before the active check, so it happens even
            // while hidden.
            if (GUIManager.m_MyGameManager == null || GUIManager.m_MyGameManager.m_MyPlayer == null || !GUIManager.m_MyGameManager.IsOnMyPlanet())
            {
                return false;
            }
            m_FirstPlayerInit = true;
            PlayerInfo planet = GUIManager.m_MyGameManager.m_LandLord;
            planet.m_OnCrystalChgClbck += CrystalChange;
            if (!gameObject.activeSelf)
            {
                return false;
            }
            
            CheckTalentButton();

            return true;
        }

        private bool PlayerInit(GamePlayer player, bool afterCreation)
        {
            if (GUIManager.m_MyGameManager == null || player == null)
            {
                 if (!afterCreation || !gameObject.activeSelf)
                {
                    return false;
                }
            }
            CheckTalentButton();


            return true;
        }

        public bool isInitialized()
        {
            return m_Started;
        }

        /// <summary>
        /// Updates run only after Start and while enabled.
        /// </summary>
        public bool isUpdateAllowed()
        {
            return isInitialized() && m_Visible;
        }

        /// <summary>
        /// Forwards the tick to the popup and the button, each only when it allows updates.
        /// </summary>
        public void UpdateObject(float time)
        {
            if (m_PnlTalentLearning.isUpdateAllowed())
            {
                m_PnlTalentLearning.UpdateObject(time);
            }

            if(m_BtnTalLearning.isUpdateAllowed())
            {
                m_BtnTalLearning.UpdateObject(time);
            }
        }

        /// <summary>
        /// Each guard leaves the button as it was: no ready landlord, planet GUI not updatable, in
        /// war, or a talent still learning, the last having already set the Learning state.
        /// </summary>
        void CheckTalentButton()
        {
            if (!m_FirstPlayerInit)
            {
                return;
            }

            if (!GUIManager.CanUpdateMyPlanetGUI())
            {
                return;
            }

            if (m_InWar)
            {
                return;
            }

            if (isAnyTalentLearning())
            {
                return;
            }





            TalentBase talent = null;
            // A finished talent whose id resolves takes priority over offering new ones.
            int finishedTalentId = GUIManager.m_MyGameManager.m_LandLord.GetFinishedTalent();

            talent = TalentsManager.GetTalentByShortId(finishedTalentId);

            if (talent != null)
            {
                m_BtnTalLearning.SetInfo(TalentLearningButton.LearnState.LearnComplete, talent, 0);
                return;
            }


            // Stops at the first character whose hero type has at least one upgradable talent in
            // the talent grid.
            bool noAnyTal = true;
            var characters = GUIManager.m_MyGameManager.m_LandLord.GetCharacters();
            foreach (var character in characters)
            {
                int count = 0;
                GUIManager.m_Instance.TalentGrid.GetUpgradeTalentsCount(character.Value.GetPublicInfo().HeroType, out count, true, true);
                if (count > 0)
                {
                    noAnyTal = false;
                    break;
                }
            }

            if (!noAnyTal)
            {
                m_BtnTalLearning.SetInfo(TalentLearningButton.LearnState.HasTalentToLearn, null, 0);
                return;
            }
            m_BtnTalLearning.SetInfo(TalentLearningButton.LearnState.NothingToLearn, null, 0);
        }

        /// <summary>
        /// For the first learning entry whose talent id resolves, sets the button to Learning with
        /// that talent's finish time and returns true; entries whose id does not resolve are
        /// skipped.
        /// </summary>
        bool isAnyTalentLearning()
        {
            TalentBase talent = null;
            List<LearningTalent> learnlist = GUIManager.m_MyGameManager.m_LandLord.GetLearningTalents();
            for (int i = 0; i < learnlist.Count; i++)
            {
                if (learnlist[i].GetState() == LearningTalentState.Learning)
                {
                    talent = TalentsManager.GetTalentByShortId(learnlist[i].GetTalentId());
                    if (talent != null)
                    {
                        m_BtnTalLearning.SetInfo(TalentLearningButton.LearnState.Learning, talent, learnlist[i].GetFinishTime());
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Popup action: while learning, offers to buy crystals and speed up that hero's talent
        /// using the button's research-done time; in every other state it opens the talents window.
        /// </summary>
        void PnlCalback()
        {
            switch (m_BtnTalLearning.LState)
            {
                case TalentLearningButton.LearnState.Learning:
                    if (m_BtnTalLearning.Talent != null)
                    {
                        GamePlayer player = GUIManager.m_MyGameManager.m_ArenaManager.GetPlayer(m_BtnTalLearning.Talent.m_HeroType);
                        long time = m_BtnTalLearning.ResearchDone;
                        GUIManager.m_Instance.AskToBuyCrystalsAndSpeedUp(player, m_BtnTalLearning.Talent, time);
                    }
                    break;

                default:
                    GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.Talents, true, false);
                    break;
            }
        }

        /// <summary>
        /// Detaches from a different previous parent before attaching to the new one, keeps local
        /// layout when reparenting, and puts the panel last so it draws above its siblings, then
        /// shows it.
        /// </summary>
        public void SetParent(ICanParentScale parent)
        {
            if (m_Parent != parent && m_Parent != null)
            {
                m_Parent.RemoveAttachable(this);
            }
            m_Parent = parent;
            m_Parent.AddAttachable(this);
            m_RTransform.SetParent(m_Parent.GetRTransform(), false);
            m_RTransform.SetAsLastSibling();
            Hide(hide: false);
        }

        /// <summary>
        /// Does nothing when already in the requested state; otherwise the learning popup is always
        /// closed before the object is activated or deactivated.
        /// </summary>
        void Hide(bool hide, bool animate = false)
        {
            if (m_Hidden == hide)
            {
                return;
            }
            m_Hidden = hide;
            
            m_PnlTalentLearning.Hide(hide: true, animate: true);
            
            gameObject.SetActive(!hide);
        }

        /// <summary>
        /// Only the current parent may hide the panel.
        /// </summary>
        public void ForceHide(ICanParentScale parent)
        {
            if (m_Parent != parent)
            {
                return;
            }
            Hide(hide: true);
        }

        void TalentResearchStart(RequestStatus status)
        {
            // A talent id above zero means one has finished.
            int finishedTalentId = GUIManager.m_MyGameManager.m_LandLord.GetFinishedTalent();
            if (finishedTalentId > 0)
            {
                //it is possible that player succesfully finished responsible for that talent building speed up, 
                //and talent become instantly finished so remove it from list of waitning notices 
                GUIManager.m_MyGameManager.m_MyPlayer.LearntScrollViewed(finishedTalentId);
            }

            // The button is only refreshed while the panel is shown.
            if (m_Hidden)
            {
                return;
            }
            CheckTalentButton();
        }

        void TalentResearchEnd(string charId, TalentBase talent)
        {
            if (!m_Hidden)
            {
                // An open popup is swapped for one showing the completed talent, which is then
                // marked as viewed.
                if (m_PnlTalentLearning.Visible)
                {
                    m_PnlTalentLearning.Hide();
                    m_PnlTalentLearning.Show(m_BtnTalLearning.m_RTransform, TalentLearningButton.LearnState.LearnComplete, talent, PnlCalback, 0);
                    GUIManager.m_MyGameManager.m_LandLord.LearntTalentViewed(talent.m_TalentIntId);
                }

                CheckTalentButton();
            }
        }

        void TalentSpeedUpResponse(RequestStatus status)
        {
        }

        /// <summary>
        /// Casts to TalentLearningButton; other buttons are ignored.
        /// </summary>
        void TalLearnBtnClick(ComplexButton cbtn)
        {
            TalentLearningButton tbtn = cbtn as TalentLearningButton;
            if (tbtn != null)
            {
                switch (tbtn.LState)
                {
                    case TalentLearningButton.LearnState.NothingToLearn:
                    case TalentLearningButton.LearnState.HasTalentToLearn:
                        GUIManager.m_Instance.SwitchCurrWinAndOpenWithScene(false, GUICanvasWindow.WindowType.Talents, true, false);
                        break;

                    case TalentLearningButton.LearnState.Learning:
                        m_PnlTalentLearning.Show(m_BtnTalLearning.m_RTransform, tbtn.LState, tbtn.Talent, PnlCalback, tbtn.ResearchDone);
                        break;

                    case TalentLearningButton.LearnState.LearnComplete:
                        m_PnlTalentLearning.Show(m_BtnTalLearning.m_RTransform, tbtn.LState, tbtn.Talent, PnlCalback, tbtn.ResearchDone);
                        // The completed talent's scroll is marked viewed once its popup is shown.
                        GUIManager.m_MyGameManager.m_MyPlayer.LearntScrollViewed(tbtn.Talent.m_TalentIntId);
                        break;
                }
            }
        }

        /// <summary>
        /// This handler and the resource, crystal and construction handlers below refresh the
        /// button only while the object is active.
        /// </summary>
        void TalentViewed(int talentId)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            CheckTalentButton();
        }

        void ResourceChange(StorageType type, int currAmount, int maxAmount)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            CheckTalentButton();
        }

        void CrystalChange(int amount)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            CheckTalentButton();
        }

        void BuildingConstruct(BuildingBase building)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Only research center and hero altar constructions trigger a refresh.
            if (building.m_BuildingType == BuildingType.ResearchCenter || building.m_BuildingType == BuildingType.HeroAltar)
            {
                CheckTalentButton();
            }
        }

        private void OnDisable()
        {
            m_Visible = false;
        }

        void GameManagerDestroy()
        {
            // Blocks CheckTalentButton until the player is initialised again.
            m_FirstPlayerInit = false;
        }

        private void OnDestroy()
        {
            GUIEventManager.RemoveGameManagerDestroyListener(GameManagerDestroy);
        }
    }
}
