/*
 * Runs the pre-game account flow as a persistent MonoBehaviour. It waits for game readiness,
 * authenticates with stored credentials, loads the character list, registers or binds social
 * accounts and finally sends a character to a planet instance. Requests go out through the ISender
 * that Awake adds to the same GameObject, and every response comes back to OnApiResponse. That
 * handler switches on the command and moves the client through SetUserState, whose side effects
 * lock or unlock the window and fire UI events through the ApiSubscriptions delegate struct. Awake
 * must run before InitAwake or any request, because it creates the subscriptions and the sender.
 * The static player, the m_SocialOk flag and the pending-conflict triple are shared across these
 * steps.
 */
namespace DorsaLor.Network.API
{
	using Facebook.Unity;
	using GameCenter;
	using SimpleJSONExt;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.SceneManagement;
	using DorsaLor.Scripts;
	using RequestType = DorsaLor.Network.API.API.RequestType;

	public class APIClient : MonoBehaviour, IAPIClient
	{
		public const string APILoginScene = "APILogin";

		/// <summary>
		/// Stays null until a successful CHARACTERS response builds it. GoToPlanet, GetCharacter,
		/// DeleteCharacter, CreateNewCharacter, MergeChars and the merge path all dereference it,
		/// so they need that response first. Because the field is static, its value outlives any
		/// single component instance.
		/// </summary>
		private static Player m_Player = null;
		private ISender m_Sender = null;
		private TestApiGuiSubscriber m_TestSubscriber = null;

		private ApiSubscriptions m_Subscriptions;
		/// <summary>
		/// Id of a character to re-enter with. When it is non-null, InitAwake skips the update and
		/// asset checks and goes straight to ConnectToLobby. InitGUI then sends this character to a
		/// planet instead of the remembered last one and clears the value.
		/// </summary>
		private string m_UseLobbyToReconnectWithChar = null;
		/// <summary>
		/// Set to true after a social registration, bind, unbind or resolve succeeds.
		/// TryToShowSocialBound and TryToShowSocialUnbound show their "Done" message only while it
		/// is true and reset it, so each success produces at most one message. PreMerge also reads
		/// it to decide whether to show that message before merging.
		/// </summary>
		private bool m_SocialOk = false;

		/// <summary>
		/// Conflict data stored by AlreadyBound just before it enters the AlreadyBound state. That
		/// state hands the three objects to OnOpenConflict and then nulls all three, so they live
		/// only for that one transition.
		/// </summary>
		private JSONClass m_Current;
		private JSONClass m_Connected;
		private JSONClass m_Bind;

		public APIClient() { }

		public static void SwitchToPreRelease()
		{
			APIClientSender.SwitchToPreRelease();
		}

		/// <summary>
		/// Combines the caller's handlers into the field's own struct. Calling it on the field
		/// changes the stored value and does not act on a copy, so repeated calls accumulate
		/// handlers.
		/// </summary>
		public void Subscribe(ApiSubscriptions subs)
		{
			m_Subscriptions.Subscribe(subs);
		}

		public string UseLobbyToReconnectWithChar
		{
			get { return m_UseLobbyToReconnectWithChar; }
			set { m_UseLobbyToReconnectWithChar = value; }
		}
		public static IAPIClient Instance { get; private set; }

		private void Awake()
		{
			// Keeps the client, its sender and its subscriptions alive across scene loads, so
			// responses still arrive after the active scene changes.
			DontDestroyOnLoad(gameObject);

			Instance = this;

			// Subscriptions must exist before FireEvent is used anywhere. InitAwake and every
			// request path fire events through this field.
			m_Subscriptions = new ApiSubscriptions();

			m_TestSubscriber = new TestApiGuiSubscriber();
			m_TestSubscriber.Init();

			// The sender is added as a component and then fetched back through the ISender
			// interface. Every later request, resend and connection close goes through it.
			gameObject.AddComponent<APIClientSender>();
			m_Sender = gameObject.GetComponent<APIClientSender>();

			// Routes every response from the sender into OnApiResponse, which is the single
			// dispatcher for all request types.
			var subs = new APIClientSender.Subscriptions();
			subs.OnApiResponse += OnApiResponse;
			m_Sender.Subscribe(subs);
		}


		public void InitAwake()
		{
			// None has no case in SetUserState, so this call has no side effects.
			SetUserState(UserState.None);

			UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// With no pending reconnect character, the full chain runs: Init, then
			// CheckMainAssetsVersions, then PrepareFirstPrefabs, then ConnectToLobby. With a
			// pending character, lobby connection starts at once.
			if (m_UseLobbyToReconnectWithChar == null)
			{
				Init();
			}
			else
			{
				ConnectToLobby();
			}

			// Signs in again silently when the GameCenter prompt was already shown and succeeded.
			// A null callback is allowed because InitGameCenter checks for it.
			if (GameCenter.Instance.WasShown() && GameCenter.Instance.WasShownWithSuccess())
			{
				InitGameCenter(null);
			}
		}

		private void CloseConnections()
		{
			// The sender is only null before Awake has run, so this guard covers calls made that
			// early.
			if (m_Sender != null)
			{
				m_Sender.CloseConnections();
			}
		}

		private void ConnectToLobby()
		{
			Debug.Log("ConnectToLobby");
			// Shows loader text, starts the sender's connection and then enters Init. Init either
			// authenticates the stored login or takes the new-hero path.
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowLoaderMessage, "Connecting to the server"));

			m_Sender.Init();

