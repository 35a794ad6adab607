/*
 * Drives the scroll chest reveal. DropChest creates a 3D chest and subscribes to its events. Once
 * the chest reports its scrolls ready, the window places a button over each one, then shows a
 * flash and a spell card after each scroll unwraps. Background taps first speed up the chest and
 * unwrap scrolls in random order. After a pause, a tap either closes the window or hides the spell
 * cards and shows a hero skin. ReleaseChest resets all of this before each new chest and when the
 * window is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;

namespace FENNOVO
{
    public class GUICanvasReceiveScrollChest : GUICanvasFloat
    {
        /// <summary>
        /// Chest placement and scale passed to CreateScrollChest, plus the offset added to spell
        /// cards relative to their scroll's canvas position.
        /// </summary>
        public Vector2 m_ChestPosition = new Vector2(0.5f, 0.22f);
        public Vector2 m_SpellIcoPositionCorrection = new Vector2(0, 6.5f);
        public float m_ChestScale = 0.8f;
        public float m_FlashEffectDelay = 0.7f;
        public float m_SpellShowDelay = 0.5f;
        public float m_SpeedUpSpeed = 2f;
        /// <summary>
        /// Seconds a tap must wait after m_Time, once all scrolls are unwrapped, before it can
        /// close the window or show the skin.
        /// </summary>
        public float m_PauseTime = 2f;
        public Text m_TapToContinueText;
        public Button m_BackgroundButton;
        public ComplexButton[] m_ScrollsOpenButtons;
        public ChestScrollInfo[] m_SpellImages;
        public RectTransform m_Effects;

        private ScrollsChest m_ScrollsChest;
        private int m_ImageId;

        /// <summary>
        /// Effect objects created for unwraps, handed back to PrefabsBuffer on release.
        /// </summary>
        private List<GameObject> m_LetsPrefabGo = new List<GameObject>();
        /// <summary>
        /// Cleared on release, so delayed spell coroutines from a released chest create nothing.
        /// </summary>
        private bool m_IsScrollsReady;
        private List<ChestScroll> m_Scrolls;
        private bool m_OnAllScrollsUnwraped;
        /// <summary>
        /// Set when the next allowed tap should close the window instead of showing the skin.
        /// </summary>
        bool m_NeedToClose;
        float m_Time;

        protected override void Awake()
        {
            m_BackgroundButton.onClick.AddListener(OnBackroundClick);
            m_WType = GUICanvasWindow.WindowType.ReceiveScrollChest;
            base.Awake();
        }

        public override void Localize()
        {
            m_TapToContinueText.text = LocalizationManager.GetLocalization("win_tap");
            for (int i = 0; i < m_SpellImages.Length; i++)
                m_SpellImages[i].Localize();
        }

        public void DropChest(DropChests.DropInfo dropInfo)
        {
            // Releasing first clears the buttons, cards, effects and flags left from an earlier
            // chest.
            ReleaseChest();
            m_ScrollsChest = ScrollsChest.CreateScrollChest(dropInfo, m_ChestPosition, m_ChestScale, true);
            m_ScrollsChest.OnScrollsReadyAction += OnScrollsReady;
            m_ScrollsChest.OnScrollUnwrapAction += OnScrollUnwrap;
            m_ScrollsChest.OnAllScrollUnwraptAction += OnAllScrollsUnwraped;
            m_ScrollsChest.OnShowHeroSkinAction += OnShowHeroSkinAction;
            m_ScrollsChest.OnDropTreasureAction += OnDropTreasure;
            GUI3DWorld_New.m_Instance.SetChestBackground(true);
        }

        void OnShowHeroSkinAction(bool hasSkin)
        {
            if (hasSkin)
            {
                // With a skin shown, the next tap closes the window after the pause counted from
                // now; without a skin, the window closes at once.
                m_NeedToClose = true;
                m_Time = Time.realtimeSinceStartup;
            }
            else
                CloseAndOpenPrev(false);
        }

        private void ReleaseChest()
        {
            m_IsScrollsReady = false;
            if (m_ScrollsChest != null)
                m_ScrollsChest.ReleaseChest();
            m_ScrollsChest = null;
            StopCoroutine("ShowSpellWithDelay");
            if (m_ScrollsOpenButtons != null)
            {
                for (int i = 0; i < m_ScrollsOpenButtons.Length; i++)
                {
                    m_ScrollsOpenButtons[i].gameObject.SetActive(false);
                    // Handlers are set to null because PrepareScrollButtons adds with +=;
                    // otherwise a click would also run closures for scrolls of an earlier chest.
                    m_ScrollsOpenButtons[i].m_OnBtnClickClbck = null;
                }
            }
            if (m_SpellImages != null)
            {
                for (int i = 0; i < m_SpellImages.Length; i++)
                    m_SpellImages[i].gameObject.SetActive(false);
            }
            if (m_Scrolls != null)
            {
                for (int i = 0; i < m_Scrolls.Count; i++)
                    m_Scrolls[i].ReleaseEffects();
            }
            for (int i = 0; i < m_LetsPrefabGo.Count; i++)
                PrefabsBuffer.LetPrefabGo(m_LetsPrefabGo[i], null, false);
            m_LetsPrefabGo.Clear();
            // Spell cards fill from slot 0 again for the next chest.
            m_ImageId = 0;
            m_OnAllScrollsUnwraped = false;
            m_NeedToClose = false;
            m_TapToContinueText.gameObject.SetActive(false);
            GUI3DWorld_New.m_Instance.SetChestBackground(false);
        }

        private void OnScrollsReady(List<ChestScroll> scrolls)
        {
            m_IsScrollsReady = true;
            m_Scrolls = scrolls;
            // A chest with no scrolls skips straight to the finished state and shows its skin.
            bool skipWaiting = m_Scrolls == null || m_Scrolls.Count <= 0;
            if (!skipWaiting)
            {
                PrepareScrollButtons(m_Scrolls);
            }
            else
            {
                OnAllScrollsUnwraped();
                m_ScrollsChest.ShowSkin();
            }
        }

        private void PrepareScrollButtons(List<ChestScroll> scrolls)
        {
            // Each scroll takes its own button and, later, its own spell card slot, so the scroll
            // count must not exceed the length of m_ScrollsOpenButtons or of m_SpellImages.
            for (int i = 0; i < scrolls.Count; i++)
            {
                ComplexButton currentButton = m_ScrollsOpenButtons[i];
                Vector2 scrollPos = WorldToCanvasAnchoredPosition(scrolls[i].transform.position, GUIManager.m_Instance.GetCanvasByType(m_CanType), CameraTracker.m_Camera);
                currentButton.m_RTransform.localPosition = scrollPos;
                // Held in a local inside the loop so each closure keeps its own scroll rather than
                // the shared loop index.
                ChestScroll scroll = scrolls[i];
                currentButton.m_OnBtnClickClbck += (ComplexButton a) =>
                {
                    // A tap on an already unwrapped scroll acts like a background tap.
                    if (scroll.IsUnWraped())
                        OnBackroundClick();
                    else
                        scroll.SetUnwrap();
                };
                currentButton.gameObject.SetActive(true);
            }
        }

        private void OnScrollUnwrap(ChestScroll scroll)
        {
            StartCoroutine(ShowSpellWithDelay(scroll));
        }

        private void CreateSpellSprite(ChestScroll scroll)
        {
            if (scroll == null)
                return;
            // m_ImageId is the next free card slot, advanced once per unwrapped scroll in unwrap
            // order.
            m_SpellImages[m_ImageId].SetupChestScrollInfo(scroll);
            Vector2 spellImageScrollPos = WorldToCanvasAnchoredPosition(scroll.transform.position, GUIManager.m_Instance.GetCanvasByType(m_CanType), CameraTracker.m_Camera);
            m_SpellImages[m_ImageId].GetComponent<RectTransform>().localPosition = spellImageScrollPos + m_SpellIcoPositionCorrection;
            m_SpellImages[m_ImageId].gameObject.SetActive(true);
            m_ImageId++;
        }

        private void CreateSpellShowEffect(ChestScroll scroll)
        {
            if (scroll == null)
                return;
            Vector2 fxPos = WorldToCanvasAnchoredPosition(scroll.transform.position, GUIManager.m_Instance.GetCanvasByType(m_CanType), CameraTracker.m_Camera);
            RectTransform instFx = PrefabManager.GetInstantiatedScrollUnwrapEffect().GetComponent<RectTransform>();
            instFx.SetParent(m_Effects);
            instFx.localPosition = fxPos;
            // Effects go under m_Effects at double scale, turned toward the camera, and are
            // tracked for release.
            instFx.localScale = Vector3.one * 2;
            instFx.transform.LookAt(CameraTracker.m_Camera.transform.position, CameraTracker.m_Camera.transform.up);
            m_LetsPrefabGo.Add(instFx.gameObject);
        }

        private IEnumerator ShowSpellWithDelay(ChestScroll scroll)
        {
            // The flash comes after m_FlashEffectDelay and the card m_SpellShowDelay later; with
            // the defaults, that is 0.7 s and 1.2 s after the unwrap event.
            yield return new WaitForSeconds(m_FlashEffectDelay);
            if (m_IsScrollsReady)
                CreateSpellShowEffect(scroll);
            yield return new WaitForSeconds(m_SpellShowDelay);
            if (m_IsScrollsReady)
                CreateSpellSprite(scroll);
        }

        /// <summary>
        /// Converts a world position to canvas units with the origin at the canvas center: the
        /// screen point is divided by the canvas scale factor, then half the canvas size is
        /// subtracted. For a 1920 by 1080 canvas at scale 1, screen point (960, 540) maps to (0,
        /// 0).
        /// </summary>
        public Vector2 WorldToCanvasAnchoredPosition(Vector3 pos, Canvas canvas, Camera viewCam)
        {
            Vector2 temp = RectTransformUtility.WorldToScreenPoint(viewCam, pos) * 1f / canvas.scaleFactor;
            var CanvasRect = canvas.GetComponent<RectTransform>();
            return temp - CanvasRect.sizeDelta / 2f;
        }

        private void OnAllScrollsUnwraped()
        {
            m_OnAllScrollsUnwraped = true;
            // With a skin drop, m_Time is set to now, so the full pause must pass before the skin
            // can be shown. Without a skin, m_Time is set one second back and closing is armed, so
            // with m_PauseTime 2 the wait shrinks to 1 second.
            if (m_ScrollsChest.HasSkinDrop())
            {
                m_Time = Time.realtimeSinceStartup;
            }
            else
            {
                m_Time = Time.realtimeSinceStartup - 1;
                m_NeedToClose = true;
            }
            m_TapToContinueText.ShowElement(true);
        }

        void HideSpells()
        {
            if (m_SpellImages != null)
            {
                for (int i = 0; i < m_SpellImages.Length; i++)
                {
                    m_SpellImages[i].gameObject.SetActive(false);
                }
            }
        }

        void OnDropTreasure(DropChests.OneDropInfo info)
        {
            GameObject go = PrefabManager.GetInstantiatedChestFlyOutNumbers();
            ChestFlyOutNumbersInfo numbers = go.GetComponent<ChestFlyOutNumbersInfo>();
            numbers.SetupChestFlyOutNumbersInfo(info.m_Type, info.m_Count);
            numbers.m_RectTransform.SetParent(transform, false);
            numbers.m_RectTransform.localScale = Vector2.one;
            numbers.m_RectTransform.localRotation = Quaternion.identity;

            numbers.m_RectTransform.anchoredPosition = Vector2.zero;

            go.SetActive(true);
            // With m_Time at 0, the pause check passes whenever more than m_PauseTime seconds have
            // passed since startup.
            m_Time = 0;
        }

        void OnBackroundClick()
        {
            GUIManager.m_Instance.ButtonClick(delegate (bool allow)
            {
                if (allow)
                {
                    if (!m_OnAllScrollsUnwraped)
                    {
                        // The chest animation is sped up on every early tap, even before the
                        // scrolls are ready.
                        m_ScrollsChest.SetAnimationSpeed(m_SpeedUpSpeed);
                        if (!m_IsScrollsReady)
                        {
                            return;
                        }
                        // Each tap unwraps one still-wrapped scroll picked at random, since
                        // Random.Range with ints excludes the upper bound. When none are left, the
                        // tap finishes the chest itself.
                        List<ChestScroll> notWrapedScrolls = new List<ChestScroll>();
                        for (int i = 0; i < m_Scrolls.Count; i++)
                        {
                            if (!m_Scrolls[i].IsUnWraped())
                                notWrapedScrolls.Add(m_Scrolls[i]);
                        }
                        if (notWrapedScrolls.Count > 0)
                        {
                            notWrapedScrolls[Random.Range(0, notWrapedScrolls.Count)].SetUnwrap();
                        }
                        else
                        {
                            OnAllScrollsUnwraped();
                        }
                    }
                    else
                    {
                        // Taps within m_PauseTime seconds of m_Time are ignored.
                        if (m_Time + m_PauseTime > Time.realtimeSinceStartup)
                            return;
                        if (m_NeedToClose)
                        {
                            CloseAndOpenPrev(false);
                        }
                        else
                        {
                            // Spell cards are hidden before the chest shows the skin.
                            HideSpells();
                            m_ScrollsChest.ShowSkin();
                        }
                    }


                }
            }, false);


        }

        protected override void OnDisable()
        {
            // Disabling the window also releases the chest and returns its effects to the buffer.
            ReleaseChest();
        }


    }




}
