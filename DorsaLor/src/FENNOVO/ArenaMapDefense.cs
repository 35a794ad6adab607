/*
 * Minimap marker for a defensive building, with the icon's fill showing HP progress. When an
 * allied building's HP drops, SetHP spawns a damage ping circle and sets a real-time deadline;
 * UpdateObject releases the circle to the prefab buffer once that deadline passes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace FENNOVO
{
	public class ArenaMapDefense : ArenaMapObj, IUpdateble
	{ 
		private BuildingType m_BType;

		private RectTransform m_Circle;  
		/// <summary>
		/// Below zero means there is no HP baseline yet, so SetHP takes the current reading as the
		/// baseline.
		/// </summary>
		private float m_LastHp = -1f;
		private float m_CurrentTime = -1f;

		protected override void SetColorByTag()
		{
			m_Ico.color = GUIColors.GetColorByMobTag(m_Tag);
		}

		public void SetBuildingType(BuildingType bt)
		{
			m_Back.sprite = GUIPool.m_Instance.GetArenaMapDefenseIcon(bt, true);
			m_Ico.sprite = GUIPool.m_Instance.GetArenaMapDefenseIcon(bt, false);

			m_Back.SetNativeSize();
			m_Ico.SetNativeSize();
			m_LastHp = -1f;
		}
	
		public void SetHP(BaseObject obj)
		{
			if (m_LastHp < 0)
			{
				m_LastHp = obj.GetHPProgress();
			}

			if (!GUIManager.m_Instance.isSpectator() && GUIManager.m_MyGameManager.IsMyFriend(GUIManager.m_MyGameManager.m_MyPlayer, m_Tag))
			{  
				if (m_LastHp > obj.GetHPProgress())
				{
					// Only one circle exists at a time, and the baseline only moves here, so later
					// damage during the ping window is measured from the older reading.
					if (m_CurrentTime <= 0f)
					{
						// Attack
						m_Circle = PrefabManager.GetInstantiatedPingMapDamagePrefab(m_RTransform);
						m_CurrentTime = Time.realtimeSinceStartup + CommonParameters.GetMapDamageCirclesTime();

                        m_LastHp = obj.GetHPProgress();
                    }
                }
			}
 
			m_Ico.fillAmount = obj.GetHPProgress();
		}
 
		public override void PlayKillAnimation()
		{

		}

		#region IUpdateble

		public bool isInitialized()
		{
			return true;
		}

		public bool isUpdateAllowed()
		{
			return true;
		}

		public void UpdateObject(float time)
		{
			if (GUIManager.m_Instance.isSpectator())
			{
				return;
			}
			if (GUIManager.m_MyGameManager.m_MyPlayer == null)
			{
				return;
			}
			if (GUIManager.m_MyGameManager.m_MyPlayer.mobTag != m_Tag)
			{
				return;
			}

			// A positive time marks a pending circle; resetting it to -1 lets SetHP spawn the next
			// one.
			if (m_CurrentTime <= Time.realtimeSinceStartup && m_CurrentTime > 0f)
			{
				PrefabsBuffer.LetPrefabGo(m_Circle.gameObject, null, false);
				m_CurrentTime = -1f;
			}
		}

		#endregion
	}
}
