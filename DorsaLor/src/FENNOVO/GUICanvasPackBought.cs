/*
 * Shows the reward screen after a pack purchase. SetPack has to be called before the window is
 * enabled, because it stores the bundle, crystal count and hero list that UpdateContent reads from
 * OnEnable. UpdateContent stages the bundle in the 3D scene: it drops a pending chest, places
 * dancing characters for skins whose hero type is in the hero list, and plays a crystal animation.
 * It also starts a coroutine that fills the reward panel four seconds later. Exit can apply a
 * planet skin from the bundle before closing; closing stops the coroutines and the 3D scene, and
 * OnDisable clears the stored pack.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using DorsaLor.Info;

namespace FENNOVO
{
	public class GUICanvasPackBought : GUICanvasFloat 
	{
        public CommonButton m_BtnEscape;
        public GameObject m_GrReward;
        public ResourceInfo[] m_Rewards;
		/// <summary>
		/// Mob position kept for the Archer when the bundle holds more than one skin; other heroes
		/// skip this index in that case.
		/// </summary>
		private const int c_FireIdx = 2;
		/// <summary>
		/// Position and scale passed to CreateResourceAnimation for the crystal animation.
		/// </summary>
		private static Vector2 m_CrystalAnimScrPos = new Vector2(0.9f, 0.9f);
		private static float m_ResAnimScale = 0.45f;

		private ShopParameters.ShopBundle m_Bundle;
		private int m_CrystalCount;
		private List<HeroType> m_Heroes;
        /// <summary>
        /// One reusable price object; WaitAndShowReward overwrites its fields for each reward slot
        /// before passing it to SetInfo.
        /// </summary>
        private Price.OnePrice m_Price;
        /// <summary>
        /// Planet skin applied on exit. UpdateContent resets it to null for each bundle and sets it
        /// only from a PlanetSkin item.
        /// </summary>
        private string m_PlanetSkin = "valentineobstacles";

        protected override void Awake() 
        {
            m_WType = WindowType.PackBought;
            base.Awake ();
            m_Price = new Price.OnePrice();
            m_BtnEscape.onClick.AddListener(OnBtnExit);
        }
        public override void Localize(){}

        protected override void OnEnable() 
        {
            base.OnEnable();

            if(InputControllerBuildings.m_Instance != null)
            {
                InputControllerBuildings.m_Instance.SelectObject(null);
            }
            m_GrReward.SetActive(false);
            UpdateContent();
        }

		private void UpdateContent()
		{
			// Without a bundle nothing is staged and m_PlanetSkin keeps its current value.
			if (m_Bundle != null) {
                m_PlanetSkin = null;
                var items = m_Bundle.GetItems();
				if (items == null || items.Count == 0)
					return;

				// heroCounter is the next mob position for non-Archer heroes, starting at 1.
				int heroCounter = 1;
				var heroes = ShopParameters.GetAllSkins().GetDictionary();
				HeroType ht = HeroType.Destruction;
				bool canContinue = false;
				int skinCounter = 0;
				bool notFirst = true;
				bool wasDrop = false;
				PlayerChestsInfo chestInfo = GUIManager.m_MyGameManager.m_LandLord.ChestsInfo;

				//normalize hero position
				for (int i = 0; i < items.Count; i++) {
					// The first pass counts skins and checks for a pending chest drop, which needs
					// a Chest item plus chest info with LastChest of at least 0 and non-null
					// LastStones.
					if (items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Skin) {
						skinCounter++;
					} else if (!wasDrop && items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Chest) {
						if ((chestInfo != null) && (chestInfo.LastChest >= 0) && (chestInfo.LastStones != null)) {
							wasDrop = true;
						}
					}
				}

				for (int i = 0; i < items.Count; i++) {
					if (items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Chest) {
						if (wasDrop) {
							// Cloned so the coroutine still has these stone counts after its
							// 4-second wait, even if LastStones changes meanwhile.
							int[] drop = (int[])chestInfo.LastStones.Clone ();
							StartCoroutine (WaitAndShowReward (drop));
							ChestLinksToStones g = ChestLinksToStones.DropChest3D ((PrefabManager.ChestType)chestInfo.LastChest, chestInfo.LastStones);
							if (g != null) {
								GUI3DWorld.PutGameObjectToPosition (g.gameObject, "Chest", 0.7f);
								// LastChest becomes -1 only when the 3D chest was created; a later
								// UpdateContent then no longer sees a pending drop.
								chestInfo.LastChest = -1;
							}
						}
					} else if (items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.PlanetSkin) {
                        m_PlanetSkin = items[i].GetValue();
                    }
                else if (items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Skin) {
						// Searches every skin group for a key equal to the item value, reads its
						// herotype and accepts it only if that hero is in m_Heroes; ht then holds
						// the hero to spawn.
						foreach (var item in heroes) {
							canContinue = false;

							if (item.Value.AsObject.ContainsKey(items[i].GetValue())) {
								ht = EnumHelper.ParseEnum<HeroType>((string)item.Value[items[i].GetValue()]["herotype"]);

								for (int j = 0; j < m_Heroes.Count; j++) {
									if (m_Heroes [j] == ht) {
										canContinue = true;
										break;
									}
								}

								if (canContinue)
									break;
							}
						}

						if (canContinue) {
							GameObject go = PrefabManager.GetInstantiatedCharacter (ht, items [i].GetValue (), true);
							if (go != null) {
								// Example with two skins, Frost then Archer: Frost takes position
								// 1 and heroCounter becomes 2, then Archer takes c_FireIdx (2). A
								// second non-Archer would find heroCounter at 2 and move up to 3,
								// so position 2 stays free. With one skin, positions start at 1
								// with no skipping.
								if (skinCounter > 1) {
									if (ht == HeroType.Archer) {
										GUI3DWorld.PutGameObjectToMobPosition (go, c_FireIdx, 1);
										PlayAnimation (go);
									} else {
										if (heroCounter == 2)
											heroCounter++;
										GUI3DWorld.PutGameObjectToMobPosition (go, heroCounter, 1);
										PlayAnimation (go);
										heroCounter++;
									}
								} else {
									GUI3DWorld.PutGameObjectToMobPosition (go, heroCounter, 1);
									PlayAnimation (go);
									heroCounter++;
								}
								// notFirst is true only until the first character is placed, so
								// only that character gets the fireworks prefab.
								if (notFirst) {
									PrefabManager.GetClientOnlyPrefab(PrefabPlayerClient.Fireworks_BuySkin, go.transform);

									notFirst = false;
								}
							}
						}
					} else if (items [i].GetItemType () == ShopParameters.ShopBundleItem.ShopBundleItemType.Crystals) {
						GameObject resource = GUI3DWorld.CreateResourceAnimation (PriceType.Crystals, m_CrystalAnimScrPos, m_ResAnimScale);
						if (resource != null) {
							Transform t = resource.transform;
							Vector3 eRot = t.localEulerAngles;
							eRot.y = 0;
							t.localEulerAngles = eRot;
						}

						// With a chest drop, the chest's coroutine already fills the panel,
						// crystals included, so crystals start their own coroutine only when there
						// is no drop.
						if (!wasDrop) {
							StartCoroutine (WaitAndShowReward (null));
						}
					}
				}
			}
		}

        /// <summary>
        /// After 4 seconds the panel is shown only if there is a drop or crystals. Slots are filled
        /// in order: every non-zero stone count, using the array index as the stone id, then the
        /// crystals if a slot is still free. Example with drop {0,5,0,2}, 100 crystals and three
        /// slots: stone 1 ×5, stone 3 ×2, crystals 100. Unfilled slots get Switch(true), while
        /// stones beyond the slot count are not shown.
        /// </summary>
        private IEnumerator<YieldInstruction> WaitAndShowReward(int[] drop)
        {
            yield return new WaitForSeconds(4f);   
            if(drop != null || m_CrystalCount > 0)
                m_GrReward.SetActive(true);
            else
                yield break;

            int resCount = 0;
            if (drop != null)
            {
                for(int i = 0; i < drop.Length; i++)
                {
                    if(drop[i] == 0)
                        continue;

                    if(resCount < m_Rewards.Length)
                    {
                        m_Price.m_Type = PriceType.Stone;
                        m_Price.m_Id = i;
                        m_Price.m_Count = drop[i];
                        m_Rewards[resCount].Switch(false);
                        m_Rewards[resCount].SetInfo(m_Price, false);
                        resCount++;
                    }
                }
            }
            if(m_CrystalCount > 0 && resCount < m_Rewards.Length)
            {
                m_Price.m_Type = PriceType.Crystals;
                m_Price.m_Id = 0;
                m_Price.m_Count = m_CrystalCount;
                m_Rewards[resCount].Switch(false);
                m_Rewards[resCount].SetInfo(m_Price, false);
                resCount++;
            }
            for(int i = resCount; i < m_Rewards.Length; i++)
            {
                m_Rewards[i].Switch(true);
            }
        }

        /// <summary>
        /// A character without PlayerAnimation gets one added on the object that holds its
        /// Animator; with neither component, no dance plays.
        /// </summary>
        private void PlayAnimation(GameObject obj)
        {
            PlayerAnimation pa = obj.GetComponentInChildren<PlayerAnimation>();
            if (pa == null)
            {
                Animator anim = obj.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    pa = anim.gameObject.AddComponent<PlayerAnimation>();
                }
            }
            if (pa != null)
                pa.PlayDanceAnimation();
        }

		public void SetPack(string name, int crystalCount, List<HeroType> heroes)
		{
			m_Bundle = ShopParameters.GetBundleByName (name);
			m_CrystalCount = crystalCount;
			m_Heroes = heroes;
		}

		/// <summary>
		/// Exit goes through the blur overlay's dismiss callback. With a planet skin, the skin is
		/// switched and the window closes to the previous one only if the switch reports an error;
		/// without one it always closes. Both paths turn the blur off.
		/// </summary>
		protected override void OnBtnExit() 
		{
            UnityAction dismiss = null;
            if (m_Bundle != null && !string.IsNullOrEmpty(m_PlanetSkin))
            {
                dismiss = () =>
                                {
                    var result = GUIManager.m_MyGameManager.SwitchPlanetSkin(m_PlanetSkin);
                    if(result != InstanceErrors.None)
                        CloseAndOpenPrev();
                    GUIManager.m_Instance.m_WinWait.SwitchBlur(false);
                };
            }
            else
            {
                dismiss = () =>
                                {
                    CloseAndOpenPrev();
                    GUIManager.m_Instance.m_WinWait.SwitchBlur(false);
                };
            }

            GUIManager.m_Instance.m_WinWait.SwitchBlur(true, dismiss);
        }

        /// <summary>
        /// Stops the pending reward coroutine and closes the 3D scene so staged objects do not
        /// outlive the window.
        /// </summary>
        protected override void OnBeforeAnyCloseOrHide()
        {
            base.OnBeforeAnyCloseOrHide();
            StopAllCoroutines();
			GUI3DWorld.CloseLastScene ();
		}

        protected override void OnDisable() 
		{
            base.OnDisable();

		    // Cleared so a later enable without a new SetPack stages nothing.
		    m_Bundle = null;
		    m_CrystalCount = 0;
		    m_Heroes = null;
        }
    }
}   // FENNOVO.
