/*
 * Routes each JSON message pushed by the server to the game code that handles it.
 * ApplyReceivedMessage reads the message's "type" into the private ServerMessageType enum and
 * reads its "id". It drops any message whose id is not newer than the last one seen. Otherwise it
 * switches on the type and hands the payload, or a sub-object of it, to a handler: the GameManager
 * given to the constructor, its LandLord, the guild, mail and league objects reached through it,
 * or static GUI, chat and analytics helpers. The only state kept between calls is the last
 * accepted id, so a message that arrives after a higher-numbered one is discarded.
 */
using System;
using UnityEngine;
using SimpleJSONExt;
using FENNOVO;
using DorsaLor.Quests;
using DorsaLor.Guild;
using DorsaLor.Network.Chat;
using DorsaLor.Network.InApp;
using UnityEngine.Events;

/// <summary>
/// One instance holds the id high-water mark, so duplicate filtering works only for messages passed
/// through the same instance. A new instance starts counting again from zero.
/// </summary>
public class ServerMessagesManager
{


    /// <summary>
    /// Every handler reaches game state through this reference. Its m_LandLord, m_MyPlayer,
    /// m_BuildingManager and m_RequestManager are read when each message is applied, not at
    /// construction.
    /// </summary>
    GameManager m_MyGameManager;
    /// <summary>
    /// Fallback text for the failure dialogs when the server's payload has no "msg". It is passed
    /// as the dialog's message argument, next to "win_error" and "win_ok".
    /// </summary>
    const string WaitingTooLongError = "e_timeout";
    /// <summary>
    /// Highest message id accepted so far. It starts at 0, so a first message with id 0 or a small
    /// negative id counts as already seen and is dropped.
    /// </summary>
    int m_LastReceivedId = 0;


    /// <summary>
    /// Only stores the reference; nothing is read from the manager until a message is applied.
    /// </summary>
    public ServerMessagesManager(GameManager manager)
    {
        m_MyGameManager = manager;
    }

