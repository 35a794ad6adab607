/*
 * Keeps a scrollable panel of buttons in step with the player's visible active quests. It adds
 * pooled buttons for new quests, refreshes existing ones and collapses those whose quest is no
 * longer active. Quest add, completion and reward events, plus player initialisation, all lead to
 * CheckQuests, which runs only while the panel is active and has a quest source. Outside an
 * unskipped tutorial, new quests get a pooled pointing arrow. After the layout settles, the scroll
 * view moves to the first new quest. Hiding returns every button and arrow to the prefab buffer,
 * and UpdateObject ticks the arrows and drops finished ones.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using DorsaLor.Scripts;
using DorsaLor.Quests;
using EventSystem = UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using Info = DorsaLor.Quests.Info;

namespace FENNOVO
{
	public class PnlQuests : MonoBehaviour, IUpdateble
	{
		public UI.ScrollRect m_ScrollRect;
		public RectTransform m_RTrsScrollRect;
		public RectTransform m_Content;

		public QuestDetailInfo m_Detail;

		/// <summary>
		/// Invoked when CheckQuests completes, after the scroll position has been set at the end of
		/// the frame.
		/// </summary>
		public UnityEngine.Events.UnityAction m_QuestCheckDoneClbck;
		public UnityEngine.Events.UnityAction<bool> m_OnQuestDetailsShowClbck;

		void OnQuestCheckDone()
		{
			if (m_QuestCheckDoneClbck != null) m_QuestCheckDoneClbck();
		}

		void OnQuestDetailsShow(bool show)
		{
			if (m_OnQuestDetailsShowClbck != null) m_OnQuestDetailsShowClbck(show);
		}

		RectTransform _RTransform;
		public RectTransform m_RTransform
		{
			get
			{
				if (_RTransform == null)
				{
					_RTransform = transform as RectTransform;
				}
				return _RTransform;
			}
			protected set {
				_RTransform = value;
			}
		}

		PlayerQuests m_PlayerQuests;
		bool m_Started;
		bool m_Visible;

		void Awake()
		{
			//QUEST block
			GUIEventManager.m_OnQuestComplete += QuestComplete;

			GUIEventManager.m_OnQuestAddClbck += QuestAdd;
			GUIEventManager.m_OnQuestClaimRewardClbck += QuestClaimReward;
			GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;

			GUIEventManager.AddGameManagerDestroyListener(GameManagerDestroy);

			m_Detail.m_OnCloseDetailsClbck += DetailsClose;

			// Also called directly here, so a panel created after the player already exists still
			// picks up its quests; it returns false and does nothing while no player is loaded.
			FirstScenePlayerInit();
		}

		void Start()
		{
			m_Started = true;
		}

		void OnEnable()
		{
			m_Visible = true;
		}

		bool FirstScenePlayerInit()
		{
			if (GUIManager.m_MyGameManager == null || GUIManager.m_MyGameManager.m_MyPlayer == null)
			{
				return false;
			}

			m_PlayerQuests = GUIManager.m_MyGameManager.m_LandLord.PlayerQuests;
			CheckQuests();

			return true;
		}
		#region show/hide
		ICanParentScale m_Parent;

		public void Show(ICanParentScale parent)
		{
			m_Parent = parent;

			// Hide(false) activates the game object first; otherwise CheckQuests would return
			// early because the panel is inactive.
			Hide(false);
			CheckQuests();
		}
		#region general
		Dictionary<int, UI.QuestInfoButton> m_QuestInfos = new Dictionary<int, UI.QuestInfoButton>();
		/// <summary>
		/// Buttons whose quest has ended, collected during CheckQuests; entries are removed by the
		/// collapse callback or cleared when the panel hides.
		/// </summary>
		List<UI.QuestInfoButton> m_MarkedForKill = new List<UI.QuestInfoButton>();
		Dictionary<UI.QuestInfoButton, GUIArrow> m_Arrows = new Dictionary<UI.QuestInfoButton, GUIArrow>();

		void CheckQuests()
		{
			if (!gameObject.activeSelf || !gameObject.activeInHierarchy || m_PlayerQuests == null)
			{
				return;
			}

			UI.QuestInfoButton mark2top = null, qBtn = null;

			if (m_PlayerQuests.ActiveQuests != null)
			{
				foreach (var q in m_PlayerQuests.ActiveQuests)
				{
					if (!q.Value.m_Visible)
					{
						continue;
					}

					// Regular quests pass, Scripted quests pass only when their info is also
					// flagged visible, and every other type is skipped.
					if (q.Value.QuestInfo.QuestType != Info.QuestType.Regular)
					{
						if (q.Value.QuestInfo.QuestType != Info.QuestType.Scripted)
						{
							continue;
						}
						else
						{
							if (!q.Value.QuestInfo.m_Visible)
							{
								continue;
							}
						}
					}

					if (!m_QuestInfos.ContainsKey(q.Key))
					{
						qBtn = AddQuestButton(q.Value);
						m_QuestInfos.Add(q.Key, qBtn);

						// The first new quest found in this pass becomes the scroll target.
						if (qBtn.m_isNewQuest)
						{
							if (mark2top == null)
							{
								mark2top = qBtn;
							}
						}
					}
				}
			}

			m_MarkedForKill.Clear();

			if (m_QuestInfos.Count > 0)
			{
				foreach (var qButton in m_QuestInfos)
				{
					if (!m_PlayerQuests.HasActiveQuest(qButton.Key))
					{
						m_MarkedForKill.Add(qButton.Value);
					}
					else
					{
						// Existing buttons get fresh data on each pass, and any still flagged new
						// gets an arrow; AddArrowToQuest ignores buttons that already have one.
						qButton.Value.GiveData(m_PlayerQuests.ActiveQuests[qButton.Key]);
						if (qButton.Value.m_isNewQuest)
						{
							if (mark2top == null)
							{
								mark2top = qButton.Value;
							}

							AddArrowToQuest(qButton.Value);
						}
					}
				}
			}

			// Removal happens after the dictionary walk, because changing a Dictionary while
			// enumerating it throws.
			for (int i = m_MarkedForKill.Count - 1; i >= 0; i--)
			{
				m_QuestInfos.Remove(m_MarkedForKill[i].m_Quest.QuestInfo.QuestId);
				m_MarkedForKill[i].Collapse();
				ReturnArrow(m_MarkedForKill[i]);

				if (m_Arrows.ContainsKey(m_MarkedForKill[i]))
					m_Arrows.Remove(m_MarkedForKill[i]);
			}

			StartCoroutine(WaitForScrollRecalc(mark2top));
		}

		void AddArrowToQuest(UI.QuestInfoButton info)
		{
			if (info == null)
			{
				return;
			}
			if (GUIManager.m_MyGameManager.m_LandLord.PlayerStatistics.IsTutorial() && !PlayerPrefsHelper.GetSkipTutorial())
			{
				return;
			}

			if (!m_Arrows.ContainsKey(info))
			{
				GameObject arrowGO = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.QuestArrow);
				GUIArrow arrow = arrowGO.GetComponent<GUIArrow>();
				arrow.ClearForBuffer();
				arrow.m_RTransform.SetParent(m_RTransform, false);
				// As first child, the arrow is drawn beneath the panel's other children.
				arrow.m_RTransform.SetAsFirstSibling();

				arrow.StartTimedAnimation(null, info.m_RTransform, GUIArrow.AnimationType.Left);
				m_Arrows.Add(info, arrow);
			}
		}

		void ReturnArrow(UI.QuestInfoButton qBtn)
		{
			if (qBtn == null)
			{
				return;
			}

			if (m_Arrows.ContainsKey(qBtn))
			{
				GUIArrow arrow = m_Arrows[qBtn];
				arrow.StopAnimation();
				arrow.ClearForBuffer();
				// Only releases the arrow; every caller removes the m_Arrows entry itself.
				PrefabsBuffer.LetPrefabGo(arrow.gameObject);
			}
		}

		IEnumerator WaitForScrollRecalc(UI.QuestInfoButton qBtn)
		{
			// Waiting until the end of the frame lets the layout size the content and place new
			// buttons before their positions are read.
			yield return PrefabManager.Coroutine_WaitForEndOfFrame;

			if (qBtn != null)
			{
				// Centres the button in the viewport, where 1 means the top. For example, a button
				// at y=-600 with a viewport of 400 and content of 1400 gives
				// (600-200)/(1400-400)=0.4, so the position becomes 0.6.
				float scrollNormalized = (Mathf.Abs(qBtn.m_RTransform.anchoredPosition.y) - m_RTrsScrollRect.sizeDelta.y / 2.0f) / (m_Content.sizeDelta.y - m_RTrsScrollRect.sizeDelta.y);
				m_ScrollRect.verticalNormalizedPosition = Mathf.Clamp01(1.0f - scrollNormalized);
			}
			else
			{
				// With no new quest, the list returns to the top.
				m_ScrollRect.verticalNormalizedPosition = 1.0f;
			}

			OnQuestCheckDone();
		}

		UI.QuestInfoButton AddQuestButton(QuestBase quest)
		{
			GameObject qButtonGO = PrefabManager.GetInstantiatedPrefab(PrfUIUnsortBuffered.QuestInfoButton);
			UI.QuestInfoButton qButton = qButtonGO.GetComponent<UI.QuestInfoButton>();
			qButton.ClearForBuffer();
			qButton.m_OnBtnClickClbck += ShowQuestDetails;
			qButton.m_OnBtnCollapseClbck += QuestButtonCollapse;
			qButton.GiveData(quest);
			qButton.m_RTransform.SetParent(m_Content, false);

			return qButton;
		}

		void ShowQuestDetails(UI.ComplexButton cbtn)
		{
			UI.QuestInfoButton qButton = cbtn.GetComponent<UI.QuestInfoButton>();
			// Adds the button, content and scroll-rect offsets so the detail view can be placed
			// level with the button as currently scrolled.
			float yy = qButton.m_RTransform.anchoredPosition.y + m_Content.anchoredPosition.y + m_RTrsScrollRect.anchoredPosition.y;
			m_Detail.Show(m_Parent, qButton.m_Quest, yy);
		}

		void QuestButtonCollapse(UI.ComplexButton cbtn)
		{
			// While hidden, Hide has already returned every button, so a late collapse must not
			// return one a second time.
			if (m_Hidden)
			{
				return;
			}

			UI.QuestInfoButton qButton = cbtn.GetComponent<UI.QuestInfoButton>();
			if (m_MarkedForKill.Contains(qButton))
			{
				m_MarkedForKill.Remove(qButton);
			}

			ReturnQuestButton(qButton);
		}

		void ReturnQuestButton(UI.QuestInfoButton qBtn)
		{
			if (qBtn == null)
			{
				return;
			}

			qBtn.ClearForBuffer();
			PrefabsBuffer.LetPrefabGo(qBtn.gameObject);
		}

		public UI.QuestInfoButton GetFreedQuestFromArrow(int questId)
		{
			// Releases the arrow but keeps the button in m_QuestInfos and hands it to the caller.
			if (m_QuestInfos.ContainsKey(questId))
			{
				UI.QuestInfoButton qInfo = m_QuestInfos[questId];
				ReturnArrow(m_QuestInfos[questId]);

				if (m_Arrows.ContainsKey(m_QuestInfos[questId]))
					m_Arrows.Remove(m_QuestInfos[questId]);

				return qInfo;
			}

			return null;
		}

		void QuestAdd(QuestBase quest)
		{
			CheckQuests();
		}

		void QuestComplete(int id)
		{
			// Completion of a quest that has no button here does not trigger a rebuild.
			if (!m_QuestInfos.ContainsKey(id))
			{
				return;
			}

			CheckQuests();
		}

		void QuestClaimReward(QuestBase quest, RequestStatus status)
		{
			if (!quest.m_Visible)
			{
				return;
			}

			// Skipped while the panel is inactive, while the planet GUI may not update, or when
			// the quest has no button; only a successful claim closes the details and rebuilds.
			if (!gameObject.activeSelf || !GUIManager.CanUpdateMyPlanetGUI() ||
				!m_QuestInfos.ContainsKey(quest.QuestInfo.QuestId))
			{
				return;
			}

			if (status == RequestStatus.Success)
			{
				m_Detail.Close();
				CheckQuests();
			}
		}
		#endregion
		#region details
		void DetailsClose()
		{

		}
		#endregion
		#endregion
		#region dragging
		Vector2 _Delta = Vector2.zero;

		public void BeginDrag(EventSystem.BaseEventData data)
		{
			_Delta = Vector2.zero;
		}

		public void Drag(EventSystem.BaseEventData data)
		{
			EventSystem.PointerEventData eventData = data as EventSystem.PointerEventData;
			_Delta += eventData.delta;

			// 2500 is 50 squared, so once the drag has moved more than 50 units in total, the
			// details close.
			if (Vector2.SqrMagnitude(_Delta) > 2500)
			{
				m_Detail.Close();
			}
		}
		#endregion
		#region global update
		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed() { return isInitialized() && m_Visible; }

		List<UI.QuestInfoButton> m_ArrowsToClear = new List<UI.QuestInfoButton>();

		public virtual void UpdateObject(float time)
		{
			if (m_Arrows.Count > 0)
			{
				foreach (var arrPair in m_Arrows)
				{
					// Arrows whose animation has ended are collected and released after the loop,
					// since m_Arrows cannot change while it is being enumerated.
					if (arrPair.Value.AnimType == GUIArrow.AnimationType.None)
					{
						m_ArrowsToClear.Add(arrPair.Key);
					}
					else if (arrPair.Value.isUpdateAllowed())
					{
						arrPair.Value.UpdateObject(time);
					}
				}

				ReturnTimedArrows();
			}

			m_Detail.UpdateObject(time);
		}

		private void ReturnTimedArrows()
		{
			for (int i = 0; i < m_ArrowsToClear.Count; i++)
			{
				ReturnArrow(m_ArrowsToClear[i]);
				if (m_Arrows.ContainsKey(m_ArrowsToClear[i]))
					m_Arrows.Remove(m_ArrowsToClear[i]);
			}

			m_ArrowsToClear.Clear();
		}
		#endregion

		bool m_Hidden = true;

		public void ForceHide()
		{
			Hide(true);
		}

		void Hide(bool hide)
		{
			// Repeated calls with the same state do nothing; m_Hidden starts true, so the first
			// Show runs the activation.
			if (m_Hidden == hide)
			{
				return;
			}

			m_Hidden = hide;
			if (m_Hidden)
			{
				m_Detail.ForceHide();
				for (int i = m_MarkedForKill.Count - 1; i >= 0; i--)
				{
					ReturnQuestButton(m_MarkedForKill[i]);
				}

				m_MarkedForKill.Clear();

				foreach (var questPair in m_QuestInfos)
				{
					ReturnQuestButton(questPair.Value);
				}

				m_QuestInfos.Clear();

				// ReturnArrow only releases each arrow, so the dictionary is cleared afterwards.
				foreach (var arrowPair in m_Arrows)
				{
					ReturnArrow(arrowPair.Key);
				}

				m_Arrows.Clear();
			}

			gameObject.SetActive(!m_Hidden);
		}

		void OnDisable()
		{
			// m_Visible gates isUpdateAllowed, and OnEnable sets it back to true.
			m_Visible = false;
		}

		void GameManagerDestroy()
		{
			m_PlayerQuests = null;
		}
	}
}
