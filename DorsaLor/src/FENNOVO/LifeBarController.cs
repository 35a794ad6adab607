/*
 * Root of a life bar that follows an object in the world and drives a list of child bar effects.
 * GiveData binds the object, runs Setup on each effect and subscribes to the bar-hide event.
 * UpdateObject then places the bar at the object's position, raised along its up axis by its bar
 * height; for mobs it also updates each effect that allows updates. Hide and ClearForBuffer pass
 * the call on to every effect. GetLifeBarController picks the buffered prefab by object kind.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FENNOVO
{
    public class LifeBarController : BaseLifeBar
    {
        public RectTransform m_RTransform;
        public List<BaseLifeBar> m_Effects;

        void Awake() 
        {
			
		}

        void OnBarHideClbck(BaseObject obj, bool hide)
        {
            if (BaseObject != obj) return;
            Hide(hide);
        }

        public void GiveData(BaseObject obj, bool namenLevel, bool bar)
        {
            // The bound object is set directly here rather than through Setup, and each effect is
            // then set up with the same object.
            m_BaseObject = obj;
            for (int i = 0; i < m_Effects.Count; i++)
            {
                m_Effects[i].Setup(obj);
            }

            GUIEventManager.m_OnBarHideClbck += OnBarHideClbck;
        }
	
		public override void UpdateObject(float time)
        {
            BaseObject bObj = BaseObject;
            // The check uses activeSelf, not activeInHierarchy, so a bar under an inactive parent
            // is still moved.
            if (bObj != null && gameObject.activeSelf)
            {
                // Effects get UpdateObject only for GameMobBase objects; other objects are only
                // positioned.
                GameMobBase mobBase = bObj as GameMobBase;
                if (mobBase != null)
                {
                    // For example, local position (2,0,5), up (0,1,0) and bar height 1.5 place the
                    // bar at (2,1.5,5).
                    m_RTransform.position = mobBase.GetLocalPosition() + mobBase.m_Transform.up * mobBase.GetBarHeight();
                    for (int i = 0; i < m_Effects.Count; i++)
                    {
                        BaseLifeBar bb = m_Effects[i];
                        if (bb.isUpdateAllowed())
                            bb.UpdateObject(time);
                    }
                }
                else
                    m_RTransform.position = bObj.GetLocalPosition() + bObj.m_Transform.up * bObj.GetBarHeight();
            }            
		}

        public override void ClearForBuffer() 
        {
            GUIEventManager.m_OnBarHideClbck -= OnBarHideClbck;
            for (int i = 0; i < m_Effects.Count; i++)
            {
                m_Effects[i].ClearForBuffer();
            }
        }

        public override void Hide(bool hide)
        {
            base.Hide(hide);
            for (int i = 0; i < m_Effects.Count; i++)
            {
                m_Effects[i].Hide(hide);
            }

            // Hiding also deactivates the GameObject, which makes the activeSelf check in
            // UpdateObject skip positioning.
            gameObject.SetActive(!hide);
        }

        public static PrefabBufferAdvanced.TypePrefabInfo<LifeBarController> GetLifeBarController(BaseObject obj)
        {
            if (obj == null) return null;

            // Checks run in the order GamePlayer, MOBA_Building, GameMobBase, and the first match
            // wins. Anything else falls back to the mob bar prefab.
            if (obj is GamePlayer)
            {
                return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<LifeBarController>(PrfUIUnsortBuffered.ObjLifeBar);
            }
            else if (obj is MOBA_Building)
            {
                return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<LifeBarController>(PrfUIUnsortBuffered.MobBuildingLifeBar);
            }
            else if (obj is GameMobBase)
            {
                return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<LifeBarController>(PrfUIUnsortBuffered.MobLifeBar);
            }

            return PrefabBufferAdvanced.GetInstantiatedPrefabInfo<LifeBarController>(PrfUIUnsortBuffered.MobLifeBar); 
        }
    }
}