    /// <summary>
    /// Applies one server message and returns true on every path: when the message was acted on,
    /// when it was ignored as old, and when its type has no case. The handlers' effects happen
    /// inside this call, except where work waits on a dialog callback.
    /// </summary>
    public bool ApplyReceivedMessage(JSONClass json)
    {
        // The type comes from the "type" field. None, BOCC and PDec have no case below. A type
        // without a case passes through the switch doing nothing, after its id has been recorded.
        ServerMessageType type = EnumHelper.ParseEnum<ServerMessageType>(json["type"]);

        int id = json["id"].AsInt;

        // Drops duplicate and stale messages. An id not above the last one is ignored, unless it
        // is more than int.MaxValue/2 below it; that case is taken as the counter having started
        // over. Example: last 10 and id 7 give a gap of 3, so the message is dropped. Last
        // 2,000,000,000 and id 5 give a gap above 1,073,741,823, so the message is accepted and 5
        // becomes the last id.
        if(id <= m_LastReceivedId && (m_LastReceivedId - id) < int.MaxValue/2)
        { 
            Debug.LogError("Old message " + json.ToString());
            return true;
        }
        // The id is recorded before dispatch. A handler that throws therefore still leaves this id
        // marked as seen, and a resend with the same id will be dropped.
        m_LastReceivedId = id;

        switch (type)
        {
            case ServerMessageType.QNew:
            {
                // Builds the quest from its id with status Incomplete and the player's
                // status-change callback already attached, then adds it to the player's quest
                // list.
                QuestBase quest = QuestsManager.GetQuestById(json["q_id"].AsInt, QuestStatus.Incomplete, m_MyGameManager.m_LandLord, m_MyGameManager.m_LandLord.PlayerQuests.OnQuestStatusChanged);
                m_MyGameManager.m_LandLord.PlayerQuests.AddNewQuest(quest, true, true, true);
                break;
            } 
            case ServerMessageType.QUp:
            {
                // Only the "quest" sub-object is passed on, and the quest list applies it.
                JSONClass quest = json["quest"].AsObject;
                m_MyGameManager.m_LandLord.PlayerQuests.UpdateQuest(quest);
                break;
            }          
            case ServerMessageType.QCom:
            {
                int questId = json["q_id"].AsInt;
                m_MyGameManager.m_LandLord.PlayerQuests.QuestCompleted(questId);
                break;
            }
            case ServerMessageType.STR:
            {
                // The whole "quests" array is handed over in one call rather than one quest at a
                // time.
                JSONArray quests = json["quests"].AsArray;
                m_MyGameManager.m_LandLord.PlayerQuests.RefreshScrollTasks(quests);
                break;
            }
            case ServerMessageType.GNew:
            {
                // Here the whole message goes to InitGuildInfo, while GJoin passes only its
                // "guild" sub-object. The chat room is joined after InitGuildInfo, so the id it
                // reads comes from the guild already initialised and attached to the LandLord.
                DorsaLor.Guild.Guild _newGuild = new DorsaLor.Guild.Guild();
                m_MyGameManager.m_LandLord.Guild = _newGuild;
                _newGuild.InitGuildInfo(json, m_MyGameManager.m_MyPlayer.GetPlayerInfo(null), true);
                Chat.GetInstance().JoinGuildRoom(m_MyGameManager.m_LandLord.Guild.GetGuildId());
                // The price sent to analytics is the locally configured creation price, not a
                // value from the message. It is reported with the current magic and the main house
                // level.
                Price guildPrice = CommonParameters.GetPriceForGuildCreation();
                AnalyticsEvents.GuildCreated(_newGuild.GetGuildId(), _newGuild.GetGuildName(), _newGuild.GetGuildType(), guildPrice.m_Type, guildPrice.m_Value, m_MyGameManager.m_LandLord.Magic, m_MyGameManager.m_BuildingManager.m_MainHouse.m_Level);
                break;
            }
            case ServerMessageType.GNewF:
            {
                // Most failure cases follow this pattern: start from the timeout fallback and
                // replace it with the server's top-level "msg" when present.
                string error = WaitingTooLongError;
                if (json.ContainsKey("msg"))
                {
                    error = json["msg"];
                }
                // The configured guild creation price is given back before the failure event and
                // the dialog.
                m_MyGameManager.m_LandLord.RefundResources(CommonParameters.GetPriceForGuildCreation());
                GUIEventManager.OnGuildCreateFail();
                GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                break;
            }
            case ServerMessageType.GJoin:
            {
                // The guild is attached to the LandLord before its info is loaded from the nested
                // "guild" object.
                m_MyGameManager.m_LandLord.Guild = new DorsaLor.Guild.Guild();
                m_MyGameManager.m_LandLord.Guild.InitGuildInfo(json["guild"].AsObject, m_MyGameManager.m_MyPlayer.GetPlayerInfo(null), true);
                Chat.GetInstance().JoinGuildRoom(m_MyGameManager.m_LandLord.Guild.GetGuildId());
                AnalyticsEvents.GuildJoined(m_MyGameManager.m_BuildingManager.m_MainHouse.m_Level);
                break;
            }
            case ServerMessageType.GJoinF:
            {
                string error = WaitingTooLongError;
                // Here "msg" is looked up inside the "guild" object, not at the top level as in
                // the other failure cases.
                if (json["guild"].AsObject.ContainsKey("msg"))
                {
                    error = json["guild"]["msg"];
                }
                GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                break;
            }
            case ServerMessageType.GIChngd:
            {
                // Nothing is done for this type; the message only advances m_LastReceivedId.
                break;
            }
            case ServerMessageType.GIChngdF:
			{
				string error = WaitingTooLongError;
				if(json.ContainsKey("msg"))
				{
					error = json["msg"];
				}
				GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                break;
            }
            case ServerMessageType.GIAprvd:
            {
                // Each of the six invitation cases from here passes only the "guild" sub-object to
                // a GameManager callback and keeps no state here.
                m_MyGameManager.OnApproveInviteToGuild(json["guild"].AsObject);
                break;
            }
            case ServerMessageType.DeclndIToG:
            {
                 m_MyGameManager.OnInviteToGuildDeclined(json["guild"].AsObject);
                 break;
            }
            case ServerMessageType.ApprvdIToG:
            {
                m_MyGameManager.OnInviteToGuildApproved(json["guild"].AsObject);
                break;
            }
            case ServerMessageType.GIDeclnd:
            {
                m_MyGameManager.OnDeclineInviteToGuild(json["guild"].AsObject);
                break;
            }
            case ServerMessageType.InvtdToG:
            {
                m_MyGameManager.OnInvitedToGuild(json["guild"].AsObject);
                break;
            }
            case ServerMessageType.GInvt:
            {
                m_MyGameManager.OnInviteToGuild(json["guild"].AsObject);
                break;
            }
            case ServerMessageType.GInfo:
            {
                // Guild info is applied only to an existing guild. If the player has none, the
                // message is discarded and no guild is created.
                if(m_MyGameManager.m_LandLord.Guild != null)
                { 
                    m_MyGameManager.m_LandLord.Guild.GuildInfoWasLoaded(json["guild"].AsObject);
                }
                break;
            }
            case ServerMessageType.RCode:
            {
                m_MyGameManager.OnCodeRedeemed(json);
                break;
            }
            case ServerMessageType.LMInfo:
            {
                // When the message lacks "league", null is passed for it. The update event fires
                // only if league info exists, so listeners hear nothing when the refresh was
                // skipped.
                if (m_MyGameManager.m_LandLord.GetLeagueInfo() != null)
                {
                    m_MyGameManager.m_LandLord.GetLeagueInfo().OnMembersInfoLoaded(json["chars"].AsArray, json.ContainsKey("league") ?  json["league"].AsObject : null );
                    GUIEventManager.OnLeagueMembersUpdate();
                }
                break;
            }
            case ServerMessageType.MInfo:
            {
                // Mail listing here and mail deletion below are both ignored while GetMyMail
                // returns null.
                if (m_MyGameManager.m_LandLord.GetMyMail() != null)
                {
                    m_MyGameManager.m_LandLord.GetMyMail().OnGetMails(json);
                }
                break;
            }
            case ServerMessageType.MD:
            {
                if(m_MyGameManager.m_LandLord.GetMyMail() != null)
                {
                    m_MyGameManager.m_LandLord.GetMyMail().OnDeleteMail(json);
                }
                break;
            }
            case ServerMessageType.CrnfFl:
            {
                // The reason sits two levels deep, under "data".
                string reason = (string)json["data"]["reason"];
                m_MyGameManager.CreationFailed(reason);
                break;
            }
            case ServerMessageType.AExcld:
            {
                 // Exclusion needs no payload; only the type matters.
                 m_MyGameManager.PlayerWasExcluded();
                break;
            }
            case ServerMessageType.ACnld:
            {
                m_MyGameManager.ArenaWasCanceled();
                break;
            }
             case ServerMessageType.WTooLong:
            {
                // Same as AExcld, but the loading indicator is hidden first.
                GUIManager.HideLoader();
                m_MyGameManager.PlayerWasExcluded();
                break;
            }
            case ServerMessageType.ARdy:
            {
                // The whole message is passed, so the scene setup reads whatever fields it needs.
                m_MyGameManager.SceneIsReady(json);
                break;
            }
            case ServerMessageType.VPl:
            {
                // Without an "info" object there is nothing to visit, so only an error is logged.
                if(json.ContainsKey("info"))
                {
                    m_MyGameManager.VisitOtherPlanet(json["info"].AsObject);
                } else {
                    
                    Debug.LogError("Can't visit planet");
                }
                break;
            }

            case ServerMessageType.GRmv:
            {
                if(m_MyGameManager.m_LandLord.Guild != null)
                {
                    // The removed player's id is passed as read from "player_id", with no
                    // conversion.
                    m_MyGameManager.m_LandLord.Guild.PlayerWasRemoved(json["player_id"]);
                 } 
                break;
            }
            case ServerMessageType.GRmvF:
            {
                string error = WaitingTooLongError;
                if(json.ContainsKey("msg"))
				{
					error = json["msg"];
				}
                GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                break;
            }
            case ServerMessageType.GDld:
            {
                if(m_MyGameManager.m_LandLord.Guild != null)
                {
                    m_MyGameManager.m_LandLord.Guild.DeleteGuild();
                }
                break;
            }
			case ServerMessageType.GDldF:
			{
				string error = WaitingTooLongError;
				if(json.ContainsKey("msg"))
				{
					error = json["msg"];
				}
				GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                // After the error dialog, resources are refunded from data carried in the message
                // through the building manager. GNewF instead refunds the locally known guild
                // price.
                m_MyGameManager.m_BuildingManager.RefundResourcesOnTheClient(json);
                break;

			}
            case ServerMessageType.PAF:
            {
                // Combines the WTooLong exclusion steps with a failure dialog and a refund from
                // the message data.
                GUIManager.HideLoader();
                m_MyGameManager.PlayerWasExcluded();
                string error = WaitingTooLongError;
                if(json.ContainsKey("msg"))
				{
					error = json["msg"];
				}
				GUIManager.m_Instance.OpenCritical("win_error",error,"win_ok", null, true);
                m_MyGameManager.m_BuildingManager.RefundResourcesOnTheClient(json);
				break;
            }
            case ServerMessageType.CC:
            {
                m_MyGameManager.OnCharCreated(json);
			    break;
            }
            case ServerMessageType.CD:
            {
                m_MyGameManager.OnCharDeleted(json);
                break;
            }
            case ServerMessageType.MMNR:
            {
				// The queue is cancelled only when the player confirms the dialog, and only if a
				// request manager exists and reports that cancelling is allowed. The arena cancel
				// event is raised inside that same check, so otherwise nothing is cancelled or
				// announced. The CancelQueue callback only logs.
				GUIManager.m_Instance.ShowOKErrorMessage("win_error", () => {
				   if(m_MyGameManager.m_RequestManager != null && m_MyGameManager.m_RequestManager.CanCancelQueue())
				   {
				       m_MyGameManager.m_RequestManager.CancelQueue(m_MyGameManager.m_MyPlayer.GetPlayerInfo(null).CurChar, (BaseRequest request) => {
					   Debug.Log("arena was canceled after MMNR");
				     });
				    GUIEventManager.OnArenaCancel();
				    }
				}, "Arena service is not ready", true);
                break;
            }
            case ServerMessageType.BH:
            {
                GUIEventManager.OnBattleHistory(json);
                break;
            }
            case ServerMessageType.PAH:
            {
                m_MyGameManager.OnPlanetAttacksHistoryReceived(json);
                break;
            }
            case ServerMessageType.UBH:
            {
                Debug.LogError("json: " + json.ToString());
                // A reply whose "status" is "error" shows its "reason" in a dialog, or nothing if
                // the reason is null. Any other reply, including one without "status", is passed
                // on as search results.
                if (json.ContainsKey("status") && ((string)json["status"]).Equals("error"))
                {
                    string err = (string)json["reason"];
                    if (err != null)
                    {
                        GUIManager.m_Instance.ShowOKErrorMessage("Ban error", () => { Debug.LogError("ban err" + err); }, err, false);
                    }
                }
                else
                {
                    GUIEventManager.OnSearchUserBansHistoryResults(json);
                }
                break;
            }
            case ServerMessageType.UWB:
            {
                // The ban data is read from the "chat" sub-object.
                JSONClass ban = json["chat"].AsObject;
                m_MyGameManager.OnUserWasBanned(ban);
                break;
            }
            case ServerMessageType.GFound:
            {
                GUIEventManager.OnSearchGuildResults(json["value"].AsObject);
                break;
            }
            case ServerMessageType.RG:
            {
                GUIEventManager.OnRandomGuildsResult(json["value"].AsObject);
                break;
            }
            case ServerMessageType.PAround:
            {
                GUIEventManager.OnPlayerAroundResults(json);
                break;
            }
            case ServerMessageType.GAround:
            {
                GUIEventManager.OnGuildAroundResults(json);
                break;
            }
            case ServerMessageType.TopG:
            {
                GUIEventManager.OnTopGuildResults(json);
                break;
            }
            case ServerMessageType.TopP:
            {
                GUIEventManager.OnTopPlayerResults(json);
                break;
            }
            case ServerMessageType.TCrys:
            {
                // Takes crystals back by adding the negated amount. A message with "Crystals" 500
                // calls AddCrystals(-500). The item id is then reported to analytics as a failed
                // validation.
                m_MyGameManager.m_LandLord.AddCrystals(-json["Crystals"].AsInt);
                AnalyticsEvents.InAppValidationFailed(json["item_id"]);
                break;
            }
            
            case ServerMessageType.InAppR:
            {
                // A purchase counts as successful only when "status" is exactly "ok". Any other
                // value, or a missing status, is treated as failure.
                string status = json["status"];
                string item = json["item_id"];
                bool success = string.Equals(status, "ok");
                // A bundle (with "bname") is counted and shown by the bundle handling below.
                if(success && !json.ContainsKey("bname"))
                {
                    // Statistics record the crystal amount with all bonuses only when
                    // ShopParameters knows the item. OnCrystalsBought runs even when it does not,
                    // and this branch always passes the apple store value.
                    ShopParameters.InAppPurchase pur = ShopParameters.GetPurchase(item);
                    if(pur != null)
                    {
                        int amount = pur.GetAmountToBuyWithAllBonuses(m_MyGameManager.m_LandLord.PlayerStatistics).GetCrystalsCountInPrice();
                        m_MyGameManager.m_LandLord.PlayerStatistics.AddInAppPurchase(item, amount);
                    }
                    m_MyGameManager.OnCrystalsBought(item, InAppValidationApi.Store.apple);
                }
                // Bundles are handled for both outcomes. On success the bundle is looked up by
                // "bname" and passed with "meta" to the game manager and statistics. On failure
                // the UI callback gets the bundle name, 0 and null. For example, status "ok" with
                // "bname" skips the block above and reaches OnBundleBought here. A failed purchase
                // without "bname" triggers nothing.
                if(json.ContainsKey("bname"))
                {
                    string _bundle = json["bname"];
                    JSONClass _meta  = json["meta"].AsObject;
                    if(success)
                    {
                        ShopParameters.ShopBundle b = ShopParameters.GetBundleByName(_bundle);
                        m_MyGameManager.OnBundleBought(item, b, _meta);
                        m_MyGameManager.m_LandLord.PlayerStatistics.AddInAppBundlePurchase(item, b);
                    }
                    else
                    {
                        GUIEventManager.OnPackBoughtClbck(_bundle, 0, null, success);
                    }
                }
                break;
            }
            case ServerMessageType.FIR:
            {
                // Friend cases pass the "friend" sub-object; FsI and CLC take the whole message,
                // and SfbF and ULC take "value".
                m_MyGameManager.OnIncomeFriendRequest(json["friend"].AsObject);
                break;
            }
            case ServerMessageType.FAR:
            {
                m_MyGameManager.OnAcceptedFriendRequest(json["friend"].AsObject);
                break;
            }
            case ServerMessageType.FRM:
            {
                 m_MyGameManager.OnFriendRemovedMeRequest(json["friend"].AsObject);
                 break;
            }
            case ServerMessageType.FsI:
            {
                m_MyGameManager.OnFriendsInfo(json);
                break;
            }
            case ServerMessageType.SfbF:
            {
                m_MyGameManager.OnFBFriendsSynced(json["value"].AsObject);
                break;
            }
            case ServerMessageType.CLC:
            {
                m_MyGameManager.OnLinkingCodeCreated(json);
                break;
            }
            case ServerMessageType.ULC:
            {
                m_MyGameManager.OnLinkingCodeUsed(json["value"].AsObject);
                break;
            }
            case ServerMessageType.PInvd:
            {
                // The party and custom-match cases from here pass only the "party" sub-object to
                // the matching GameManager callback; nothing is stored in this class.
                m_MyGameManager.OnInvitedToParty(json["party"].AsObject);
                break;
            }
            case ServerMessageType.PInv:
            {
                 m_MyGameManager.OnInviteToParty(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.PLv:
            {
                 m_MyGameManager.OnLeaveParty(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.PAcp:
            {
                m_MyGameManager.OnAcceptInviteToParty(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.PAcptd:
            {
                m_MyGameManager.OnPlayerAcceptedInvite(json["party"].AsObject);
                break;
            }
            case ServerMessageType.PInfo:
            {
                  m_MyGameManager.OnPartyInfo(json["party"].AsObject);
                  break;
            }
            case ServerMessageType.PKck:
            {
                m_MyGameManager.OnKickFromParty(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.PKckd:
            {
                m_MyGameManager.OnPlayerKickFromParty(json["party"].AsObject);
                break;
            }
            case ServerMessageType.PSC:
            {
                m_MyGameManager.OnPlayerStatusChanged(json["party"].AsObject);
                break; 
            }
            case ServerMessageType.PDeclnd:
            {
                m_MyGameManager.OnPlayerDeclinedInviteParty(json["party"].AsObject);
                break;
            }
            case ServerMessageType.PLft:
            {
                m_MyGameManager.OnPlayerLeftParty(json["party"].AsObject);
                 break;   
            }
            case ServerMessageType.CMC:
            {
                m_MyGameManager.OnCreateCustomMatch(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMSPN:
            {
                m_MyGameManager.OnSwitchPartyNumber(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMSdPN:
            {
                m_MyGameManager.OnSwitchedPartyNumber(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMJ:
            {
                m_MyGameManager.OnJoinCustomMatch(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMJd:
            {
                m_MyGameManager.OnPlayerJoinedCustomMatch(json["party"].AsObject);
                 break;
            }

            case ServerMessageType.IAsC:
            {
                // In-app checking and fulfilment receive the whole message.
                m_MyGameManager.OnInAppsChecked(json);
                 break;
            }

            case ServerMessageType.IAsF:
            {
                m_MyGameManager.OnFulFillInApps(json);
                 break;
            }
            case ServerMessageType.CMCI:
            {
                m_MyGameManager.OnChangeCustomMatchInfo(json["party"].AsObject);
                break;
            }
            case ServerMessageType.CMCdI:
            {
                m_MyGameManager.OnChangedCustomMatchInfo(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMBS:
            {
                m_MyGameManager.OnBecomeASpectator(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.CMAS:
            {
                m_MyGameManager.OnAddSpectator(json["party"].AsObject);
                 break;
            }
            case ServerMessageType.AchCt:
            {
                // The whole message is forwarded; the achievement handler reads its own fields.
                m_MyGameManager.OnAchievementCompleted(json);
                 break;
            }
            case ServerMessageType.IR:
            {
                // Only the "time" field, read as an int, is passed on.
                m_MyGameManager.OnInstanceReload(json["time"].AsInt);
                 break;
            }
            case ServerMessageType.LIU:
            {
                // The league object is passed as a sub-object, as is the ban object under "chat"
                // below.
                m_MyGameManager.OnInstantLeagueUp(json["league"].AsObject);
                 break;
            }
            case ServerMessageType.BU:
            {
                m_MyGameManager.OnBanned(json["chat"].AsObject);
                break;
            }
        }
        return true;
    }

    /// <summary>
    /// Numbers are set explicitly, so adding or reordering members doesn't change the meaning of
    /// existing values. A member without a case in ApplyReceivedMessage is accepted and then
    /// ignored.
    /// </summary>
    private enum ServerMessageType
    {
        None = 0,

        QNew = 1,
        QCom = 2,
        QUp = 3,
        STR = 4,

        GNew = 5,
        GNewF = 6,
        GJoin = 7,
        GJoinF = 8,
        GIChngd = 9,
        GIChngdF = 10,

        CrnfFl = 11,

        AExcld = 12,
        ACnld = 13,
        WTooLong = 14,

        CC = 15,
        CD = 16,
        MMNR = 17,

        ARdy = 18,
        VPl = 19,

        GInfo = 20,
        LMInfo = 21,
        LIU = 22,
        GRmv = 23,
        GRmvF = 24,
        GDld = 25,
        GDldF = 26,
        GInvt = 27,
        InvtdToG = 28,
        DeclndIToG = 29,
        ApprvdIToG = 30,
        GIAprvd = 31,
        GIDeclnd = 32,

        MInfo = 33,
        MD = 34,

        BH = 35,
        PAH = 36,

        GFound = 37,
        RG = 38,
        GAround = 39,
        TopG = 40,
        TopP = 41,
        PAround = 42,
        PAF = 43,

        TCrys = 44,
        InAppR = 45,
        BOCC = 46,
        UWB = 47,
        UBH = 48, // user ban history

        RCode = 49,
        FIR = 50,
        FAR = 51,
        FRM = 52,
        FsI = 53,
        SfbF = 54,
        CLC = 55,
        ULC = 56,

        PInfo = 57,
        PInv = 58,
        PLv = 59,
        PDec = 60,
        PAcp = 61,
        PKck = 62,
        PInvd = 63,
        PDeclnd = 64,
        PAcptd = 65,
        PKckd = 66,
        PSC = 67,
        PLft = 68,

        CMC = 69,
        CMSPN = 70,
        CMSdPN = 71,
        CMJ = 72,
        CMJd = 73,
        IAsC = 74,
        IAsF = 75,

        CMCI = 76,
        CMCdI = 77,
        CMBS = 78,
        CMAS = 79,
        AchCt = 80,
        IR = 81,
        BU = 82
    }
}
