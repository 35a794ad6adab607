/*
 * Fills the attack screen shown before and during a planet attack, using the building manager's
 * attack info: the target's name, guild, crown ratings for a win or a loss, the magic that can be
 * stolen, and a countdown. The countdown is refreshed each update, but only when the arena
 * manager's remaining time changes. The cancel button is switched with false on Awake and
 * OnDisable, and with true once the attack-start event fires. Cancel either cancels the attack or
 * opens a retreat prompt, and Land lands at the origin.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DorsaLor.Info;

namespace FENNOVO
{
    public class GUICanvasAttack : GUICanvasResources
    {
        public Text m_PlayerName;
        public Image m_IconGuild;
        public Text m_GuildName;
        public Text m_LblLoot;
        public Text m_MagicAmount;
        public Text m_CrownAmount;
        public Text m_LblDefeat;
        public Text m_CrownDefeatAmount;
        public Text m_Time;
        public CommonButton m_BtnCancel;
        public UnityEngine.UI.TextButton m_BtnLand;

        private Image m_IconGuildScr;

        /// <summary>
        /// Last time value written to m_Time; it lets UpdateObject skip re-localizing when the
        /// value has not changed.
        /// </summary>
        private int m_LastSetTime;

        protected override void Awake()
        {
            base.Awake();
            m_BtnCancel.onClick.AddListener(Cancel);
            m_BtnLand.m_OnBtnClickClbck += Land;

            // Loot is computed when the attack buildings finish initializing, not in OnEnable.
            GUIEventManager.AddAllAttackBuildingsInitListener(CalculateLoot);
            GUIEventManager.m_OnPlanetAttackStartClbck += AttackStart;

            SwitchEscapeButtons(false);
        }

        public override void Localize()
        {
            m_LblLoot.text = LocalizationManager.GetLocalization("win_a_vl");
            m_LblDefeat.text = LocalizationManager.GetLocalization("win_defeat");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Reset so the first update after enabling redraws any nonzero time; a time left of 0
            // matches this value and leaves the label as it was.
            m_LastSetTime = 0;
            // Without attack info the labels keep whatever the previous showing set.
            if(!HaveAttackInfo()) return;

            var info = GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo;
            m_PlayerName.text = info.m_TargetDisplayableName;
            // A guild is optional; with no guild its name and icon are hidden rather than left
            // blank.
            if (info.m_Guild != null)
            {
                m_GuildName.gameObject.SetActive(true);
                m_IconGuild.gameObject.SetActive(true);
                m_GuildName.text = info.m_Guild["name"];
                string guildId = info.m_Guild["id"];
                m_IconGuild.sprite = GUIManager.GetGuildIcon(guildId).sprite;
            }
            else
            {
                m_GuildName.gameObject.SetActive(false);
                m_IconGuild.gameObject.SetActive(false);
            }
           
            // The ratings are cast to int, which truncates, so 12.7 shows as "12".
            m_CrownAmount.text = ((int) info.m_WinRating).ToString();
            m_CrownDefeatAmount.text = ((int) info.m_LoseRating).ToString();
          
            GuideTutorial();
        }


        private bool HaveAttackInfo()
        {
            return GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo != null;
        }

        public override bool isUpdateAllowed()
        {
            // Adds the attack-info check to the base condition, so that condition is false
            // whenever no attack info is set.
            return base.isUpdateAllowed() && HaveAttackInfo();
        }

        public override void UpdateObject(float time)
        {
            int ms = GUIManager.m_MyGameManager.m_ArenaManager.GetTimeLeft();
            if (ms == m_LastSetTime)
                return;

            m_LastSetTime = ms;
            m_Time.text = LocalizationManager.GetTimeLocalization(m_LastSetTime);
        }

        void Cancel()
        {
            var requestManger = GUIManager.m_MyGameManager.m_RequestManager;
            if (requestManger == null)
                return;

            // Cancelling sends the request behind a loader and records the current hero type for
            // analytics; when cancelling is not allowed but an attack is under way, a retreat
            // prompt is opened with GoToPlanet as its callback; otherwise the press does nothing.
            if(requestManger.CanLandOrCancel())
            {
                GUIManager.ShowLoader(PrefabUnsorted.LoaderSplash2, false);
                requestManger.CancelPlanetAttack(null);
                var pInfo = GUIManager.m_MyGameManager.GetPlayerInfo(null);
                var heroType = pInfo.GetCurrentCharacter().GetPublicInfo().HeroType;
                AnalyticsEvents.AttackCancelled(heroType);
            }
            else if (requestManger.IsAttackingPlanet())
            {
                GUIManager.m_Instance.OpenRetreatPlanetAttack(GUIManager.m_Instance.GoToPlanet, null);
            }
          
        }

        void SearchNext()
        {
            
        }

        void CalculateLoot()
        {
            if(!HaveAttackInfo())return;
            m_MagicAmount.text = GUIManager.m_MyGameManager.m_BuildingManager.m_AttackInfo.GetResourcesToSteal(StorageType.Magic).ToString();
        }

        void AttackStart()
        {
            SwitchEscapeButtons(true);
        }

        /// <summary>
        /// Only the cancel button is switched; its second argument is always false here.
        /// </summary>
        void SwitchEscapeButtons(bool off)
        {
            m_BtnCancel.SwitchButton(off, false);
        }

        private void Land(ComplexButton cbtn)
        {
            InputControllerBuildings.m_Instance.LandAtPosition(Vector2.zero);
        }

        protected override void GuideTutorial()
        {
            base.GuideTutorial();
            // The tutorial arrow points down at the land button only while the player has no
            // planet-attack wins.
            if (GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.GetPlanetAttackWin() == 0)
                m_Tutorial.m_Arrow.StartAnimation(this, m_BtnLand.m_RTransform, GUIArrow.AnimationType.Down, true);
        }
      
        protected override void OnDisable()
        {
            base.OnDisable();
            SwitchEscapeButtons(false);
        }
    }
}