			SetUserState(UserState.Init);
		}

		/// <summary>
		/// One stage of the startup chain. If the game helper already reports ready, the next stage
		/// runs now. Otherwise the next stage is registered as a ready-callback, and a progress
		/// listener relays percentages as loader text.
		/// </summary>
		private void CheckMainAssetsVersions()
		{
			PrefabManager.CheckMainAssetsVersions();
			if (GameHelper.m_Instance.IsGameReady())
			{
				PrepareFirstPrefabs();
			}
			else
			{
				// Shows 0% right away so the loader has text before the first progress callback
				// arrives.
				DownloadNewAssetsMessage(0);
				GameHelper.m_Instance.AddProgressListener(DownloadNewAssetsMessage);
				GameHelper.m_Instance.AddCallbackWhenGameIsReady(PrepareFirstPrefabs);
			}
		}

		/// <summary>
		/// Same ready-or-wait pattern as the previous stage. ConnectToLobby is the final stage of
		/// the chain.
		/// </summary>
		private void PrepareFirstPrefabs()
		{
			PrefabManager.InitFirstPrefabs();
			if (GameHelper.m_Instance.IsGameReady())
			{
				ConnectToLobby();
			}
			else
			{
				PreparingTheGameMessage(0);
				GameHelper.m_Instance.AddProgressListener(PreparingTheGameMessage);
				GameHelper.m_Instance.AddCallbackWhenGameIsReady(ConnectToLobby);
			}
		}

		/// <summary>
		/// Formats a progress percentage as loader text, for example 42 becomes "Downloading new
		/// assets: 42%".
		/// </summary>
		private void DownloadNewAssetsMessage(int percent)
		{
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowLoaderMessage, "Downloading new assets: " + percent + "%"));
		}

		private void PreparingTheGameMessage(int percent)
		{
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowLoaderMessage, "Preparing the game: " + percent + "%"));
		}

		private void Init()
		{
			// An update check is requested only when network preparation fails and the active
			// scene is the APILogin scene. The chain then continues either way.
			if (!BaseNetwork.PrepareNetwork())
			{
				if (APILoginScene.Equals(SceneManager.GetActiveScene().name))
				{
					Debug.LogError("!!!!! Check updates ");
					GameHelper.m_Instance.CheckForUpdates();
				}
			}

			if (GameHelper.m_Instance.IsGameReady())
			{
				CheckMainAssetsVersions();
			}
			else
			{
				CheckForUpdateMessage(0);
				GameHelper.m_Instance.AddProgressListener(CheckForUpdateMessage);
				GameHelper.m_Instance.AddCallbackWhenGameIsReady(CheckMainAssetsVersions);
			}
		}

		private void CheckForUpdateMessage(int percent)
		{
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowLoaderMessage, "Checking for the updates: " + percent + "%"));
		}

		/// <summary>
		/// The response is handled in the GO_TO_PLANET branch of OnApiResponse. The request is sent
		/// under the current player's login, so m_Player must already be set.
		/// </summary>
		public void GoToPlanet(string charId, Request.ApiResponseCallBack callBack = null)
		{
			SetUserState(UserState.GoingToPlanet);

			var data = new JSONClass();
			data["charId"] = charId;

			m_Sender.SendRequest(RequestType.GO_TO_PLANET, data, m_Player.GetLogin(), callBack);
		}

		public Player GetPlayer()
		{
			return m_Player;
		}

		private string GetLogin()
		{
			return PlayerPrefsHelper.GetLogin();
		}

		/// <summary>
		/// Credentials live in player prefs through PlayerPrefsHelper. GetLogin and GetPassword
		/// read them back on every call, so a change is visible to the next request at once.
		/// </summary>
		public void SetLogin(string login)
		{
			PlayerPrefsHelper.SetLogin(login);
		}

		private string GetPassword()
		{
			return PlayerPrefsHelper.GetPassword();
		}

		public void SetPassword(string pas)
		{
			PlayerPrefsHelper.SetPassword(pas);
		}

		/// <summary>
		/// Initializes GameCenter and signs in. The optional callback receives the sign-in result.
		/// </summary>
		private void InitGameCenter(UnityAction<bool> cb)
		{
			GameCenter.Instance.Init().SignIn(success => {
				if (cb != null)
				{
					cb(success);
				}
			});
		}

		/// <summary>
		/// Applies the side effects of entering a state. No field records the current state, so the
		/// only effect of a call is what its case does. States that start a request lock the
		/// window, and the matching result states unlock it. Several cases chain by calling this
		/// method again: NoSuchPlayer, Merged and ResolveConnected all re-enter Init.
		/// </summary>
		public void SetUserState(UserState state)
		{
			switch (state)
			{
				case UserState.Init:
					LockWindow(false);

					// Init acts only outside a running game. With no stored login it takes the
					// new-hero path and shows the GUI once the game is ready. Otherwise
					// AuthenticatePlayer leads through OnAuthCommon to GetCharacters.
					if (GameManager.GetGameManager() == null)
					{
						string login = GetLogin();
						if (string.IsNullOrEmpty(login))
						{
							SetUserState(UserState.CreateNewHero);

							StartCoroutine(ShowWindowWhenGameIsReady());
						}
						else
						{
							AuthenticatePlayer(login);
						}
					}

					break;
				case UserState.CreateNewHero:
					break;

				case UserState.NoSuchPlayer:
					SetUserState(UserState.Init);
					break;

				case UserState.PreMerge:
					// After a successful social bind, the "bound" message is shown first, and its
					// OK action runs ResolveMerge. Otherwise the merge check runs directly.
					if (m_SocialOk)
					{
						TryToShowSocialBound(ResolveMerge);
					}
					else
					{
						ResolveMerge();
					}
					break;
				case UserState.AutoMergeChar:
					// With zero or one character, the merge starts immediately. With more, the
					// starter window is shown and its action starts the merge. StartAutoMerge
					// sends "-1" when the list is empty.
					if (m_Player.GetCharacters().Count <= 1)
					{
						StartAutoMerge();
					}
					else
					{
						m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
						    StartAutoMerge,
						    ApiSubscriptions.ApiEventType.OnShowWinStarter, true));
					}
					break;
				case UserState.MergingChars:
					LockWindow(true);
					break;


				case UserState.Transfering:
					LockWindow(true);
					break;
				case UserState.Merged:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));

					SetUserState(UserState.Init);

					break;
				case UserState.MergeFailed:
					LockWindow(false);
					break;

				case UserState.Binding:
					LockWindow(true);
					break;

				case UserState.Unbinding:
					LockWindow(true);
					break;

				case UserState.Bound:
					LockWindow(false);

					TryToShowSocialBound();
					break;

				case UserState.BindingFailed:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
						null, ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "Binding failed", false));

					break;

				case UserState.Unbound:
					LockWindow(false);

					TryToShowSocialUnbound();
					break;

				case UserState.UnboundFiled:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
						null, ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "Unbinding failed", false));

					break;

				case UserState.AlreadyBound:
					LockWindow(false);

					// The conflict window receives connected, current and bind in that order. All
					// three are then cleared, so one AlreadyBound call produces exactly one
					// conflict event.
					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(
						ApiSubscriptions.ApiEventType.OnOpenConflict, m_Connected, m_Current, m_Bind));
					
					m_Connected = null;
					m_Current = null;
					m_Bind = null;

					break;

				case UserState.Registration:
					LockWindow(true);
					break;
				case UserState.Migration:
					LockWindow(true);
					break;
				case UserState.Registered:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnCloseAllWindows));
					
					// REGISTER has just stored the new login and password, so this authenticates
					// the new account.
					AuthenticatePlayer(GetLogin());
					break;
				case UserState.RegistrationFailed:
					LockWindow(false);

					// The OK action returns to CreateNewHero, which has no side effects. The UI
					// can then offer registration again.
					m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(() =>
					{
						SetUserState(UserState.CreateNewHero);
					}, ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "Registration failed", false));

					break;

				case UserState.Authentication:
					break;
				case UserState.Authenticated:
					break;
				case UserState.Authorized:
					
					// Inside a running game this state does nothing. Outside, it shows the GUI
					// once the game is ready and identifies the player to analytics as the region
					// prefix followed by the login.
					if (GameManager.GetGameManager() == null)
					{
						StartCoroutine(ShowWindowWhenGameIsReady());

						AnalyticsEvents.IdentityPlayer(PlayerPrefsHelper.GetRegionPrefix() + GetLogin(), null);
					}

					break;
				case UserState.NewHeroCreation:
					break;
				case UserState.CharRemoving:
					break;
				case UserState.GoingToPlanet:
					break;

				case UserState.Resolving:
					LockWindow(true);
					break;

				case UserState.ResolveFail:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnResolveSocConflict, false));

					break;

				// The RESOLVE branch has just replaced the stored login and password with the kept
				// account. In the lobby, Init re-authenticates as that account. In a running game,
				// OnGoToLobby is fired instead.
				case UserState.ResolveConnected:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnResolveSocConflict, true));

					SetSocial(true);

					if(GameManager.GetGameManager() == null)
                    {
						m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));
						SetUserState(UserState.Init);
					}
					else
					{

						m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnGoToLobby));
					}

					break;

				// The current account was kept. SetSocial(true) comes first so that
				// TryToShowSocialBound actually shows its message.
				case UserState.ResolveCurrent:
					LockWindow(false);

					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnResolveSocConflict, true));

					SetSocial(true);

					TryToShowSocialBound();
					break;
			}
		}


		/// <summary>
		/// Single handler for every response. Failures are screened first. A failure with no data
		/// offers a reconnect that resends the last request. auth_error or no_token
		/// re-authenticates and then resends. no_such_player restarts Init. Any other failure falls
		/// through to the per-command branch with Ok false.
		/// </summary>
		public void OnApiResponse(ApiResponse response)
		{
			if (!response.Ok)
			{
				if (!response.HasData())
				{
					m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(m_Sender.ResendLast, ApiSubscriptions.ApiEventType.OnConnectionError, "Reconnect to api", response.Command.ToString()));
					return;
				}
				if (response.DataContains("msg"))
				{
					switch ((string)response.GetField("msg"))
					{
						case "auth_error":
						case "no_token":
							AuthenticatePlayer(GetLogin(), new Request.ApiResponseCallBack((authResult) =>
							{
								// The authentication callback receives null when authentication
								// failed with a server message. In that case nothing is resent.
								if (authResult == null) return;
								if (authResult.Ok)
								{
									m_Sender.ResendLast();
								}
							}));
							return;
						case "no_such_player":
							SetUserState(UserState.NoSuchPlayer);
							return;
					}
				}
			}
			// The command string is parsed into RequestType to choose the branch.
			switch (EnumHelper.ParseEnum<RequestType>(response.Command))
			{
				case RequestType.NONE:
					break;
				case RequestType.CHAR:
					// Merges the returned character data into the existing player and unlocks the
					// window.
					m_Player.UpdateChar(response.Data.AsObject);

					LockWindow(false);
					break;
				case RequestType.TRANSFER:

					// Any TRANSFER response that reaches this point restarts the Init flow, which
					// authenticates again with the stored login.
					SetUserState(UserState.Init);

					break;

				case RequestType.CHARACTERS:
					if (response.Ok)
					{
						// Builds a fresh Player from the response. The version comes from "v" and
						// defaults to 1 when it is missing or null. Server characters are then
						// added only if their id is not already in the player's list.
						m_Player = new Player(GetLogin(), (string)response.GetField("name"), (string)response.GetField("__context"),
							response.DataContains("v") && response.GetField("v") != null ? response.GetField("v").AsInt : 1);
						var cliChars = m_Player.GetCharacters();
						var chars = response.GetField("characters").AsArray;
						for (int i = 0; i < chars.Count; i++)
						{
							if (!cliChars.Any(ch => ch.Id.Equals((string)chars[i]["id"])))
							{
								cliChars.Add(new Character(chars[i].AsObject, false));
							}
						}
						// The server's "current" character is kept only if it is one of the
						// player's characters. For example, if the current id is "x" and no
						// character has id "x", LastPlayer becomes empty and the remembered id is
						// left unchanged.
						if (response.DataContains("current"))
						{
							m_Player.LastPlayer = (string)response.GetField("current");
							if (!cliChars.Any(character => character.Id.Equals(m_Player.LastPlayer)))
							{
								m_Player.LastPlayer = string.Empty;
							}
							else
							{
								SetUseLastPlayer(m_Player.LastPlayer);
							}
						}
						else
						{
							m_Player.LastPlayer = string.Empty;
						}

						var region = PlayerPrefsHelper.GetRegionPrefix();
						// Accounts in the brazil and asia-south regions go straight to Authorized,
						// where InitGUI shows the region shutdown. Elsewhere, version 1 accounts
						// go through PreMerge. Accounts with no characters get a default
						// character, and the rest are authorized.
						if (string.Equals(region, "brazil") || string.Equals(region, "asia-south"))
						{
							SetUserState(UserState.Authorized);
						}
						else
						{
							if (m_Player.GetVersion() == 1)
							{
								SetUserState(UserState.PreMerge);
							}
							else
							{
								if (cliChars.Count == 0)
								{
									CreateDeffaultCharacter();
								}
								else
								{
									SetUserState(UserState.Authorized);
								}
							}
						}
					}
					else
					{
						string msg = (string)response.GetField("msg");
						Debug.LogError(">> message " + msg);
						switch (msg)
						{
							// The account has moved to another region. If id, pas and region are
							// all present, the old region's account data is cleared and the new
							// region and credentials are stored. The sender is then reconnected
							// and Init runs again. If any of them is missing, a retry dialog calls
							// GetCharacters again.
							case "err_transfer":
								var id = (string)response.GetField("id");
								var pas = (string)response.GetField("pas");
								var region = (string)response.GetField("region");

								if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(pas) && !string.IsNullOrEmpty(region))
								{
									PlayerPrefsHelper.ClearAccountInfo(PlayerPrefsHelper.GetRegionPrefix());
									PlayerPrefsHelper.SetRegionPrefix(region);
									SetLogin(id);
									SetPassword(pas);
									PlayerPrefsHelper.ClearCurrentChar();
									PlayerPrefsHelper.DeleteUseLastPlayer();

									m_Sender.Init();

									SetUserState(UserState.Init);
								}
								else
								{
									string msgsErr = LocalizationManager.GetLocalization("w_at_rf");

									m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(() =>
									{
										GetCharacters(GetLogin());
									}, ApiSubscriptions.ApiEventType.OnRetryTransferMessage,
										LocalizationManager.GetLocalization("win_error"), msgsErr));
								}

								break;
						}
					}

					break;
				case RequestType.MIGRATION:
					if (response.Ok)
					{
						// A successful migration clears the "asia" account data, switches the
						// region to "eu-west" and stores the new credentials. It then closes all
						// windows and restarts Init. A failure shows a localized message formatted
						// with the returned id.
						PlayerPrefsHelper.ClearAccountInfo("asia");
						PlayerPrefsHelper.SetRegionPrefix("eu-west");
						SetLogin((string)response.GetField("id"));
						SetPassword((string)response.GetField("pas"));
						PlayerPrefsHelper.ClearCurrentChar();
						PlayerPrefsHelper.DeleteUseLastPlayer();

						m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnCloseAllWindows));
						
						SetUserState(UserState.Init);
					}
					else
					{
						string msg = LocalizationManager.FormatLocal("w_at_err", response.GetField("id"));
						m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
						    null, ApiSubscriptions.ApiEventType.OnOkErrorMessage,
						    LocalizationManager.GetLocalization("win_error"), msg));
					}
					break;
				case RequestType.REGISTER:
					if (response.Ok)
					{
						// Credentials are stored before Registered, because Registered
						// authenticates with GetLogin(). Registration analytics use the region
						// prefix followed by the login.
						SetLogin((string)response.GetField("id"));
						SetPassword((string)response.GetField("pas"));

						SetUserState(UserState.Registered);

						AnalyticsEvents.RegistrationComplete(PlayerPrefsHelper.GetRegionPrefix() + GetLogin());
					}
					else
					{
						// Only these four messages lead to RegistrationFailed. Any other failure
						// message is just logged.
						switch ((string)response.GetField("msg"))
						{
							case "gpg_error":
							case "fb_error":
							case "fb_token_error":
							case "incorrect_password":
								SetUserState(UserState.RegistrationFailed);
								break;
							default:
								Debug.LogError("OnApiResponse: REGISTER => should have never happened (ಠ_ಠ)");
								break;
						}
					}
					break;
				case RequestType.CREATE_CHAR:
					if (response.Ok)
					{
						// Records the new hero type, remembers the new character as the last one
						// and sends it to a planet. ResponseForGUI unlocks the window when that
						// response arrives.
						HeroType type = EnumHelper.ParseEnum<HeroType>((string)response.GetField("herotype"));
						AnalyticsEvents.CreateCharacter(type, 1);
						SetUseLastPlayer((string)response.GetField("charId"));

						GoToPlanet((string)response.GetField("charId"), new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.Before, ResponseForGUI));
					}
					else
					{
						switch ((string)response.GetField("msg"))
						{
							// The character list is refreshed and "No free instance" is shown. The
							// generic error message below is still shown for every failure,
							// including this one.
							case "already_have_this_char_type":
								GetCharacters(GetLogin(), new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.Before, ResponseForGUI));
								m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(null,
									ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "No free instance"));
								break;
						}
						SetErrorMessage((string)response.GetField("msg"));
					}
					break;
				case RequestType.DELETE_CHAR:
					if (response.Ok)
					{
						// A successful delete reloads the character list. A failed delete shows
						// the message and re-enters Authorized, which re-shows the GUI when
						// outside a game.
						GetCharacters(GetLogin());
					}
					else
					{
						SetErrorMessage((string)response.GetField("msg"));
						SetUserState(UserState.Authorized);
					}
					break;
				case RequestType.GO_TO_PLANET:
					if (response.Ok)
					{
						// Hands the instance address, both ports and the instance password to the
						// network layer. The loader is then shown and the API connections are
						// closed before the room connection starts.
						BaseNetwork.m_Instance.SetInstanceInfo(
							((string)response.GetField("ip")),
							response.GetField("port").AsInt,
							response.GetField("wport").AsInt,
						    (string)response.GetField("pas"));

						if (GameManager.m_LightSource != null)
						{
							GameManager.m_LightSource.SetActive(true);
						}

						m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));

						CloseConnections();

						// A response with "charId" is a solo entry. Otherwise the first id in the
						// "chars" array is used to connect, which is the party case.
						if (response.DataContains("charId"))
						{
							// just me
							BaseNetwork.m_Instance.ConnectToRoom((string)response.GetField("name"), (string)response.GetField("charId"), true);
							BaseNetwork.m_Instance.SetInstanceId((string)response.GetField("instanceid"));
						}
						else
						{
							// party
							BaseNetwork.m_Instance.ConnectToRoom((string)response.GetField("name"), (string)response.GetField("chars").AsArray[0], true);
							BaseNetwork.m_Instance.SetInstanceId((string)response.GetField("instanceid"));
						}
					}
					else
					{
						string msg = (string)response.GetField("msg");
						switch (msg)
						{
							case "no_free_instance":
									// The OK action retries with the corrected last character from
									// GetUserCorrectLastPlayer.
									m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(() =>
									{
										GoToPlanet(GetUserCorrectLastPlayer());
									}, ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "No free instance"));
								break;
							default:
								Debug.LogError("OnApiResponse: GO_TO_PLANET => should have never happened (ಠ_ಠ), " + msg);
								break;
						}
					}


					break;
				case RequestType.BIND:
					// Only failures are handled here. Success is reported through the callback
					// passed to BindSocial, such as OnFBBinded, OnGCBinded or OnMailBinded.
					if (!response.Ok)
					{
						string msg = (string)response.GetField("msg");
						switch (msg)
						{
							case "incorrect_password":
								m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
								    () => { },

								    ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "Incorrect password"));
								break;
							default:
								Debug.LogError("OnApiResponse: BIND => should have never happened (ಠ_ಠ), " + msg);
								break;
						}
					}
					break;
				case RequestType.UNBIND:
					if (response.Ok)
					{
						// The unbound type comes from the response data. A failure always reports
						// BindType.none as unsuccessful, after any password message.
						JSONClass binded = response.Data;
						if (binded != null)
						{
							string type = (string)binded["type"];
							Debug.LogError("Unbind -> " + type);

							UnbindingResult(EnumHelper.ParseEnum<BindType>(type), true);
						}
					}
					else
					{
						string msg = (string)response.GetField("msg");
						switch (msg)
						{
							case "incorrect_password":
								m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
									() => { },
									ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), "Incorrect password"));
								break;
							default:
								Debug.LogErrorFormat("OnApiResponse: UNBIND => {0}", msg);
								break;
						}
						UnbindingResult(BindType.none, false);
					}
					break;
				case RequestType.RESOLVE:
					if (response.Ok)
					{
						JSONClass binded = response.Data;
						if (binded != null)
						{
							// Marks the resolved platform as bound. If the server returns an id
							// and pas, the stored account is replaced and the flow goes to
							// ResolveConnected. Otherwise the current account was kept, which
							// leads to ResolveCurrent.
							if (binded.ContainsKey("type"))
							{
								string type = (string)binded["type"];
								Debug.LogError("Bind -> " + type);

								switch (EnumHelper.ParseEnum<BindType>(type))
								{
									case BindType.fb:
										IxvotraFB.SetBinded(true);
										break;
									case BindType.gpg:
									case BindType.ios:
										GameCenter.SetBinded(true);
										break;
									case BindType.mail:
										GUIEventManager.OnSocialBindChange();
										break;
								}
							}

							if (binded.ContainsKey("id") && binded.ContainsKey("pas"))
							{
								var id = (string)binded["id"];
								var pas = (string)binded["pas"];

								SetLogin(id);
								SetPassword(pas);
								SetUserState(UserState.ResolveConnected);
							}
							else
							{
								SetUserState(UserState.ResolveCurrent);
							}
						}
					}
					else
					{
						SetUserState(UserState.ResolveFail);
						SetErrorMessage((string)response.GetField("msg"));
					}
					break;

				case RequestType.MERGE_CHARS:
					if (response.Ok)
					{
						// Merged shows the loader and re-enters Init, which authenticates and
						// reloads the now-merged account.
						SetUserState(UserState.Merged);
					}
					else
					{
						SetUserState(UserState.MergeFailed);
						SetErrorMessage((string)response.GetField("msg"));
					}
					break;
				default:
					Debug.LogError("OnApiResponse: should have never happened (ಠ_ಠ)");
					break;
			}
		}

		private void SetErrorMessage(string message)
		{
			// Passing two arguments makes FireEvent call OnOkErrorMessage with its flag set to
			// true.
			m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
				null, ApiSubscriptions.ApiEventType.OnOkErrorMessage, LocalizationManager.GetLocalization("win_error"), message));
		}

		private void SetSocial(bool value)
		{
			m_SocialOk = value;
		}


		/// <summary>
		/// The Facebook bound flag follows the registration result. The REGISTER branch has already
		/// stored the credentials and authenticated, so this only marks the social state and shows
		/// the loader.
		/// </summary>
		private void OnFBRegistered(ApiResponse result)
		{
			IxvotraFB.SetBinded(result.Ok);
			if (!result.Ok)
			{
				return;
			}

			SetSocial(true);

			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));
		}

		public delegate void FBLoginCallback(bool ok);

		private void FBLogin(FBLoginCallback ok)
		{
			// Initializes the Facebook SDK and logs in, then reports whether the SDK says the user
			// is logged in. If initialization fails, it reports false.
			IxvotraFB.GetSharedFB().CallFBInit((successInit) =>
			{
				if (successInit)
				{
					IxvotraFB.GetSharedFB().Login(
						loginResult =>
						{
							bool isLoginSucc = IxvotraFB.GetSharedFB().IsLoggedIn();
							ok(isLoginSucc);
						});
				}
				else
				{
					ok(false);
				}
			});
		}

		private void FBReg()
		{
			// Enters Registration before the SDK calls, so the window stays locked throughout.
			// Every failure path, including a cancelled login, ends in RegistrationFailed, which
			// unlocks the window.
			SetUserState(UserState.Registration);
			IxvotraFB.GetSharedFB().CallFBInit((successInit) =>
			{
				IxvotraFB.SetBinded(false);

				if (successInit)
				{
					IxvotraFB.GetSharedFB().Login(
						loginResult =>
						{
							if (IxvotraFB.GetSharedFB().IsLoggedIn())
							{
								var fbId = IxvotraFB.GetSharedFB().GetUserId();
								var access_token = IxvotraFB.GetSharedFB().GetAccessToken();
								if (fbId != null && access_token != null)
								{
									// The Facebook user id and access token become the bindid and
									// token of the REGISTER request.
									RegisterPlayer(BindType.fb, fbId, access_token, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.Before, OnFBRegistered));
								}
								else
								{
									SetUserState(UserState.RegistrationFailed);
								}
							}
							else
							{
								SetUserState(UserState.RegistrationFailed);
								if (loginResult == null || loginResult.Cancelled)
								{
									Debug.Log("user canceled fb login");
								}
							}
						});
				}
				else
				{
					SetUserState(UserState.RegistrationFailed);
				}
			});
		}

		private void OnFBBinded(ApiResponse result)
		{
			Debug.Log("OnFBBinded result: " + result);
			// Returns on a failure with no data. OnApiResponse turns that case into a
			// connection-error prompt.
			if (!result.Ok && !result.HasData())
			{
				return;
			}

			if (result.Ok)
			{
				BindingResult(BindType.fb, true);
			}
			else
			{
				string msg = (string)result.GetField("msg");

				switch (msg)
				{
					// The Facebook account is tied to a different game account. AlreadyBound
					// receives the same bindid, token and type fields that ResolveConflict sends.
					case "already_bound":
						var fbId = IxvotraFB.GetSharedFB().GetUserId();
						var access_token = IxvotraFB.GetSharedFB().GetAccessToken();
						if (fbId != null && access_token != null)
						{
							AlreadyBound(result.Data, BindType.fb, fbId, access_token);
						}
						else
						{
							BindingResult(BindType.fb, false);
						}
						break;

					case "fb_error":
					case "fb_token_error":
						BindingResult(BindType.fb, false);
						break;

					default:
						Debug.LogError("OnFBBinded: " + msg);
						break;
				}
			}
		}

		/// <summary>
		/// The password is passed in because a conflict needs it as the bind token. A failure with
		/// no data is left to OnApiResponse.
		/// </summary>
		private void OnMailBinded(ApiResponse result, string password)
		{
			Debug.Log("OnMailBinded result: " + result);
			if (!result.Ok && !result.HasData())
			{
				return;
			}

			if (result.Ok)
			{
				BindingResult(BindType.mail, true, (string)result.GetField("mail"));
			}
			else
			{
				string msg = (string)result.GetField("msg");

				switch (msg)
				{
					case "already_bound":
						// On conflict, the mail comes from the "original" object in the response,
						// paired with the password the user entered.
						var mail = (string)result.GetField("original")["mail"];
						if (mail != null)
						{
							AlreadyBound(result.Data, BindType.mail, mail, password);
						}
						else
						{
							BindingResult(BindType.mail, false);
						}
						break;

					case "incorrect_password":
						BindingResult(BindType.mail, false);
						break;

					default:
						Debug.LogError("OnMailBinded: " + msg);
						break;
				}
			}
		}

		private void FBBind()
		{
			// The Facebook bound flag is cleared before the attempt and set again only by
			// BindingResult after a successful bind.
			IxvotraFB.GetSharedFB().CallFBInit((successInit) =>
			{
				IxvotraFB.SetBinded(false);

				if (successInit)
				{
					IxvotraFB.GetSharedFB().Login(
						loginResult =>
						{
							if (IxvotraFB.GetSharedFB().IsLoggedIn())
							{
								var fbId = IxvotraFB.GetSharedFB().GetUserId();
								var access_token = IxvotraFB.GetSharedFB().GetAccessToken();
								if (fbId != null && access_token != null)
								{
									BindSocial(PlayerPrefsHelper.GetLogin(), BindType.fb, fbId, access_token, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.After, OnFBBinded));
								}
								else
								{
									BindingResult(BindType.fb, false);
								}
							}
							else
							{
								// A cancelled login is only logged. BindSocial has not been called
								// yet, so no Binding lock is in place.
								if (loginResult != null && !loginResult.Cancelled)
								{
									BindingResult(BindType.fb, false);
								}
								else
								{
									Debug.Log("user canceled fb login");
								}
							}
						});
				}
				else
				{
					BindingResult(BindType.fb, false);
				}
			});
		}

		public void ShowFBLogin()
		{
			// With no stored login there is no account to bind to, so a new account is registered
			// through Facebook. Otherwise Facebook is bound to the existing account.
			if (string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
			{
				FBReg();
			}
			else
			{
				FBBind();
			}
		}

		public void AlreadyBound(JSONClass data, BindType type, string id, string token)
		{
			// Builds the bind descriptor that the conflict window needs. The server's "current"
			// and "connected" objects are stored next to it until the AlreadyBound state passes
			// all three on.
			JSONClass bind = new JSONClass();
			bind["bindid"] = id;
			bind["token"] = token;
			bind["type"] = type.ToString();

			JSONClass current = (JSONClass)(JSONNode)data["current"];
			JSONClass connected = (JSONClass)(JSONNode)data["connected"];

			m_Current = current;
			m_Connected = connected;
			m_Bind = bind;

			SetUserState(UserState.AlreadyBound);
		}

		private void BindingResult(BindType type, bool success, params string[] pms)
		{
			// SetSocial runs before SetUserState so that the Bound case's TryToShowSocialBound
			// sees true and shows its message.
			SetSocial(success);

			SetUserState(success ? UserState.Bound : UserState.BindingFailed);

			switch (type)
			{
				case BindType.fb:
					IxvotraFB.SetBinded(success);
					break;
				case BindType.gpg:
				case BindType.ios:
					GameCenter.SetBinded(success);
					break;
				case BindType.mail:
					// A stored mail is set only on success with exactly one parameter, the
					// address. Any other call for mail clears the stored mail.
					if (success && pms != null && pms.Length == 1)
					{
						PlayerPrefsHelper.SetMail(pms[0]);
						GUIEventManager.OnSocialBindChange();
					}
					else
					{
						PlayerPrefsHelper.ClearMail();
					}
					break;
			}
		}

		private void UnbindingResult(BindType type, bool success, params string[] pms)
		{
			// As in BindingResult, the flag is set before the state so that Unbound shows its
			// message. Platform flags are cleared only on success.
			SetSocial(success);

			SetUserState(success ? UserState.Unbound : UserState.UnboundFiled);

			switch (type)
			{
				case BindType.fb:
					if (success)
					{
						IxvotraFB.SetBinded(false);
					}
					break;
				case BindType.gpg:
				case BindType.ios:
					if (success)
					{
						GameCenter.SetBinded(false);
					}
					break;
				case BindType.mail:
					if (success)
					{
						PlayerPrefsHelper.ClearMail();
						GUIEventManager.OnSocialBindChange();
					}
					break;
			}
		}

		/// <summary>
		/// The GameCenter counterpart of OnFBRegistered. The bound flag follows the result, and
		/// success shows the loader.
		/// </summary>
		private void OnGCRegistered(ApiResponse result)
		{
			GameCenter.SetBinded(result.Ok);
			if (!result.Ok)
			{
				return;
			}

			SetSocial(true);

			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));
		}

		private void GCReg()
		{
			// Registration locks the window. Sign-in failure or a missing token unlocks it through
			// RegistrationFailed.
			SetUserState(UserState.Registration);
			GameCenter.SetBinded(false);
			InitGameCenter(success =>
			{
				if (success)
				{
					GameCenter.Instance.GetToken(meta =>
					{
						if (meta == null)
						{
							SetUserState(UserState.RegistrationFailed);
							Debug.Log("meta == null");
						}
						else
						{
							// The token's id and token become the bindid and token of the REGISTER
							// request, and the bind type comes from GameCenter.
							RegisterPlayer(GameCenter.Instance.GetBindType(), meta.Id, meta.Token, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.Before, OnGCRegistered));
						}
					});
				}
				else
				{
					SetUserState(UserState.RegistrationFailed);
				}
			});
		}

		private void OnGCBinded(ApiResponse result)
		{
			if (!result.Ok && !result.HasData())
			{
				return;
			}

			// The bind type is read before the asynchronous token fetch. The failure paths below
			// report against that same type.
			var bindType = GameCenter.Instance.GetBindType();

			if (result.Ok)
			{
				BindingResult(bindType, true);
			}
			else
			{
				string msg = (string)result.GetField("msg");

				switch (msg)
				{
					case "already_bound":
						// A fresh token is fetched so that the conflict data carries a current id
						// and token for ResolveConflict.
						GameCenter.Instance.GetToken((newMeta) =>
						{
							if (newMeta == null)
							{
								Debug.Log("meta == null");
								BindingResult(bindType, false);
							}
							else
							{
								AlreadyBound(result.Data, GameCenter.Instance.GetBindType(), newMeta.Id, newMeta.Token);
							}
						});
						break;

					case "gpg_error":
						BindingResult(bindType, false);
						break;

					default:
						Debug.LogError("OnGCBinded: " + msg);
						break;
				}
			}
		}

		private void GCBind()
		{
			InitGameCenter(success =>
			{
				GameCenter.SetBinded(false);
				// The bind type is read up front so that both failure paths can report it without
				// another lookup.
				BindType gcType = GameCenter.Instance.GetBindType();
				if (success)
				{
					
					GameCenter.Instance.GetToken(meta => {
					    if (meta == null)
					    {
					        Debug.Log("meta == null");
					        BindingResult(gcType, false);
					    }
					    else
					    {
					        BindSocial(PlayerPrefsHelper.GetLogin(), GameCenter.Instance.GetBindType(), meta.Id, meta.Token, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.After, OnGCBinded));
					    }
					});
				}
				else
				{
					BindingResult(gcType, false);
				}
			});
		}

		// Mail

		public void MailBind(string mail, string password)
		{
			// The same split as ShowFBLogin. With no stored login, the mail and password register
			// a new account. Otherwise they are bound to the existing one. The password is
			// captured for a possible conflict.
			if (string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
			{
				RegisterPlayer(BindType.mail, mail, password, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.Before, OnMailRegistered));
			}
			else
			{
				BindSocial(PlayerPrefsHelper.GetLogin(), BindType.mail, mail, password,
					new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.After,
						result => OnMailBinded(result, password)));
			}
		}

		private void OnMailRegistered(ApiResponse result)
		{
			// On success the returned mail is stored. The REGISTER branch has already stored the
			// credentials and authenticated.
			if (!result.Ok)
			{
				return;
			}

			PlayerPrefsHelper.SetMail((string)result.GetField("mail"));

			SetSocial(true);

			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShowWinLoader));
		}

		// game center

		public void ShowGameCenter()
		{
			// With no stored login, a new account is registered through GameCenter. Otherwise
			// GameCenter is bound to the current account.
			if (string.IsNullOrEmpty(PlayerPrefsHelper.GetLogin()))
			{
				GCReg();
			}
			else
			{
				GCBind();
			}
		}



		private void ResolveMerge()
		{
			// Merging applies only to version 1 accounts. Any other version returns without a
			// state change.
			if (m_Player.GetVersion() != 1)
			{
				return;
			}

			SetUserState(UserState.AutoMergeChar);
		}

		private void StartAutoMerge()
		{
			// Sends the id of the highest-level character, or "-1" when the list is empty. For
			// example, with levels 5, 12 and 12, the first level-12 character wins because the
			// comparison is strict.
			MergeChars(m_Player.GetCharacters().Count >= 1 ? GetBestChar(m_Player.GetCharacters()) : "-1");
		}

		private string GetBestChar(List<Character> chars)
		{
			// Expects a non-empty list, since index 0 is read without a check. Ties keep the
			// earlier character.
			Character best = chars[0];
			for (int i = 1; i < chars.Count; i++)
			{
				if (best.Level < chars[i].Level)
				{
					best = chars[i];
				}
			}

			return best.Id;
		}

		private IEnumerator ShowWindowWhenGameIsReady()
		{
			// Polls once per frame, at end of frame, until the game helper reports ready, then
			// builds the GUI.
			while (!GameHelper.m_Instance.IsGameReady())
			{
				yield return PrefabManager.Coroutine_WaitForEndOfFrame;
			}

			InitGUI();
		}

		public void LockWindow(bool lc)
		{
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnLockWindow, lc));
		}

		private void ResponseForGUI(ApiResponse result)
		{
			// Used as the callback for GO_TO_PLANET and CREATE_CHAR requests. Whatever the result,
			// it unlocks the window.
			LockWindow(false);
		}

		private bool HaveCharacter()
		{
			// False when no player has been built yet or when the player has no characters.
			return m_Player != null ? m_Player.GetCharacters() != null && m_Player.GetCharacters().Count > 0 : false;
		}

		private bool HaveRegion()
		{
			return PlayerPrefsHelper.HasRegion();
		}

		private void TryToShowSocialBound(UnityAction callback = null)
		{
			// The OK action runs the callback only when the message is shown. When m_SocialOk is
			// false, neither the message nor the callback happens.
			if (!m_SocialOk)
			{
				return;
			}

			SetSocial(false);

			m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
				callback, ApiSubscriptions.ApiEventType.OnOkErrorMessage, "Done", "Social network was bound", false));
		}

		private void TryToShowSocialUnbound(UnityAction callback = null)
		{
			if (!m_SocialOk)
			{
				return;
			}


			SetSocial(false);

			m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(
				callback, ApiSubscriptions.ApiEventType.OnOkErrorMessage, "Done", "Social network was unbound", false));
		}

		public void OnChoseRegion(string region)
		{
			// Stores the chosen region in the sender and then reconnects, so the next requests go
			// to that region.
			m_Sender.SetRegion(region);
			m_Sender.Init();
		}

		private void InitGUI()
		{
			// Announces GUI start with no GameManager argument, so subscribers receive null, then
			// sets up the camera.
			m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnInitGui));

			GameManager.InitCamera();

			string region = PlayerPrefsHelper.GetRegionPrefix();
			// Because && binds tighter than ||, this evaluates as (HaveRegion() and brazil) or
			// asia-south. A closed region with no login has its prefs cleared and the checks
			// continue. With a login, the shutdown event is shown and nothing else runs.
			if (HaveRegion() && string.Equals(region, "brazil") || string.Equals(region, "asia-south"))
			{
				if (string.IsNullOrEmpty(GetLogin()))
				{
					PlayerPrefsHelper.ClearPrefs();
				}
				else
				{
					m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnShutdownRegion, region));
					return;
				}
			}

			// The order of checks is region, then login, then character, then entering a planet. A
			// new player without a region or login gets the welcome window.
			if (!HaveRegion())
			{
				m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnNewPlayerWelcome));
				return;
			}

			if (string.IsNullOrEmpty(GetLogin()))
			{
				m_Subscriptions.FireEvent(new ApiSubscriptions.BaseEvent(ApiSubscriptions.ApiEventType.OnNewPlayerWelcome));
				return;
			}

			if (!HaveCharacter())
			{
				CreateDeffaultCharacter();
				return;
			}

			// A pending reconnect character takes priority over the remembered one and is cleared
			// once its request is sent.
			if (UseLobbyToReconnectWithChar != null)
			{
				GoToPlanet(m_UseLobbyToReconnectWithChar, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.After, ResponseForGUI));
				UseLobbyToReconnectWithChar = null;
			}
			else
			{
				var charId = GetUserCorrectLastPlayer();
				GoToPlanet(charId, new Request.ApiResponseCallBack(Request.ApiResponseCallBack.CallBackPriority.After, ResponseForGUI));
			}
		}

		private string GetUserCorrectLastPlayer()
		{
			// Falls back to the first character when nothing is remembered. A remembered id whose
			// owner, as given by Utils.GetPlayerId, differs from the player's login is deleted and
			// also replaced by the first character. Both fallbacks need at least one character.
			var lastCharId = GetUseLastPlayer();
			if (lastCharId == null)
			{
				lastCharId = m_Player.GetCharacters()[0].Id;
			}
			else if (!string.Equals(Utils.GetPlayerId(lastCharId), m_Player.GetLogin()))
			{
				Debug.LogErrorFormat("InitGUI: incorrect cur char {0} for player {1}", Utils.GetPlayerId(lastCharId), m_Player.GetLogin());
				PlayerPrefsHelper.DeleteUseLastPlayer();
				lastCharId = m_Player.GetCharacters()[0].Id;
			}

			return lastCharId;
		}

		public void SetUseLastPlayer(string charId)
		{
			// A null or empty id removes the stored value, and any other id replaces it.
			if (string.IsNullOrEmpty(charId))
			{
				PlayerPrefsHelper.DeleteUseLastPlayer();
			}
			else
			{
				PlayerPrefsHelper.SetUseLastPlayer(charId);
			}
		}

		public string GetUseLastPlayer()
		{
			return PlayerPrefsHelper.GetUseLastPlayer();
		}

		public void UnbindSocial(BindType type, Request.ApiResponseCallBack callBack = null)
		{
			// Locks the window in Unbinding. The result arrives in the UNBIND branch of
			// OnApiResponse, which sends the request with no callback.
			SetUserState(UserState.Unbinding);

			var data = new JSONClass();

			var login = GetLogin();

			data["login"] = login;
			data["type"] = type.ToString();

			m_Sender.SendRequest(RequestType.UNBIND, data, login, null);
		}

		public void BindSocial(string login, BindType type, string id, string token, Request.ApiResponseCallBack callBack = null)
		{
			// Binding locks the window. The supplied callback carries the platform-specific result
			// handling.
			SetUserState(UserState.Binding);

			var data = new JSONClass();

			data["login"] = login;
			data["type"] = type.ToString();
			data["bindid"] = id;
			data["token"] = token;

			m_Sender.SendRequest(RequestType.BIND, data, login, callBack);
		}

		public void RegisterPlayer(BindType type, string id, string token, Request.ApiResponseCallBack callBack = null)
		{
			// Sent with a null login because no account exists yet. The id and token identify the
			// social account, and the skill level is sent only when one is stored.
			SetUserState(UserState.Registration);

			var data = new JSONClass();

			data["type"] = type.ToString();
			data["bindid"] = id;
			data["token"] = token;

			var skillLevel = PlayerPrefsHelper.GetSkillLevel();
			if (!string.IsNullOrEmpty(skillLevel))
			{
				data["skillLevel"] = skillLevel;
			}

			AnalyticsEvents.RegistrationStarted(PlayerPrefsHelper.GetRegionPrefix(), PlayerPrefsHelper.GetSkipTutorial(), PlayerPrefsHelper.GetSkillLevel());
			m_Sender.SendRequest(RequestType.REGISTER, data, null, callBack);
		}

		/// <summary>
		/// The same REGISTER request without any social binding fields.
		/// </summary>
		public void RegisterPlayer(Request.ApiResponseCallBack callBack = null)
		{
			SetUserState(UserState.Registration);
			AnalyticsEvents.RegistrationStarted(PlayerPrefsHelper.GetRegionPrefix(), PlayerPrefsHelper.GetSkipTutorial(), PlayerPrefsHelper.GetSkillLevel());

			var data = new JSONClass();

			var skillLevel = PlayerPrefsHelper.GetSkillLevel();
			if (!string.IsNullOrEmpty(skillLevel))
			{
				data["skillLevel"] = skillLevel;
			}

			m_Sender.SendRequest(RequestType.REGISTER, data, null, callBack);
		}

		public void GetCharacters(string login, Request.ApiResponseCallBack callBack = null)
		{
			// Authenticated has no side effects. The real transition happens when the CHARACTERS
			// response builds the player.
			SetUserState(UserState.Authenticated);
			var data = new JSONClass();

			data["login"] = login;
			m_Sender.SendRequest(RequestType.CHARACTERS, data, login, callBack);
		}

		public void Transfer(string region, Request.ApiResponseCallBack callBack = null)
		{
			SetUserState(UserState.Transfering);

			string login = GetLogin();
			var data = new JSONClass();
			// The response re-enters Init through the TRANSFER branch.
			data["login"] = login;
			data["region"] = region;
			m_Sender.SendRequest(RequestType.TRANSFER, data, login, callBack);
		}

		public void GetCharacter(string charId, Request.ApiResponseCallBack callBack)
		{
			// Does not change state. The CHAR branch of OnApiResponse updates the player and
			// unlocks the window.
			var data = new JSONClass();
			
			data["charId"] = charId;

			m_Sender.SendRequest(RequestType.CHAR, data, m_Player.GetLogin(), callBack);
		}

		public void DeleteCharacter(string charId, Request.ApiResponseCallBack callBack)
		{
			SetUserState(UserState.CharRemoving);
			var data = new JSONClass();

			data["charId"] = charId;
			data["login"] = m_Player.GetLogin();
			// Sends the player's __context back with the request, together with the login, which
			// is also used as the request's login.
			data["__context"] = m_Player.GetContext();

			m_Sender.SendRequest(RequestType.DELETE_CHAR, data, (string)data["login"], callBack);
		}

		private void CreateDeffaultCharacter()
		{
			// The default character for a new account is always a Destruction hero.
			CreateNewCharacter(HeroType.Destruction, null);
		}

		public void CreateNewCharacter(HeroType type, Request.ApiResponseCallBack callBack = null)
		{
			// The response goes through the CREATE_CHAR branch, which on success goes straight to
			// a planet with the new character.
			SetUserState(UserState.NewHeroCreation);
			var data = new JSONClass();

			data["login"] = m_Player.GetLogin();
			data["herotype"] = type.ToString();
			data["__context"] = m_Player.GetContext();

			m_Sender.SendRequest(RequestType.CREATE_CHAR, data, (string)data["login"], callBack);
		}

		public void MergeChars(string charId, Request.ApiResponseCallBack callBack = null)
		{
			// charId selects the character to keep. "-1" is sent when the account has no
			// characters.
			SetUserState(UserState.MergingChars);
			var data = new JSONClass();

			data["charId"] = charId;
			data["login"] = m_Player.GetLogin();
			data["__context"] = m_Player.GetContext();

			m_Sender.SendRequest(RequestType.MERGE_CHARS, data, (string)data["login"], callBack);
		}

		public void ResolveConflict(string loginToUse, BindType type, string id, string token)
		{
			// Sent under the stored login. playerToUse tells the server which account to keep. The
			// reply goes to the RESOLVE branch of OnApiResponse.
			SetUserState(UserState.Resolving);

			string login = GetLogin();

			var data = new JSONClass();

			data["login"] = login;
			data["type"] = type.ToString();
			data["bindid"] = id;
			data["token"] = token;
			data["playerToUse"] = loginToUse;

			m_Sender.SendRequest(RequestType.RESOLVE, data, login);
		}

		public void ResolveConflict(string loginToUse, BindType type, string id, string token, BindType platform)
		{
			SetUserState(UserState.Resolving);

			string login = GetLogin();

			var data = new JSONClass();

			data["login"] = login;
			data["type"] = type.ToString();
			data["bindid"] = id;
			data["token"] = token;
			data["playerToUse"] = loginToUse;
			// Same as the overload above, plus the platform the request comes from.
			data["platform"] = platform.ToString();

			m_Sender.SendRequest(RequestType.RESOLVE, data, login);
		}

		public void AuthenticatePlayer(string login, Request.ApiResponseCallBack callBack)
		{
			// Stores the login first so that later GetLogin calls and retries use it.
			SetLogin(login);
			JSONClass data = new JSONClass();
			data["id"] = login;
			data["pas"] = GetPassword();

			AuthenticatePlayer(data, callBack);
		}

		private void AuthenticatePlayer(JSONClass data, Request.ApiResponseCallBack callBack)
		{
			// On success, the token and bindings are applied and the callback gets the response. A
			// failure with no data offers a retry and evokes nothing. Any other failure evokes the
			// callback with null, after handling no_such_player.
			m_Sender.AuthenticatePlayer(data, new Request.ApiResponseCallBack((response) => {
				if (response.Ok)
				{
					var token = (string)response.GetField("token");
					Auth.GetInstance().SetToken(token);
					CheckBindings(response);
					callBack.Evoke(response);
				}
				else
				{
					if (!response.HasData())
					{
						m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(() =>
						{
							AuthenticatePlayer(GetLogin(), callBack);
						}, ApiSubscriptions.ApiEventType.OnConnectionError, "Reconnect to auth",
						    "can't connect to auth server"));
						return;
					}
					switch ((string)response.GetField("msg"))
					{
						case "no_such_player":

							SetUserState(UserState.NoSuchPlayer);

							break;
						default:
							Debug.LogError("should have never happened (ಠ_ಠ)");
							break;
					}
					callBack.Evoke(null);
				}
			}));
		}
		

		/// <summary>
		/// Used by Init and Registered. OnAuthCommon continues to GetCharacters on success. Unlike
		/// the overload with a callback, it does not store the login.
		/// </summary>
		public void AuthenticatePlayer(string login)
		{
			JSONClass data = new JSONClass();
			data["id"] = login;
			data["pas"] = GetPassword();

			SetUserState(UserState.Authentication);
			m_Sender.AuthenticatePlayer(data, new Request.ApiResponseCallBack(OnAuthCommon));
		}

		private void CheckBindings(ApiResponse response)
		{
			// All three social flags are reset before the list is applied, so only the listed
			// bindings remain marked. Entries without an id and a type are skipped. A type that
			// fails to parse is logged and skipped.
			if (response.DataContains("binds"))
			{
				JSONArray binds = response.GetField("binds") as JSONArray;
				GameCenter.SetBinded(false);
				IxvotraFB.SetBinded(false);
				PlayerPrefsHelper.ClearMail();
				if (binds != null)
				{
					binds.Each((node) =>
					{
						var pair = node as JSONClass;
						if (pair != null && pair.ContainsKey("id") && pair.ContainsKey("type"))
						{
							string type = (string)pair["type"];
							try
							{
								var t = EnumHelper.ParseEnum<BindType>(type);
								switch (t)
								{
									case BindType.none:
										break;
									case BindType.fb:
										IxvotraFB.SetBinded(true);
										break;
									case BindType.gpg:
										GameCenter.SetBinded(true);
										break;
									case BindType.ios:
										GameCenter.SetBinded(true);
										break;
									case BindType.mail:
										PlayerPrefsHelper.SetMail((string)pair["id"]);
										break;
								}
							}
							catch (Exception e)
							{
								Debug.LogError("CheckBindings: " + e.StackTrace);
							}
						}
					});
				}
			}
		}

		private void OnAuthCommon(ApiResponse response)
		{
			if (response.Ok)
			{
				// On success the flow continues into the character list. A failure with no data
				// offers a retry of this same authentication.
				var token = (string)response.GetField("token");
				Auth.GetInstance().SetToken(token);
				CheckBindings(response);
				GetCharacters(GetLogin());
			}
			else
			{
				if (!response.HasData())
				{
					m_Subscriptions.FireEvent(new ApiSubscriptions.UnityActionEvent(() =>
					{
						AuthenticatePlayer(GetLogin());
					}, ApiSubscriptions.ApiEventType.OnConnectionError, "Reconnect to auth",
					    "can't connect to auth server"));
					return;
				}
				switch ((string)response.GetField("msg"))
				{
					// The stored login is unknown to the server, so it is cleared and Init takes
					// the new-hero path.
					case "no_such_player":

						SetLogin(string.Empty);
						SetUserState(UserState.NoSuchPlayer);

						break;
					// The server supplied another account's credentials, which are stored before
					// Init authenticates again.
					case "wrong_player":
						var id = (string)response.GetField("id");
						var pas = (string)response.GetField("pas");

						PlayerPrefsHelper.SetNewAcc(id, pas);

						SetUserState(UserState.Init);
						break;
					case "already_bound_another_acc":

						// lets try to fix ...
						PlayerPrefsHelper.ClearPrefs();
						SetUserState(UserState.Init);

						break;
					default:
						Debug.LogError("should have never happened (ಠ_ಠ)");
						break;
				}
			}
		}

		/// <summary>
		/// Holds one delegate per UI event. Subscribe combines handlers into this struct, and
		/// FireEvent unpacks an event's Args into the matching delegate. Because this is a struct,
		/// a copy keeps the handlers it had when it was copied and does not see later additions.
		/// </summary>
		public struct ApiSubscriptions
		{
			public System.Action<UnityAction, string, string> OnConnectionError; // ok or ignore option
			public System.Action<UnityAction, string, string, bool> OnOkErrorMessage; // ok option
			public System.Action<UnityAction, string, string, bool> OnRetryTransferMessage; // ok option
			public System.Action<JSONClass, JSONClass, JSONClass> OnOpenConflict;
			public System.Action<bool> OnResolveSocConflict;
			public System.Action<bool> OnLockWindow;
			public System.Action OnShowWinLoader; // no options
			public System.Action OnNewPlayerWelcome; // no options
			public System.Action OnCloseAllWindows; // no options
			public System.Action<string> OnShutdownRegion;
			public System.Action<UnityAction<string>, List<string>> OnShowRegions; // ok or ignore option
			public System.Action OnOpenSettleDown; // no options
			public System.Action OnGoToLobby; // no options
			public System.Action OnHideLoader; // no options
			public System.Action<GameManager> OnInitGui; // no options
			public System.Action<UnityAction, bool> OnShowWinStarter;
			public System.Action<UnityAction<string>, bool> OnShowWinMigration;
			public System.Action<string> OnShowLoaderMessage;

			public void Subscribe(ApiSubscriptions subs)
			{
				OnConnectionError += subs.OnConnectionError;
				OnLockWindow += subs.OnLockWindow;
				OnShowLoaderMessage += subs.OnShowLoaderMessage;
				OnOkErrorMessage += subs.OnOkErrorMessage;
				OnRetryTransferMessage += subs.OnRetryTransferMessage;
				OnShowWinStarter += subs.OnShowWinStarter;
				OnShowWinLoader += subs.OnShowWinLoader;
				OnHideLoader += subs.OnHideLoader;
				OnInitGui += subs.OnInitGui;
				OnShutdownRegion += subs.OnShutdownRegion;
				OnShowRegions += subs.OnShowRegions;
				OnOpenSettleDown += subs.OnOpenSettleDown;
				OnGoToLobby += subs.OnGoToLobby;
				OnOpenConflict += subs.OnOpenConflict;
				OnResolveSocConflict += subs.OnResolveSocConflict;
				OnNewPlayerWelcome += subs.OnNewPlayerWelcome;
				OnCloseAllWindows += subs.OnCloseAllWindows;
				OnShowWinMigration += subs.OnShowWinMigration;
			}

			public void FireEvent(BaseEvent ev)
			{
				// An event fires only when its delegate has handlers and its argument count
				// matches. Otherwise it is dropped without error.
				switch (ev.EvenType)
				{
					case ApiEventType.OnConnectionError:
						if (OnConnectionError != null)
						{
							UnityActionEvent oce = (UnityActionEvent)ev;
							if (oce.Args.Length == 2)
							{
								OnConnectionError(oce.Action, (string)oce.Args[0], (string)oce.Args[1]);
							}
						}
						break;
					case ApiEventType.OnOkErrorMessage:
						if (OnOkErrorMessage != null)
						{
							UnityActionEvent oe = (UnityActionEvent)ev;
							int count = oe.Args.Length;
							// Three arguments pass the given flag through, and two arguments
							// default the flag to true. Any other count shows nothing.
							if (count == 3)
							{
								OnOkErrorMessage(oe.Action, (string)oe.Args[0], (string)oe.Args[1], (bool)oe.Args[2]);
							}
							if (count == 2)
							{
								
								OnOkErrorMessage(oe.Action, (string)oe.Args[0], (string)oe.Args[1], true);
							}
						}
						break;
					case ApiEventType.OnOpenConflict:

						if (OnOpenConflict != null
						    && ev.Args.Length == 3)
						{
							OnOpenConflict((JSONClass)ev.Args[0], (JSONClass)ev.Args[1], (JSONClass)ev.Args[2]);
						}
						break;
					case ApiEventType.OnResolveSocConflict:
						if (OnResolveSocConflict != null
						    && ev.Args.Length == 1)
						{
							OnResolveSocConflict((bool)ev.Args[0]);
						}
						break;
					case ApiEventType.OnLockWindow:
						if (OnLockWindow != null
						&& ev.Args.Length == 1)
						{
							OnLockWindow((bool)ev.Args[0]);
						}
						break;
					case ApiEventType.OnNewPlayerWelcome:
						if (OnNewPlayerWelcome != null)
						{
							OnNewPlayerWelcome();
						}
						break;
					case ApiEventType.OnCloseAllWindows:
						if (OnCloseAllWindows != null)
						{
							OnCloseAllWindows();
						}
						break;
					case ApiEventType.OnShowLoaderMessage:
						if (OnShowLoaderMessage != null
						    && ev.Args.Length == 1)
						{
							OnShowLoaderMessage((string)ev.Args[0]);
						}
						break;
					case ApiEventType.OnShutdownRegion:
						if(OnShutdownRegion != null
						   && ev.Args.Length == 1)
						{
							OnShutdownRegion((string)ev.Args[0]);
						}
						break;
					case ApiEventType.OnInitGui:
						if (OnInitGui != null)
						{
							// One argument is cast to GameManager, and any other count passes
							// null. InitGUI fires this event with no arguments.
							OnInitGui(ev.Args.Length == 1 ? (GameManager)ev.Args[0] : null);
						}
						break;

					case ApiEventType.OnGoToLobby:
						if (OnGoToLobby != null)
						{
							OnGoToLobby();
						}
						break;
					case ApiEventType.OnShowWinLoader:
						// Fires only when the event was created with no arguments.
						if (OnShowWinLoader != null && ev.Args.Length == 0)
						{
							OnShowWinLoader();
						}
						break;
					case ApiEventType.OnHideLoader:
						if (OnHideLoader != null && ev.Args.Length == 0)
						{
							OnHideLoader();
						}
						break;
					case ApiEventType.OnShowRegions:
						// This event must be a UnityActionEvent<string> whose single argument is
						// the region list. The action receives the chosen region.
						var oe_ = (UnityActionEvent<string>)ev;
						if (OnShowRegions != null 
							&& oe_.Args.Length == 1)
						{
							OnShowRegions(oe_.Action, (List<string>)oe_.Args[0]);
						}
						break;
					case ApiEventType.OnShowWinStarter:
						if (OnShowWinStarter != null
						    && ev.Args.Length == 1)
						{
							var oe = (UnityActionEvent)ev;
							// The action starts the merge, and the bool is the argument given at
							// creation. AutoMergeChar passes true.
							OnShowWinStarter(oe.Action, (bool)ev.Args[0]);
						}
						break;
					case ApiEventType.OnShowWinMigration:
						if (OnShowWinMigration != null
						    && ev.Args.Length == 1)
						{
							var oe = (UnityActionEvent<string>)ev;
							OnShowWinMigration(oe.Action, (bool)ev.Args[0]);
						}
						break;
					case ApiEventType.OnRetryTransferMessage:
						if (OnRetryTransferMessage != null)
						{
							UnityActionEvent oe = (UnityActionEvent)ev;
							int count = oe.Args.Length;
							// Expects the title and message. The flag passed to handlers is always
							// false.
							if (count == 2)
							{
								OnRetryTransferMessage(oe.Action, (string)oe.Args[0], (string)oe.Args[1], false);
							}
						}
						break;
				}
			}

			// base
			public enum ApiEventType
			{
				/// <summary>
				/// Event kinds that FireEvent dispatches. Each kind expects its own argument count
				/// and types, as checked in FireEvent.
				/// </summary>
				OnConnectionError,
				OnLockWindow,
				OnShowLoaderMessage,

				OnOkErrorMessage,
				OnShowWinStarter,
				OnShowWinLoader, // no options
				OnCloseAllWindows, // no options
				OnHideLoader, // no options
				OnInitGui, // no options
				OnShowRegions, // ok or ignore option
				OnGoToLobby, // no options
				OnOpenConflict,
				OnResolveSocConflict,
				OnShowWinMigration,
				OnRetryTransferMessage,
				OnNewPlayerWelcome, // no options
				OnShutdownRegion
			}

			public class BaseEvent
			{
				public BaseEvent(ApiEventType type, params object[] args)
				{
					EvenType = type;
					// With the params form, a call with no extra arguments yields an empty array
					// and not null, so the Args.Length checks in FireEvent are safe.
					Args = args;
				}

				public ApiEventType EvenType { get; internal set; }
				public object[] Args { get; internal set; }
			}

			public class UnityActionEvent : BaseEvent
			{
				public UnityActionEvent(UnityAction action, ApiEventType type, params object[] args)
					: base(type, args)
				{
					// The action is what the UI runs when the user confirms, such as a retry,
					// starting a merge or returning to CreateNewHero. It may be null.
					Action = action;
				}

				public UnityAction Action { get; internal set; }
			}

			public class UnityActionEvent<T> : BaseEvent
			{
				public UnityActionEvent(UnityAction<T> action, ApiEventType type, params object[] args)
					: base(type, args)
				{
					// The variant whose action takes a value, used where the UI passes back a
					// choice such as a region.
					Action = action;
				}

				public UnityAction<T> Action { get; internal set; }
			}
		}
	}
}
