/*
 * Handles registration in a tournament: the window reads an email, maps the stored region prefix
 * to a region name and sends a request built from URL. The JSON reply's error field picks either
 * the registered panel or a localized error message. Assigning State drives the UI: InProgress
 * shows the wait indicator and leaves the panels as they are, while the other states activate the
 * panel whose index equals the enum value.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using static DorsaLor.Network.Utils;
using SimpleJSONExt;
using DorsaLor.Scripts;

namespace FENNOVO{
	public class GUITournamentRegistration : GUICanvasWindow {

		/// <summary>
		/// Format slots: {0} region name, {1} escaped email, {2} player id.
		/// </summary>
		public static string URL="https://tournament.example/wp-json/tournament/reg?region={0}&email={1}&playerid={2}";

		public  CommonButton m_BtnEscape;
		public Text m_Header;
		public Text m_Text;
		public Text m_PrizeFund;
		public Text m_EnterEmail;
		public TextButton m_TextButton;
		public InputField m_FldMail;
		/// <summary>
		/// Indexed by WindowState: 0 is Default and 2 is Registered. SetUIState never activates
		/// index 1 because InProgress returns early.
		/// </summary>
		public GameObject [] m_StatePanels;
		public Text m_RegisteredText;

	    enum WindowState
	    {
	        Default,
	        InProgress,
	        Registered
	    }

		private WindowState m_State = WindowState.Default;

		private WindowState State {
			get { return m_State; }
			// Every assignment updates the UI, even when the value is unchanged.
			set { m_State = value; SetUIState();}
		}

		private void SetUIState()
		{
			GUIManager.m_Instance.SwitchWait (State == WindowState.InProgress);//SHOW PROGRESS CIRCLE
			if (State == WindowState.InProgress)
				return; // KEEP CURRENT STATE
			for (int i = 0; i < m_StatePanels.Length; i++) 
				m_StatePanels [i].SetActive (i == (int)State);
			if (State == WindowState.Default) {
				// RELOAD MAIL BECAUSE IT COULD EMPTY AFTER THE ACTION
				m_FldMail.text =GetMail();
			}
		}

		protected override void Awake () {
	        
			m_WType = WindowType.TournamentRegistration;

			base.Awake ();

			m_BtnEscape.m_OnBtnClickClbck+=OnBtnExit;
			m_TextButton.m_OnBtnClickClbck += SendData;
			m_FldMail.text =GetMail();
		}

		public override void Localize(){


			m_TextButton.SetText (LocalizationManager.GetLocalization ("win_tr_sub"));
			m_EnterEmail.text=LocalizationManager.GetLocalization ("win_tr_ee");
			m_Text.text=LocalizationManager.GetLocalization ("win_tr_txt");
			m_Header.text=LocalizationManager.GetLocalization ("win_tr_h");
			m_PrizeFund.text=LocalizationManager.GetLocalization ("win_tr_pf");
			m_RegisteredText.text = LocalizationManager.GetLocalization ("win_tr_r");
		}

		string GetMail(){

			return PlayerPrefsHelper.GetMail ();

		}

		void SendData(ComplexButton cbtn)
		{
			// The send runs only if GUIManager's ButtonClick callback passes true.
			GUIManager.m_Instance.ButtonClick ((bool allow)=>{
				if(allow){
					SendData ();
				}
			});
		}

		void SendData()
		{
			// An empty email sends nothing and shows no message.
			if (string.IsNullOrEmpty (m_FldMail.text)) {
				return;
			}
			string playerID=GUIManager.m_MyGameManager.m_LandLord.PlayerId;
			string reg=null;
			// Only these two prefixes map to a region; any other prefix returns without sending.
			switch (PlayerPrefsHelper.GetRegionPrefix ()) {
			case "eu-west":
				reg="Europe"; // EUROPE
				break;
			case "us-central":
				reg="America"; // AMERICA
				break;
			default:
				reg=string.Empty; // unknown
				break;
			}
			if (string.IsNullOrEmpty (reg)) {
				return; // UNKNOWN REGION
			}

			StartCoroutine (RegisterInTournament (CreateURL (reg, m_FldMail.text, playerID)));
		}
		protected void OnBtnExit(ComplexButton button)
		{
			GUIManager.m_Instance.ButtonClick ((bool allow)=>{
				if(allow){
					CloseAndOpenPrev(true);
				}
			});
		}

		string CreateURL(string reg,string mail,string id){
			// The email is URI-escaped, so characters such as '@' and '+' become percent codes; an
			// empty email is passed unchanged.
			return string.Format (URL, reg, string.IsNullOrEmpty (mail) ? mail : System.Uri.EscapeDataString (mail), id);

		}


		void ShowMessage(int error){
			// The error code picks the localization key, so code 3 reads "win_tr_er_3". Going back
			// to Default also reloads the stored email.
			GUIEventManager.OnMessageShow(LocalizationManager.GetLocalization("win_tr_er_"+error), GUICanvasMessage.Kind.Error);
			State = WindowState.Default;
		}


	    IEnumerator RegisterInTournament(string url)
	    {
	        Request req = new Request (url);
	        State = WindowState.InProgress;

	        req.Send ();

	        // Polls once per end of frame until the request finishes.
	        while (!req.IsDone)
	            yield return PrefabManager.Coroutine_WaitForEndOfFrame;

	        if (!req.IsOk)
	            ShowMessage (1);
            else {
			JSONClass message = (JSONClass)req.Data.AsJson ();

			if (message == null) {
				ShowMessage(1);
			} else if (message.ContainsKey ("error")) {
				// An error value of 0 means registration succeeded; any other value is shown as
				// that error's message.
				var errorNum = message ["error"].AsInt;
				if (errorNum == 0) {
					State = WindowState.Registered;
				} else {
					ShowMessage (errorNum);
				}
			} else {
				ShowMessage (1);
			}
		}

		// Reached on every path, after the state has been set.
		req.Dispose ();

	    }



	}
}
