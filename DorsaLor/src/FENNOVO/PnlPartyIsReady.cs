/*
 * Shows a pre-arena button when another party member has queued but the local player has not. An
 * instance reload turns the button into a server-reboot display. Start subscribes to localization,
 * scene-init, reload, game-manager-destroy and party join, leave, offline and update events. The
 * party events and scene init rerun CheckPartyMembers. The panel persists across scenes and moves
 * between windows through SetParent. While PType is ServerReboot, party checks are skipped until
 * GameManagerDestroy resets it to Party.
 */
using UnityEngine;
using UnityEngine.UI;
using FENNOVO;
using System.Collections.Generic;
using DorsaLor.Info;
using DorsaLor.Network;

namespace FENNOVO
{
	public class PnlPartyIsReady : MonoBehaviour, IAttachable, IUpdateble, ILocalizable
	{

		public RectTransform m_RTransform;

		private ICanParentScale m_Parent;

		public PreArenaButton m_BtnPreArena;


		private bool m_Started = false;
		private bool m_Visible = false;

		/// <summary>
		/// Kept as a field and refilled from the member list on every check.
		/// </summary>
		private List<PartyMember>.Enumerator	m_Iter;
		private bool m_Hidden = true;
		private PanelType m_PType;

		public enum PanelType{

			Party,
			ServerReboot
		}

		private PanelType PType
		{
			get{ return m_PType;}
			set{ m_PType = value;}
		}

		private void Awake()
		{
			DontDestroyOnLoad( gameObject );
		}

		void Start ()
		{
			GUIManager.m_Instance.SubscribeToLocalChange(this);
			GUIEventManager.m_OnSceneLoadPlayerInitClbck += FirstScenePlayerInit;
			GUIEventManager.m_OnInstanceReloadCallBack += InstanceReload;
			GUIEventManager.AddGameManagerDestroyListener( GameManagerDestroy );
			GUIEventManager.AddPartyJoinListener (PartyJoin);
			GUIEventManager.AddPartyLeaveListener (PartyLeave);
			GUIEventManager.AddPartyOfflineListener (PartyOffline);
			GUIEventManager.AddUpdateCharPartyInfoListener (PartyUpdate);
			Localize ();
			m_Started = true;
		}

		public void Localize()
		{
			m_BtnPreArena.Localize ();
		}


		private bool FirstScenePlayerInit()
		{
			// Returns false without checking while the game manager, its player or the planet GUI
			// is not ready.
			if (GUIManager.m_MyGameManager == null ||
				GUIManager.m_MyGameManager.m_MyPlayer == null ||
				!GUIManager.CanUpdateMyPlanetGUI ())
				return false;
		
			CheckPartyMembers ();

			return true;
		}



		void OnEnable()
		{
			m_Visible = true;
			CheckPartyMembers ();

			// Outside party mode, the button is shown again whenever the panel is re-enabled.
			if (!AllowPartyCheck ()) {
				m_BtnPreArena.Hide (false);
			}
		}

		#region IUpdateble implementation
		public virtual bool isInitialized()
		{
			return m_Started;
		}

		public virtual bool isUpdateAllowed()
		{
			return isInitialized() && m_Visible;
		}

		public virtual void UpdateObject( float time )
		{
			m_BtnPreArena.UpdateObject (time);
		}
		#endregion

		void InstanceReload(int inSeconds)
		{
			PType = PanelType.ServerReboot;
			SetButtonForInstanceReload (inSeconds);
		}

		/// <summary>
		/// Passes the panel type and the seconds value to the button as an object array.
		/// </summary>
		void SetButtonForInstanceReload( int inSeconds)
		{
			m_BtnPreArena.Hide (false);
			m_BtnPreArena.GiveData (new object[] { PType, inSeconds });
		}

		void PartyJoin( OnPartyJoinedEventArgs args )
		{
			CheckPartyMembers ();
		}

		void PartyLeave( OnLeavePartyArgs args )
		{
			CheckPartyMembers();
		}

		void PartyUpdate( OnUpdatePartyMemberInfoArgs args )
		{
			CheckPartyMembers();
		}

		void PartyOffline( OnOfflinePartyArgs args )
		{
			CheckPartyMembers();
		}

