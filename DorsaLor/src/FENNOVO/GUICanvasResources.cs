/*
 * Shows the player's magic as a fill bar with a number, and the crystal count, read from
 * GUIManager.m_MyGameManager.m_LandLord. Money storage events set a target magic value. Decreases
 * snap to the target at once, while increases are animated by UpdateObject, which steps the shown
 * value toward the target. Crystal text follows the land lord's crystal callback, hooked when
 * player init succeeds, either from Awake or on the scene-load init event.
 */
using System.Linq;
using DorsaLor;
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
	public class GUICanvasResources : GUICanvasWindow
	{
        public GameObject m_SldMagic;
        public GameObject m_SldMagicAmount;
        public GameObject m_SldCrystals;
		public GameObject m_SldCrystalAmount;

        protected Button m_SldMagicScr;
        protected Image m_SldMagicImgScr;
        protected Text m_SldMagicAmountScr;
        protected Button m_SldCrystalScr;
		protected Text m_SldCrystalAmountScr;

		/// <summary>
		/// Target is the latest value from a Money event; current is what the bar shows, and it
		/// lags behind while rising.
		/// </summary>
		private int m_TargetMagicAmount;
		private int m_CurrentMagicAmount;

		/// <summary>
		/// Fraction of MagicMax the shown value can move per second.
		/// </summary>
		private const float AnimationSpeed = 0.2f;

		protected override void Awake()
		{
			base.Awake ();

            m_SldMagicScr = m_SldMagic.GetComponent<Button>();
            m_SldCrystalScr = m_SldCrystals.GetComponent<Button>();
            m_SldMagicAmountScr = m_SldMagicAmount.GetComponent<Text>();
            m_SldCrystalAmountScr = m_SldCrystalAmount.GetComponent<Text>();

            m_SldMagicImgScr = m_SldMagic.GetComponent<Image>();

			GUIEventManager.m_OnResourceChgClbck += ResourceChange;
            GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
            FirstScenePlayerInit();

            EventManager.m_ConstructionCallback += BuildingWasConstructed;
		}

		protected override void OnEnable()
        {
            base.OnEnable();
			if (GUIManager.m_MyGameManager.m_LandLord != null)
			{
				// Jumps straight to the real value without animation, since events that arrived
				// while inactive were dropped.
				m_CurrentMagicAmount = m_TargetMagicAmount = GUIManager.m_MyGameManager.m_LandLord.Magic;
                m_SldCrystalAmountScr.text = GUIManager.m_MyGameManager.m_LandLord.Crystals.ToString();
			}
            ChangeMagicAmount();
		}

        protected override bool FirstScenePlayerInit()
        {
            // Hooks crystals only when the base init succeeds, and passes that result back.
            if (!base.FirstScenePlayerInit())
                return false;

            var info = GUIManager.m_MyGameManager.m_LandLord;
            info.m_OnCrystalChgClbck += CrystalsChange;
            CrystalsChange(GUIManager.m_MyGameManager.m_LandLord.Crystals);

            return true;
        }

        void BuildingWasConstructed(BuildingBase building)
        {
            // A new main house triggers a redraw, so the fill is recomputed against the current
            // MagicMax.
            if (building is BuildingMainHouse) ChangeMagicAmount();
        }

		public override void UpdateObject(float time)
		{
			if ((m_TargetMagicAmount != m_CurrentMagicAmount))
			{			
				// The step is MagicMax * 0.2 * deltaTime, truncated, then raised to at least 1 and
				// capped at the remaining gap; e.g. MagicMax 1000 at deltaTime 0.02 gives a step
				// of 4.
				var outchange = Mathf.Max(1, Mathf.Min(Mathf.Abs(m_TargetMagicAmount - m_CurrentMagicAmount), 
					(int)(Time.deltaTime * AnimationSpeed * GUIManager.m_MyGameManager.m_LandLord.MagicMax)));

				if (m_TargetMagicAmount > m_CurrentMagicAmount)
					m_CurrentMagicAmount += outchange;
				else
					m_CurrentMagicAmount -= outchange;
				
				ChangeMagicAmount();
			}
		}

		private void ChangeMagicAmount()
		{
            // Without a land lord the max is taken as 1; a zero max gives an empty bar instead of
            // dividing by zero.
            var maxMagic = GUIManager.m_MyGameManager.m_LandLord != null ? 
                GUIManager.m_MyGameManager.m_LandLord.MagicMax : 1;

            if (maxMagic == 0)
                m_SldMagicImgScr.fillAmount = 0;
            else
    			m_SldMagicImgScr.fillAmount = (float)m_CurrentMagicAmount / maxMagic;

            m_SldMagicAmountScr.text = m_CurrentMagicAmount.ToString();
		}

		protected virtual void ResourceChange(StorageType type, int currAmount, int maxAmount)
		{
            // Events are ignored while inactive; OnEnable resyncs from the land lord.
            if (!gameObject.activeSelf)
                return;

			switch (type)
			{
				case StorageType.Money :
				if (m_TargetMagicAmount != currAmount)
				{
					m_TargetMagicAmount = currAmount;

					// Decreases snap at once; increases leave current below target for
					// UpdateObject to animate.
					if (m_TargetMagicAmount <= m_CurrentMagicAmount)
					{
						m_CurrentMagicAmount = m_TargetMagicAmount;
						ChangeMagicAmount();
					}
				}
                break;
			}
		}

        protected virtual void CrystalsChange(int amount)
        {
            m_SldCrystalAmountScr.text = amount.ToString();
        }
	}
}