		void CheckPartyMembers()
		{
			// Skips checks in reboot mode, so party results cannot overwrite the reboot button,
			// and while the panel itself is hidden.
			if (!AllowPartyCheck ())
				return;
			if (m_Hidden)
				return;

			// The member scan below runs only when the game mode, the current window and party
			// membership all allow it.
			if (NotAllowedInGameModes () || NotAllowedInWindows () || !DoIHaveParty ()) {
				m_BtnPreArena.Hide (true);
				return;
			}
			PartyInfo partyInfo = GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo ();

			bool partyIsReady = false;
			bool memberIsReady = false;

			PartyMember member = null;

			// For the local player it records whether they are queued; for everyone else it sets
			// partyIsReady as soon as one of them is queued.
			m_Iter = partyInfo.GetMembers ().GetEnumerator ();
			while (m_Iter.MoveNext ()) {
				member = m_Iter.Current;

				if (string.Equals (m_Iter.Current.GetPlayerId (), GUIManager.m_MyGameManager.m_LandLord.PlayerId)) {
					memberIsReady = RequestManager.IsInQueue (member.GetQueueState ());

				} else {
					if (RequestManager.IsInQueue (member.GetQueueState ()) && !partyIsReady) {

						partyIsReady = true;
					}
				}
			}

			bool hide = !partyIsReady ||  memberIsReady;

			m_BtnPreArena.Hide (hide);

			if (!hide) {
				m_BtnPreArena.GiveData (new object[] { PType, 0 });
			}

		}

		/// <summary>
		/// In these windows the button is always hidden, including the PreArena window itself.
		/// </summary>
		private bool NotAllowedInWindows()
		{
			switch (m_Parent.GetWinType()) {
				case GUICanvasWindow.WindowType.Authorization:
					case GUICanvasWindow.WindowType.Conflict:
					case GUICanvasWindow.WindowType.Generic:
					case GUICanvasWindow.WindowType.DoubleGeneric:
					case GUICanvasWindow.WindowType.UseCrystals:
					case GUICanvasWindow.WindowType.BuyChest:
					case GUICanvasWindow.WindowType.PromoCode:
					case GUICanvasWindow.WindowType.ReceiveChest:
					case GUICanvasWindow.WindowType.Unknown:
					case GUICanvasWindow.WindowType.ChangeName:
					case GUICanvasWindow.WindowType.Shop:
					case GUICanvasWindow.WindowType.PreArena:
					case GUICanvasWindow.WindowType.Forum:
					case GUICanvasWindow.WindowType.ReceiveScrollChest:
					case GUICanvasWindow.WindowType.InputBox:
						return true;
				default:
					return false;
				}
		}

		private bool DoIHaveParty()
		{
			return GUIManager.m_MyGameManager != null && GUIManager.m_MyGameManager.m_LandLord != null &&
				GUIManager.m_MyGameManager.m_LandLord.GetPartyInfo().HasParty(true);
		}

		private bool NotAllowedInGameModes()
		{

			// Also counts as disallowed when there is no landlord, which stops the check before
			// the party lookup.
			return !GUIManager.CanUpdateMyPeacefulPlanetGUI() || GUIManager.m_MyGameManager.m_LandLord == null;
		}

		private bool AllowPartyCheck(){
			return m_PType != PanelType.ServerReboot;
		}

		#region IAttachable implementation
		public void SetParent(ICanParentScale parent)
		{
			// Deregisters only when the parent actually changes; setting the same parent again
			// still calls AddAttachable.
			if(	m_Parent != parent && m_Parent!=null)
			{
				m_Parent.RemoveAttachable (this);
			}

			m_Parent = parent;

			m_Parent.AddAttachable (this);

			m_RTransform.SetParent(m_Parent.GetRTransform(), false);
			// As the last sibling, the panel draws on top of the parent's other children.
			m_RTransform.SetAsLastSibling ();

			Hide (false);
		}
		#endregion

		private bool NotAllowedWindowForPanel()
		{

			switch (m_Parent.GetWinType()) {
				case GUICanvasWindow.WindowType.Generic:
				case GUICanvasWindow.WindowType.DoubleGeneric:
					return true;
			default:
				return false;
			}
		}

		#region IHideable implementation
		/// <summary>
		/// m_Hidden is updated before SetActive, so the OnEnable that activation triggers already
		/// sees the panel as shown when it runs CheckPartyMembers.
		/// </summary>
		private void Hide(bool hide, bool animate = false)
		{
			if(m_Hidden == hide)
				return;
		
			m_Hidden = hide;

			if (m_Hidden) {
				m_BtnPreArena.Hide( true);

			}

			gameObject.SetActive (!hide);
		
		}

		public void ForceHide( ICanParentScale parent )
		{
			if(m_Parent != parent)
				return;

			Hide (true); 
		}
		#endregion

		void OnDisable()
		{
			m_Visible = false;
		}

		protected void OnDestroy()
		{
			GUIEventManager.RemoveGameManagerDestroyListener( GameManagerDestroy );
		}
	
		/// <summary>
		/// When the game manager is destroyed, reboot mode ends and party checks resume.
		/// </summary>
		private void GameManagerDestroy()
		{
			ReturnToPartyState ();
		}

		private void ReturnToPartyState()
		{
			PType = PanelType.Party;
		}
	}


}
