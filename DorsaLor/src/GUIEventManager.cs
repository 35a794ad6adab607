/*
 * Passes notifications from many parts of the program to their listeners through one static class.
 * Each notification pairs a listener list with an On... raiser, and the raiser calls every handler
 * synchronously on the caller's thread before it returns. The lists are stored in three ways:
 * public UnityAction or delegate fields, public events, and private events that can only be filled
 * through Add...Listener methods. Besides the lists, the only shared state is the queue of objects
 * waiting for HP-bar creation, so the order of OnObjInfoCreate and SubscribeForHPBars calls
 * matters. A few raisers do more than invoke: OnArenaRequest plays a sound, OnArenaWasCanceled
 * also raises OnArenaCancel, OnGameTypeChange needs a game manager, and two raisers write to the
 * log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DorsaLor.Info;
using DorsaLor.Mail;
using DorsaLor.Network.Chat.Events;
using DorsaLor.Quests;
using DorsaLor.Quests.Info;
using DorsaLor.Quests.Info.ScrollTask;
using SimpleJSONExt;
using static GameGestures;
using DorsaLor;
using ChatRoom = DorsaLor.Network.Chat.ChatRoom;
using ChatMessage = DorsaLor.Network.Chat.ChatMessage;

/// <summary>
/// Static hub of listener lists. There are two kinds of member. Public UnityAction or delegate
/// fields let any code add with +=, replace with = (which drops every other listener) or clear with
/// null. Events only let outside code add and remove (public event) or only add through an
/// Add...Listener method (private event). Each On... method checks for null and then invokes, so
/// raising an event with no listener does nothing. Handlers run in the order they were added. If
/// one throws, the handlers after it do not run and the exception reaches whoever called the On...
/// method. Adding the same handler twice makes it run twice per raise. A handler that subscribes or
/// unsubscribes during a raise does not change that raise, because the delegate being invoked is
/// immutable. The lists are static and outlive scene loads, so a listener on a Unity object should
/// unsubscribe before that object is destroyed.
/// </summary>
public static class GUIEventManager
{
    #region LinkingDevices

    /// <summary>
    /// OnLinkingCodeUsed passes id and pass in that order without checking them, so null or empty
    /// strings reach listeners as given. A failed use goes to the separate error list below, so a
    /// screen that waits for either outcome has to subscribe to both lists.
    /// </summary>
    public static UnityAction<string, string> m_OnLinkingCodeUsedCallBack;
    public static UnityAction<string> m_OnLinkingCodeUsedWithErrorCallBack;
    /// <summary>
    /// The created code is passed once and not stored here, so a listener added after
    /// OnLinkingCodeCreated has run never sees that code.
    /// </summary>
    public static UnityAction<string> m_OnLinkingCodeCreatedCallBack;
    /// <summary>
    /// OnInstanceReload passes its int through without any range check, so zero or negative values
    /// reach listeners exactly as the caller gave them.
    /// </summary>
    public static UnityAction<int> m_OnInstanceReloadCallBack;

    /// <summary>
    /// Incoming requests and removals by the other side arrive on two separate lists with the same
    /// FriendInfo parameter. A handler meant for both has to be added to each.
    /// </summary>
    public static UnityAction<FriendInfo> m_OnIncomeFriendRequestCallBack;
    public static UnityAction<FriendInfo> m_OnFriendRemovedMeRequestCallBack;
    /// <summary>
    /// Both lists are passed by reference and nothing here copies them. A listener that edits
    /// either list changes what every later listener in the same raise receives.
    /// </summary>
    public static UnityAction<List<FriendInfo>, List<FriendInfo>> m_OnFriendsFullInfoLoadedCallBack;
    public static UnityAction<FriendInfo> m_OnFriendRequestAcceptedCallBack;
    public static UnityAction<FriendInfo> m_OnAcceptedFriendRequestCallBack;

    public static void OnLinkingCodeUsed(string id, string pass)
    {
        if (m_OnLinkingCodeUsedCallBack != null) { m_OnLinkingCodeUsedCallBack(id, pass); }
    }

    public static void OnLinkingCodeUsedWithError(string error)
    {
        if (m_OnLinkingCodeUsedWithErrorCallBack != null) { m_OnLinkingCodeUsedWithErrorCallBack(error); }
    }

    public static void OnLinkingCodeCreated(string code)
    {
        if (m_OnLinkingCodeCreatedCallBack != null) { m_OnLinkingCodeCreatedCallBack(code); }
    }

    public static void OnInstanceReload(int sec)
    {
        if (m_OnInstanceReloadCallBack != null) { m_OnInstanceReloadCallBack(sec); }
    }

    public static void OnIncomeFriendRequest(FriendInfo friend)
    {
        if (m_OnIncomeFriendRequestCallBack != null) { m_OnIncomeFriendRequestCallBack(friend); }
    }

    public static void OnFriendRemovedMeRequest(FriendInfo friend)
    {
        if (m_OnFriendRemovedMeRequestCallBack != null) { m_OnFriendRemovedMeRequestCallBack(friend); }
    }

    /// <summary>
    /// Friends and pending requests arrive as two separate lists in one call.
    /// </summary>
    public static void OnFriendsFullInfoLoaded(List<FriendInfo> friends, List<FriendInfo> requests)
    {
        if (m_OnFriendsFullInfoLoadedCallBack != null) { m_OnFriendsFullInfoLoadedCallBack(friends, requests); }
    }

    public static void OnFriendRequestAccepted(FriendInfo friend)
    {
        if (m_OnFriendRequestAcceptedCallBack != null) { m_OnFriendRequestAcceptedCallBack(friend); }
    }

    /// <summary>
    /// This event and OnFriendRequestAccepted keep separate listener lists. Raising one never
    /// raises the other.
    /// </summary>
    public static void OnAcceptedFriendRequestCallBack(FriendInfo friend)
    {
        if (m_OnAcceptedFriendRequestCallBack != null) { m_OnAcceptedFriendRequestCallBack(friend); }
    }

    #endregion LinkingDevices

    #region Resource

    /// <summary>
    /// OnStorageRscChg does not compare the current value with the maximum, and a maximum of zero
    /// passes through too. A listener that computes a fill ratio such as currVal / maxVal has to
    /// guard that case itself.
    /// </summary>
    public static UnityAction<StorageType, int, int> m_OnResourceChgClbck;
    /// <summary>
    /// Only the PriceType reaches listeners. No amount or success flag travels with a purchase
    /// notification.
    /// </summary>
    public static UnityAction<PriceType> m_OnResourcePurchaseClbck;
    /// <summary>
    /// A single purchase goes here, while the two dictionary lists below carry batches. Raising one
    /// kind does not raise the other.
    /// </summary>
    public static UnityAction<ShopParameters.InAppPurchase> m_OnCrystalsBoughtClbck;
    /// <summary>
    /// The dictionary is handed over by reference, so every listener in one raise sees the same
    /// instance, including any change an earlier listener made to it.
    /// </summary>
    public static UnityAction<Dictionary<ShopParameters.InAppPurchase, string>> m_OnInAppsBoughtClbck;
    public static UnityAction<Dictionary<ShopParameters.InAppPurchase, string>> m_OnInAppsFulFilledClbck;
    public static UnityAction m_OnResourceCollectClbck;
    /// <summary>
    /// Raised by OnFakeAnimateCrystalChange. This field has no m_ prefix and ends in Clbck while
    /// the raiser does not, so a search for uses needs both names.
    /// </summary>
    public static UnityAction<int> OnFakeAnimateCrystalChangeClbck;
    /// <summary>
    /// Raised by the method OnForceCrystalAnimationClbck, whose name is this field's name without
    /// m_. That method only raises and adds nothing to the list.
    /// </summary>
    public static UnityAction m_OnForceCrystalAnimationClbck;

    /// <summary>
    /// Listeners get the current value and the maximum together. Example: (type, 350, 1000) lets a
    /// listener show 350 of 1000 without looking the maximum up.
    /// </summary>
    public static void OnStorageRscChg(StorageType type, int currVal, int maxVal)
    {
        if (m_OnResourceChgClbck != null) { m_OnResourceChgClbck(type, currVal, maxVal); }
    }

    public static void OnResourcePurchase(PriceType pt)
    {
        if (m_OnResourcePurchaseClbck != null) { m_OnResourcePurchaseClbck(pt); }
    }

    public static void OnCrystalsBought(ShopParameters.InAppPurchase appPurchase)
    {
        if (m_OnCrystalsBoughtClbck != null) { m_OnCrystalsBoughtClbck(appPurchase); }
    }

    /// <summary>
    /// Bought and fulfilled purchases share a dictionary type but have separate listener lists.
    /// Raising one does not raise the other.
    /// </summary>
    public static void OnInAppsBought(Dictionary<ShopParameters.InAppPurchase, string> items)
    {
        if (m_OnInAppsBoughtClbck != null) { m_OnInAppsBoughtClbck(items); }
    }

    public static void OnInAppsFulFilled(Dictionary<ShopParameters.InAppPurchase, string> items)
    {
        if (m_OnInAppsFulFilledClbck != null) { m_OnInAppsFulFilledClbck(items); }
    }

    public static void OnResourceCollect()
    {
        if (m_OnResourceCollectClbck != null) { m_OnResourceCollectClbck(); }
    }

    /// <summary>
    /// addedValue is passed unchanged, so a negative amount reaches listeners as a negative change.
    /// Nothing here reads or writes a stored crystal count.
    /// </summary>
    public static void OnFakeAnimateCrystalChange(int addedValue)
    {
        if (OnFakeAnimateCrystalChangeClbck != null) { OnFakeAnimateCrystalChangeClbck(addedValue); }
    }

    public static void OnForceCrystalAnimationClbck()
    {
        if (m_OnForceCrystalAnimationClbck != null) { m_OnForceCrystalAnimationClbck(); }
    }

    #endregion

    #region Mail
    
    /// <summary>
    /// OnClaimMailReward passes the MailMessage as received. Claim and delete keep separate lists,
    /// so a claim raises no delete notification here.
    /// </summary>
    public static UnityAction<MailMessage> m_OnClaimRewardClbck;
    /// <summary>
    /// Because this field is private, OnDeleteMail below is the one place that raises it.
    /// </summary>
    private static UnityAction<MailMessage> m_OnDeleteMailClbck;
    public static UnityAction m_OnGetMailClbck;
    /// <summary>
    /// The string given to OnSeasonLeagueUpdate is passed through without any lookup, so listeners
    /// receive only the message id and not the message.
    /// </summary>
    public static UnityAction<string> m_OnSeasonLeagueUpdateClbck;

    public static void OnClaimMailReward(MailMessage msg)
    {
        if (m_OnClaimRewardClbck != null) { m_OnClaimRewardClbck(msg); }
    }

    /// <summary>
    /// The delete-mail list is private. This method is the only way in from outside, and there is
    /// no way to remove a listener from outside.
    /// </summary>
    public static void AddDeleteMailListener(UnityAction<MailMessage> ev) { m_OnDeleteMailClbck += ev; }
    public static void OnDeleteMail(MailMessage msg)
    {
        if (m_OnDeleteMailClbck != null) { m_OnDeleteMailClbck(msg); }
    }

    public static void OnGetMail()
    {
        if (m_OnGetMailClbck != null) { m_OnGetMailClbck(); }
    }

    public static void OnSeasonLeagueUpdate(string msgId)
    {
        if (m_OnSeasonLeagueUpdateClbck != null) { m_OnSeasonLeagueUpdateClbck(msgId); }
    }

    #endregion

    #region Building selection

    /// <summary>
    /// Selecting any building and changing the selected building are separate lists.
    /// OnAnyBuildingSelect does not raise OnSelectedBuildingChg, so a caller that needs both has to
    /// raise both.
    /// </summary>
    public static UnityAction m_OnAnyBuildingSelectClbck;
    public static UnityAction m_OnSelectedBuildingChgClbck;

    public static void OnAnyBuildingSelect()
    {
        if (m_OnAnyBuildingSelectClbck != null) { m_OnAnyBuildingSelectClbck(); }
    }

    public static void OnSelectedBuildingChg()
    {
        if (m_OnSelectedBuildingChgClbck != null) { m_OnSelectedBuildingChgClbck(); }
    }

    #endregion

    #region Battle arena

    /// <summary>
    /// A bool-returning delegate. When several handlers are attached, invoking it runs all of them
    /// and yields only the last one's result. OnPlayerInit and OnInitOtherPlayer discard even that,
    /// so handler return values have no effect here.
    /// </summary>
    public delegate bool GUIEventWithPlayerPrm(GamePlayer player, bool afterCreation);
    /// <summary>
    /// As a public event, outside code can add or remove handlers but cannot raise, replace or
    /// clear it. Raising goes through OnPlayerInit.
    /// </summary>
    public static event GUIEventWithPlayerPrm m_OnPlayerInitClbck;
    /// <summary>
    /// In this class it types m_OnQuestComplete and m_OnUpdateSlotIconClbck.
    /// </summary>
    public delegate void GUIEventWithIntPrm(int prm);
    /// <summary>
    /// In this class it types m_OnShieldBuy.
    /// </summary>
    public delegate void GUIEventWithStrPrm(string prm);
    /// <summary>
    /// The name lists int before string, but the parameters are (string value, int prm). Callers
    /// pass the string first.
    /// </summary>
    public delegate void GUIEventWithIntStrPrm(string value, int prm);
    /// <summary>
    /// As with GUIEventWithPlayerPrm, only the last handler's bool would be returned, and
    /// OnSceneLoadPlayerInit discards it.
    /// </summary>
    public delegate bool GUIEventLogicNoPrms();
    /// <summary>
    /// In this class it types m_OnBuildingDestroyClbck and m_OnBuildingDamageClbck.
    /// </summary>
    public delegate void GUIEventWithBaseObjPrm(BaseObject obj);
    public delegate void GUIEventWithGObjPrm(GameObject gobj);
    /// <summary>
    /// Events of this type are private and filled through Add...Listener, while the leaderboard and
    /// history lists further down are public UnityAction&lt;JSONClass&gt; fields. The two are
    /// distinct delegate types. A method can be added to either, but a delegate instance stored as
    /// one type cannot be added to a list of the other.
    /// </summary>
    public delegate void GUIEventWithJsonPrm(JSONClass json);
    /// <summary>
    /// Types both portal events. Enter and exit keep separate lists, each with its own Add method.
    /// </summary>
    public delegate void GUIEventWithScnPortalPrm(ScenePortal portal);
    /// <summary>
    /// Types m_OnQuestInfoClickClbck, which OnQuestInfoClick raises.
    /// </summary>
    public delegate void GUIEventWithQuestInfoPrm(FENNOVO.QuestInfo qinfo);
    public delegate void GUIEventWithGobjIntPrms(GameObject gobj, int index);
    /// <summary>
    /// Types m_OnCustomRequestClbck. The two callbacks come before the message, so handlers receive
    /// (accept, decline, message) in that order and choose which callback to run.
    /// </summary>
    public delegate void GUIEventWithRequestPrm(UnityAction accept, UnityAction decline, string message);
    /// <summary>
    /// Types both achievement lists. The int id and the RequestStatus reach listeners in that
    /// order.
    /// </summary>
    public delegate void GUIEventWthIntReqtStClbck(int id, RequestStatus status);
    /// <summary>
    /// Raising goes through OnInitOtherPlayer; outside code can only add or remove.
    /// </summary>
    public static event GUIEventWithPlayerPrm m_OnInitOtherPlayerClbck;
    /// <summary>
    /// As a public event, outside code can add and remove handlers here but cannot raise or clear
    /// it. OnSceneLoadPlayerInit is its raiser.
    /// </summary>
    public static event GUIEventLogicNoPrms m_OnSceneLoadPlayerInitClbck;
    

    /// <summary>
    /// afterCreation defaults to false. Example: OnPlayerInit(p) reaches handlers as (p, false),
    /// and OnPlayerInit(p, true) reaches them as (p, true).
    /// </summary>
    public static void OnPlayerInit(GamePlayer player, bool afterCreation = false)
    {
        if (m_OnPlayerInitClbck != null) { m_OnPlayerInitClbck(player, afterCreation); }
    }

    /// <summary>
    /// Other players use their own list, so a handler meant for both the player in OnPlayerInit and
    /// the others has to be added to m_OnPlayerInitClbck and m_OnInitOtherPlayerClbck separately.
    /// afterCreation has the same default of false.
    /// </summary>
    public static void OnInitOtherPlayer(GamePlayer player, bool afterCreation = false)
    {
        if (m_OnInitOtherPlayerClbck != null) { m_OnInitOtherPlayerClbck(player, afterCreation); }
    }

    public static void OnSceneLoadPlayerInit()
    {
        if (m_OnSceneLoadPlayerInitClbck != null) { m_OnSceneLoadPlayerInitClbck(); }
    }

    /// <summary>
    /// Listeners run after the prompt sound in OnArenaRequest, so a listener cannot stop or delay
    /// that sound.
    /// </summary>
    public static UnityAction m_OnArenaRequestClbck;
    public static void OnArenaRequest()
    {
        // The prompt sound plays on every call, before the listeners run and whether or not any
        // listener is registered.
        PlanetAmbientSounds.PlayAskForArena();
        if (m_OnArenaRequestClbck != null) { m_OnArenaRequestClbck(); }
    }

    public static UnityAction m_OnArenaCancelClbck;
    /// <summary>
    /// This runs both when called directly and at the end of OnArenaWasCanceled. Its listeners
    /// cannot tell from the call which of the two paths raised it.
    /// </summary>
    public static void OnArenaCancel()
    {
        if (m_OnArenaCancelClbck != null) { m_OnArenaCancelClbck(); }
    }

    /// <summary>
    /// Private, with AddArenaConfirmListener as the one way in and no way to remove a handler once
    /// it is added.
    /// </summary>
    private static event GUIEventWithIntStrPrm m_OnArenaConfirmClbck;
    public static void AddArenaConfirmListener(GUIEventWithIntStrPrm ev) { m_OnArenaConfirmClbck += ev; }
    /// <summary>
    /// The scene is passed before the time, following the (string, int) order of
    /// GUIEventWithIntStrPrm.
    /// </summary>
    public static void OnArenaConfirm(string scene, int time)
    {
        if (m_OnArenaConfirmClbck != null) { m_OnArenaConfirmClbck(scene, time); }
    }

    public static UnityAction m_OnArenaWasCanceled;
    public static void OnArenaWasCanceled()
    {
        if (m_OnArenaWasCanceled != null) { m_OnArenaWasCanceled(); }
        // OnArenaCancel runs after this event's own listeners. One OnArenaWasCanceled call
        // therefore notifies m_OnArenaWasCanceled listeners first and m_OnArenaCancelClbck
        // listeners second. A handler registered on both is called twice.
        OnArenaCancel();
    }

    /// <summary>
    /// The excluded flag is passed unchanged. Listeners get the same call for either value and have
    /// to branch on it.
    /// </summary>
    public static UnityAction<bool> m_OnArenaConfirmFailed;
    public static void OnArenaConfirmFailed(bool excluded)
    {
        if (m_OnArenaConfirmFailed != null) { m_OnArenaConfirmFailed(excluded); }
    }

    public static UnityAction m_OnArenaAcceptClbck;
    /// <summary>
    /// Click PLAY in confirm forming dialogue.
    /// </summary>
    public static void OnArenaAccept()
    {
        if (m_OnArenaAcceptClbck != null) { m_OnArenaAcceptClbck(); }
    }

    /// <summary>
    /// The reason string is passed as received, null or empty included.
    /// </summary>
    public static UnityAction<string> m_OnArenaSceneCreateFailClbck;
    public static void OnArenaSceneCreateFail(string reason)
    {
        if (m_OnArenaSceneCreateFailClbck != null) { m_OnArenaSceneCreateFailClbck(reason); }
    }

    /// <summary>
    /// Every listener in one raise shares the same JSONClass instance, so a listener that edits it
    /// changes what later listeners read.
    /// </summary>
    public static UnityAction<JSONClass> m_OnArenaSceneIsReadyClbck;
    public static void OnArenaSceneIsReady(JSONClass json)
    {
        if (m_OnArenaSceneIsReadyClbck != null) { m_OnArenaSceneIsReadyClbck(json); }
    }

    #endregion Battle Arena

    #region BaseObject

    /// <summary>
    /// OnObjCreate feeds only this list. It does not use the info-creation queue below, so a
    /// creation raised before any listener exists is not stored and is lost.
    /// </summary>
    public static UnityAction<BaseObject> m_OnObjCreateClbck;
    public static UnityAction<BaseObject> m_OnObjHPChangeClbck;
    /// <summary>
    /// OnObjEffectClbk passes the effect type and its float time in that order, with no check on
    /// the time value.
    /// </summary>
    public static UnityAction<BaseObject, FENNOVO.EffectStatusInfo.EffectType, float> m_OnObjEffectClbk;
    public static UnityAction<BaseObject, BuffAbsorbDamage> m_OnObjBuffAbsorbDamageClbk;
    public static UnityAction<BaseObject> m_OnObjTagVsbChangeClbck;
    public static UnityAction<BaseObject> m_OnObjectHlDmLblCreateClbck;
    /// <summary>
    /// The bool from OnObjKilled arrives as delayedKill, and listeners get the same call for either
    /// value.
    /// </summary>
    public static UnityAction<BaseObject, bool> m_OnObjKilledClbck;
    public static UnityAction<BaseObject> m_OnObjRessurectClbck;
    /// <summary>
    /// Destroy has its own list. OnObjectDestroy raises nothing on the kill or HP lists.
    /// </summary>
    public static UnityAction<BaseObject> m_OnObjectDestroyClbck;
    /// <summary>
    /// This is private so that every subscriber goes through SubscribeForHPBars and receives the
    /// queued objects.
    /// </summary>
    private static UnityAction<BaseObject, bool, bool> m_OnObjInfoCreateClbck;
    /// <summary>
    /// OnBarHide does not use the delayed queue. Unlike info creation, a hide raised before any
    /// listener exists is dropped.
    /// </summary>
    public static UnityAction<BaseObject, bool> m_OnBarHideClbck;
    public static UnityAction m_OnResetScoresClbck;
    public static UnityAction m_OnClearPlayersClbck;
    /// <summary>
    /// Add, remove and avatar-add keep three separate lists for PlayersInfo. OnPlayersInfoAdd does
    /// not raise the avatar list.
    /// </summary>
    public static UnityAction<PlayersInfo> m_OnPlayersInfoAddClbck;
    public static UnityAction<PlayersInfo> m_OnPlayersInfoRemoveClbck;
    public static UnityAction<PlayersInfo> m_OnPlayersInfoAvatarAddClbck;

    public static void OnObjCreate(BaseObject bobj)
    {
        if (m_OnObjCreateClbck != null) { m_OnObjCreateClbck(bobj); }
    }

    /// <summary>
    /// GUIEventManager.OnHPChange -> notify subscribers after BO changes HP state
    /// </summary>
    /// <param name="obj"></param>
    public static void OnObjHPChange(BaseObject obj)
    {
        if (m_OnObjHPChangeClbck != null) { m_OnObjHPChangeClbck(obj); }
    }

    /// <summary>
    /// Notify with every effect.
    /// </summary>
    /// <param name="baseObject">Base object.</param>
    /// <param name="name">Name.</param>
    /// <param name="time">Time.</param>
    public static void OnObjEffectClbk(BaseObject baseObject, FENNOVO.EffectStatusInfo.EffectType name, float time)
    {
        if (m_OnObjEffectClbk != null)
            m_OnObjEffectClbk(baseObject, name, time);
    }

    public static void OnObjBuffAbsorbDamageClbk(BaseObject baseObject, BuffAbsorbDamage buff)
    {
        if (m_OnObjBuffAbsorbDamageClbk != null)
            m_OnObjBuffAbsorbDamageClbk(baseObject, buff);
    }

    public static void OnObjTagVsbChange(BaseObject obj)
    {
        if (m_OnObjTagVsbChangeClbck != null)
            m_OnObjTagVsbChangeClbck(obj);
    }

    public static void OnObjKilled(BaseObject bobj, bool delayedKill)
    {
        if (m_OnObjKilledClbck != null)
            m_OnObjKilledClbck(bobj, delayedKill);
    }

    public static void OnObjRessurect(BaseObject bobj)
    {
        if (m_OnObjRessurectClbck != null)
            m_OnObjRessurectClbck(bobj);
    }

    public static void OnObjectDestroy(BaseObject obj)
    {
        if (m_OnObjectDestroyClbck != null)
            m_OnObjectDestroyClbck(obj);
    }

    /// <summary>
    /// Subscribe for HP bars creating events
    /// </summary>
    public static void SubscribeForHPBars(UnityAction<BaseObject, bool, bool> action)
    {
        // The action is added before the queue is replayed. An OnObjInfoCreate raised from inside
        // the replay therefore goes straight to listeners and is not added to the list being
        // walked. Example: if three objects are created before the first subscription, that
        // subscriber gets three calls of (obj, true, true). The queue is then empty, so a second
        // subscriber gets none of them.
        m_OnObjInfoCreateClbck += action;
        // Count is read again on every pass. If the action throws partway, the Clear below is
        // never reached: the action stays registered, the objects stay queued, and the next
        // SubscribeForHPBars replays all of them, including those already delivered.
        for (int i = 0; i < m_DelayedBars.Count; i++)
        {
            // The queued object goes to the new action alone, not through m_OnObjInfoCreateClbck.
            action(m_DelayedBars[i], true, true);
        }
        // Clearing here makes the replay one-shot. Only the first subscriber ever sees the objects
        // queued before it, and every later subscriber starts from an empty list.
        m_DelayedBars.Clear();
    }

    /// <summary>
    /// Holds objects whose info creation was raised before any HP-bar subscriber existed. It fills
    /// only while m_OnObjInfoCreateClbck is null and is emptied by the first SubscribeForHPBars
    /// call. It is a plain List with no locking, so raising and subscribing have to happen on the
    /// same thread.
    /// </summary>
    private static List<BaseObject> m_DelayedBars = new List<BaseObject>();
    /// <summary>
    /// Raises the HP-bar creation event, or queues the object if no subscriber exists yet. Only the
    /// object is queued; namenLevel and bar are dropped, and SubscribeForHPBars later replays each
    /// queued object with both set to true. An object raised twice before any subscriber exists is
    /// queued twice and replayed twice.
    /// </summary>
    public static void OnObjInfoCreate(BaseObject obj, bool namenLevel, bool bar)
    {
        // Once any HP-bar listener is registered, nothing more is queued. Delivery goes straight
        // to the listeners with the caller's flags.
        if (m_OnObjInfoCreateClbck != null)
        {
            m_OnObjInfoCreateClbck(obj, namenLevel, bar);
        }
        else
        {
            // Example: OnObjInfoCreate(a, false, true) with no listener stores only a. A later
            // subscriber then gets (a, true, true), not the false the caller passed.
            m_DelayedBars.Add(obj);
        }
    }

    public static void OnBarHide(BaseObject obj, bool hide)
    {
        if (m_OnBarHideClbck != null)
        {
            m_OnBarHideClbck(obj, hide);
        }
    }

    #region Lights

    /// <summary>
    /// Private and filled only through AddResetLightsListener. OnResetLights raises it and does
    /// nothing while it is empty.
    /// </summary>
    private static event EventManager.EventWithNoParameters m_OnResetLightsClbck;
    public static void AddResetLightsListener(EventManager.EventWithNoParameters ev) { m_OnResetLightsClbck += ev; }
    public static void OnResetLights() { if (m_OnResetLightsClbck != null) { m_OnResetLightsClbck(); } }

    #endregion

    /// <summary>
    /// Scores reset at the HUD
    /// </summary>
    public static void OnResetScores()
    {
        if (m_OnResetScoresClbck != null) { m_OnResetScoresClbck(); }
    }

    public static void OnClearPLayers()
    {
        if (m_OnClearPlayersClbck != null) { m_OnClearPlayersClbck(); }
    }

    public static void OnPlayersInfoAdd(PlayersInfo pinfo)
    {
        if (m_OnPlayersInfoAddClbck != null) { m_OnPlayersInfoAddClbck(pinfo); }
    }

    public static void OnPlayersInfoRemove(PlayersInfo pinfo)
    {
        if (m_OnPlayersInfoRemoveClbck != null) { m_OnPlayersInfoRemoveClbck(pinfo); }
    }

    public static void OnPlayersInfoAvatarAdd(PlayersInfo pinfo)
    {
        if (m_OnPlayersInfoAvatarAddClbck != null) { m_OnPlayersInfoAvatarAddClbck(pinfo); }
    }

    #endregion

    #region Labels

    /// <summary>
    /// OnArenaInfoLoad carries no data to its listeners.
    /// </summary>
    public static UnityAction m_OnArenaInfoLoadClbck;
    public static void OnArenaInfoLoad()
    {
        if (m_OnArenaInfoLoadClbck != null) { m_OnArenaInfoLoadClbck(); }
    }

    /// <summary>
    /// Private and filled only through AddLabelCreateListener, with no way to remove a handler.
    /// </summary>
    private static event LabelEvent m_OnLabelCreateClbck;
    /// <summary>
    /// OnLabelCreate always passes heal explicitly, so this delegate's own default of false applies
    /// only to code that invokes a LabelEvent directly.
    /// </summary>
    public delegate void LabelEvent(BaseObject obj, float value, bool heal = false);
    public static void AddLabelCreateListener(LabelEvent ev) { m_OnLabelCreateClbck += ev; }
    /// <summary>
    /// Example: OnLabelCreate(obj, 25f) reaches every handler as (obj, 25f, false), and
    /// OnLabelCreate(obj, 25f, true) as (obj, 25f, true).
    /// </summary>
    public static void OnLabelCreate(BaseObject obj, float value, bool heal = false)
    {
        if (m_OnLabelCreateClbck != null) { m_OnLabelCreateClbck(obj, value, heal); }
    }

    /// <summary>
    /// Blocked hits have their own list. OnLabelBlock does not raise the label-create event.
    /// </summary>
    public static UnityAction<BaseObject> m_OnLabelBlock;
    public static void OnLabelBlock(BaseObject baseObject)
    {
        if(m_OnLabelBlock != null)
            m_OnLabelBlock(baseObject);
    }
        
    #endregion

    #region Arena

    /// <summary>
    /// One ArenaObject per call, passed without any check.
    /// </summary>
    public static UnityAction<ArenaObject> m_OnArenaMapObjectChgClbck;
    public static void OnArenaMapObjectChg(ArenaObject obj) { if (m_OnArenaMapObjectChgClbck != null) { m_OnArenaMapObjectChgClbck(obj); } }

    /// <summary>
    /// OnArenaScoresAdd passes colorNum and then scr. scr is a ushort, so one raise can carry from
    /// 0 to 65535 points.
    /// </summary>
    public static UnityAction<int, ushort> m_OnArenaScoresAddClbck;
    /// <summary>
    /// Add scores from a player
    /// </summary>
    /// <param name="scr">Scores</param>
    public static void OnArenaScoresAdd(int colorNum, ushort scr) { if (m_OnArenaScoresAddClbck != null) { m_OnArenaScoresAddClbck(colorNum, scr); } }
    #endregion

    #region Construct

    /// <summary>
    /// A public event of UnityAction type. Outside code can add or remove handlers but cannot raise
    /// or overwrite the list. OnConstructTimerSwitch is the way to raise it.
    /// </summary>
    public static event UnityAction<BuildingBase, bool> m_OnConstructTimerSwitchClbck;
    /// <summary>
    /// Types the timer-destroy event, which is public, and the approach and retreat events, which
    /// are private with Add methods and no remove.
    /// </summary>
    public delegate void BuildingEvent(BuildingBase building);
    /// <summary>
    /// A public event: outside code can add and remove handlers, and OnTimerDestroy raises it.
    /// </summary>
    public static event BuildingEvent m_OnTimerDestroyListener;
    /// <summary>
    /// Approach and retreat are separate lists. Raising one never raises the other.
    /// </summary>
    private static event BuildingEvent m_OnBuildingApproach;
    private static event BuildingEvent m_OnBuildingRetreat;

    public static void OnTimerDestroy(BuildingBase building)
    {
        if (m_OnTimerDestroyListener != null) { m_OnTimerDestroyListener(building); }
    }

    /// <summary>
    /// OnConstructTimerSwitch
    /// </summary>
    public static void OnConstructTimerSwitch(BuildingBase building, bool showtimer)
    {
        if (m_OnConstructTimerSwitchClbck != null) { m_OnConstructTimerSwitchClbck(building, showtimer); }
    }

    /// <summary>
    /// Add Listener for building approach event
    /// </summary>
    /// <param name="ev"></param>
    public static void AddBuildingApproachListener(BuildingEvent ev) { m_OnBuildingApproach += ev; }

    /// <summary>
    /// Add Listener for building retreat event
    /// </summary>
    /// <param name="ev"></param>
    public static void AddBuildingRetreatListener(BuildingEvent ev) { m_OnBuildingRetreat += ev; }

    /// <summary>
    /// OnBuildingApproach
    /// </summary>
    public static void OnBuildingApproach(BuildingBase building)
    {
        if (m_OnBuildingApproach != null) { m_OnBuildingApproach(building); }
    }

    /// <summary>
    /// OnBuildingRetreat
    /// </summary>
    public static void OnBuildingRetreat(BuildingBase building)
    {
        if (m_OnBuildingRetreat != null) { m_OnBuildingRetreat(building); }
    }

    #endregion

    #region User Message

    /// <summary>
    /// String and string name the same type, so handlers written with either match this delegate.
    /// </summary>
    public delegate void MessageEvent(String text, FENNOVO.GUICanvasMessage.Kind type);
    private static event MessageEvent m_OnMessageShowClbck;
    public static void AddMessageShowListener(MessageEvent ev) { m_OnMessageShowClbck += ev; }
    /// <summary>
    /// Example: OnMessageShow("Saved") reaches handlers as ("Saved", Kind.Normal). Any other kind
    /// has to be passed explicitly.
    /// </summary>
    public static void OnMessageShow(String text, FENNOVO.GUICanvasMessage.Kind type = FENNOVO.GUICanvasMessage.Kind.Normal)
    {
        if (m_OnMessageShowClbck != null) { m_OnMessageShowClbck(text, type); }
    }

    #endregion

    #region Scene Initializer

    /// <summary>
    /// Private and filled through AddAllAttackBuildingsInitListener. Nothing is stored, so a
    /// listener added after OnAllAttackBuildingsInit has run does not hear of it.
    /// </summary>
    private static event EventManager.EventWithNoParameters m_OnAllAttackBuildingsInitClbck;
    public static void AddAllAttackBuildingsInitListener(EventManager.EventWithNoParameters ev) { m_OnAllAttackBuildingsInitClbck += ev; }
    
    public static void OnAllAttackBuildingsInit()
    {
        if (m_OnAllAttackBuildingsInitClbck != null) { m_OnAllAttackBuildingsInitClbck(); }
    }

    #endregion

    #region Guilds

    /// <summary>
    /// Guild init and guild info load are separate lists. OnGuildInit does not raise
    /// OnGuildInfoLoad.
    /// </summary>
    public static UnityAction m_OnGuildInitClbck;
    public static void OnGuildInit() { if (m_OnGuildInitClbck != null) { m_OnGuildInitClbck(); } }

    public static UnityAction m_OnGuildInfoLoadClbck;
    public static void OnGuildInfoLoad()
    {
        if (m_OnGuildInfoLoadClbck != null) { m_OnGuildInfoLoadClbck(); }
    }

    /// <summary>
    /// The new level is not compared with any old value, so a raise with an unchanged level still
    /// reaches listeners.
    /// </summary>
    public static UnityAction<int> m_OnGuildLevelChangedClbck;
    public static void OnGuildLevelChanged(int newLevel)
    {
        if (m_OnGuildLevelChangedClbck != null) { m_OnGuildLevelChangedClbck(newLevel); }
    }

    /// <summary>
    /// The same holds for rank: the raiser does not check that the rank differs.
    /// </summary>
    public static UnityAction<CommonParameters.GuildsInfo.GuildRankInfo.Rank> m_OnGuildRankChangedClbck;
    public static void OnGuildRankChanged(CommonParameters.GuildsInfo.GuildRankInfo.Rank newRank)
    {
        if (m_OnGuildRankChangedClbck != null) { m_OnGuildRankChangedClbck(newRank); }
    }

    public static UnityAction m_OnGuildDeleteClbck;
    public static void OnGuildDelete()
    {
        if (m_OnGuildDeleteClbck != null) { m_OnGuildDeleteClbck(); }
    }

    /// <summary>
    /// Types m_OnGuildJoinClbck. Handlers get only the args, because OnGuildJoin drops the sender.
    /// </summary>
    public delegate void GUIEventGuildJoin(OnJoinedEventArgs args);
    private static event GUIEventGuildJoin m_OnGuildJoinClbck;
    public static void AddGuildJoinListener(GUIEventGuildJoin ev) { m_OnGuildJoinClbck += ev; }
    /// <summary>
    /// The (object sender, args) shape lets this method be attached directly to an event with the
    /// usual sender-plus-args signature. sender is discarded and only args reach listeners.
    /// </summary>
    public static void OnGuildJoin(object sender, OnJoinedEventArgs args)
    {
        if (m_OnGuildJoinClbck != null) { m_OnGuildJoinClbck(args); }
    }

    /// <summary>
    /// OnGuildMemberRemove passes only the member id string.
    /// </summary>
    public static UnityAction<string> m_OnGuildMemberRemoveClbck;
    public static void OnGuildMemberRemove(string id)
    {
        if (m_OnGuildMemberRemoveClbck != null) { m_OnGuildMemberRemoveClbck(id); }
    }

    /// <summary>
    /// Raised by OnGuildCreateFail. No reason travels with the failure.
    /// </summary>
    public static UnityAction m_CreateGuildFailClbck;
    public static void OnGuildCreateFail()
    {
        if (m_CreateGuildFailClbck != null) { m_CreateGuildFailClbck(); }
    }

    /// <summary>
    /// Search results and random results keep separate lists of the same delegate type. Each is
    /// private, with its own Add method and no remove.
    /// </summary>
    private static event GUIEventWithJsonPrm m_OnSearchGuildResultsClbck;
    public static void AddSearchGuildResultsListener(GUIEventWithJsonPrm ev) { m_OnSearchGuildResultsClbck += ev; }
    public static void OnSearchGuildResults(JSONClass json)
    {
        if (m_OnSearchGuildResultsClbck != null) { m_OnSearchGuildResultsClbck(json); }
    }

    private static event GUIEventWithJsonPrm m_OnRandomGuildsResultsClbck;
    public static void AddRandomGuildsResultListener(GUIEventWithJsonPrm ev) { m_OnRandomGuildsResultsClbck += ev; }
    public static void OnRandomGuildsResult(JSONClass json)
    {
        if (m_OnRandomGuildsResultsClbck != null) { m_OnRandomGuildsResultsClbck(json); }
    }

    #endregion

    #region Chat

    /// <summary>
    /// OnInitChat passes the player id string unchanged.
    /// </summary>
    public static UnityAction<string> m_OnInitChatClbck;
    public static void OnInitChat(string playerId)
    {
        if (m_OnInitChatClbck != null) { m_OnInitChatClbck(playerId); }
    }

    public static UnityAction<OnLoginEventArgs> m_OnChatLoginClbck;
    /// <summary>
    /// sender is discarded; listeners receive only the login args.
    /// </summary>
    public static void OnChatLogin(object sender, OnLoginEventArgs args)
    {
        if (m_OnChatLoginClbck != null) { m_OnChatLoginClbck(args); }
    }
    
    /// <summary>
    /// Raised by the method OnEnabledChatLogsClbck, whose name is this field's name without m_.
    /// </summary>
    public static UnityAction<bool> m_OnEnabledChatLogsClbck;

    public static void OnEnabledChatLogsClbck(bool enable)
    {
        if (m_OnEnabledChatLogsClbck != null)
        {
            m_OnEnabledChatLogsClbck(enable);
        }
    }

    /// <summary>
    /// A ban that carries a player id and the argument-less ban below (m_OnBannedFromChatClbck,
    /// raised by OnBanned) are separate lists.
    /// </summary>
    public static UnityAction<string> m_OnPlayerWasBannedClbck;
    public static void OnPlayerWasBanned(string id)
    {
        if (m_OnPlayerWasBannedClbck != null) { m_OnPlayerWasBannedClbck(id); }
    }

    public static UnityAction m_OnBannedFromChatClbck;
    public static void OnBanned()
    {
        if (m_OnBannedFromChatClbck != null) { m_OnBannedFromChatClbck(); }
    }

    public static UnityAction<OnDisconnectArgs> m_OnChatDisconnectClbck;
    /// <summary>
    /// sender is discarded; listeners receive only the disconnect args.
    /// </summary>
    public static void OnChatDisconnect(object sender, OnDisconnectArgs args)
    {
        if (m_OnChatDisconnectClbck != null) { m_OnChatDisconnectClbck(args); }
    }

    public static UnityAction<ChatRoom> m_OnChatRoomJoinClbck;
    /// <summary>
    /// sender is discarded; listeners receive only the joined room, not the whole args.
    /// </summary>
    public static void OnChatRoomJoin(object sender, OnJoinedRoomArgs args)
    {
        // args and args.Room are dereferenced here before the listener check, so both must be
        // non-null even when nobody listens. The room type is logged on every join.
        Debug.Log("room joined: " + args.Room.GetChatType());
        if (m_OnChatRoomJoinClbck != null) { m_OnChatRoomJoinClbck(args.Room); }
    }

    /// <summary>
    /// Passes the room type given by the caller. OnChatRoomJoin above does not raise this event
    /// itself.
    /// </summary>
    public static UnityAction<ChatRoom.ChatType> m_OnChatHistoryClearAfterRoomJoinClbck;
    public static void OnChatHistoryClearAfterRoomJoin(ChatRoom.ChatType roomType)
    {
        if (m_OnChatHistoryClearAfterRoomJoinClbck != null) { m_OnChatHistoryClearAfterRoomJoinClbck(roomType); }
    }

    /// <summary>
    /// Clearing after a player change passes the player id, while clearing after a room join passes
    /// a ChatType. The two are separate lists.
    /// </summary>
    public static UnityAction<string> m_OnChatHistoryClearAfterPlayerChange;
    public static void OnChatHistoryClearAfterPlayerChange(string playerId)
    {
        if (m_OnChatHistoryClearAfterPlayerChange != null) { m_OnChatHistoryClearAfterPlayerChange(playerId); }
    }

    /// <summary>
    /// Raised by the method OnChatHistoryCstMtchMessRemoveClbck, which takes no arguments.
    /// </summary>
    public static UnityAction m_OnChatHistoryCstMtchMessRemoveClbck;
    public static void OnChatHistoryCstMtchMessRemoveClbck()
    {
        if (m_OnChatHistoryCstMtchMessRemoveClbck != null) { m_OnChatHistoryCstMtchMessRemoveClbck(); }
    }

    #region Party

    /// <summary>
    /// Each party event pairs a delegate type with a private event and an Add method, with no
    /// remove. m_OnPartyJoinError is the one exception and is a public field.
    /// </summary>
    public delegate void GUIEventPartyLeave(OnLeavePartyArgs args);
    private static event GUIEventPartyLeave m_OnPartyLeave;
    public static void AddPartyLeaveListener(GUIEventPartyLeave ev) { m_OnPartyLeave += ev; }
    public static void OnPartyLeave(OnLeavePartyArgs args)
    {
        if (m_OnPartyLeave != null) { m_OnPartyLeave(args); }
    }

    /// <summary>
    /// OnPartyNumberSwitch passes pm1 and then pm2 in the order given, with no check that they
    /// differ.
    /// </summary>
    public delegate void GUIEventPartyNumberSwitch(PartyMember pm1, PartyMember pm2);
    private static event GUIEventPartyNumberSwitch m_OnPartyNumberSwitch;
    public static void AddPartyNumberSwitchListener(GUIEventPartyNumberSwitch ev) { m_OnPartyNumberSwitch += ev; }
    public static void OnPartyNumberSwitch(PartyMember pm1, PartyMember pm2)
    {
        if (m_OnPartyNumberSwitch != null) { m_OnPartyNumberSwitch(pm1, pm2); }
    }

    public delegate void GUIEventPartyOffline(OnOfflinePartyArgs args);
    private static event GUIEventPartyOffline m_OnPartyOffline;
    public static void AddPartyOfflineListener(GUIEventPartyOffline ev) { m_OnPartyOffline += ev; }
    public static void OnPartyOffline(OnOfflinePartyArgs args)
    {
        if (m_OnPartyOffline != null) { m_OnPartyOffline(args); }
    }

    public delegate void GUIEventPartyReject(OnDeclineInviteArgs args);
    private static event GUIEventPartyReject m_OnPartyReject;
    public static void AddPartyRejectListener(GUIEventPartyReject ev) { m_OnPartyReject += ev; }
    public static void OnPartyReject(OnDeclineInviteArgs args)
    {
        if (m_OnPartyReject != null) { m_OnPartyReject(args); }
    }

    public delegate void GUIEventPartyInvite(OnPartyInvitedEventArgs args);
    private static event GUIEventPartyInvite m_OnPartyInvite;
    public static void AddPartyInviteListener(GUIEventPartyInvite ev) { m_OnPartyInvite += ev; }
    public static void OnPartyInvite(OnPartyInvitedEventArgs args)
    {
        if (m_OnPartyInvite != null) { m_OnPartyInvite(args); }
    }

    public delegate void GUIEventPartyJoinError(OnPartyJoinErrorEventArgs args);
    /// <summary>
    /// A public delegate field, not an event. Outside code can overwrite it with =, dropping every
    /// other listener, or raise it directly.
    /// </summary>
    public static GUIEventPartyJoinError m_OnPartyJoinError;
    public static void OnPartyJoinError(OnPartyJoinErrorEventArgs args)
    {
        if (m_OnPartyJoinError != null) { m_OnPartyJoinError(args); }
    }

    public delegate void GUIEventPartyJoin(OnPartyJoinedEventArgs args);
    private static event GUIEventPartyJoin m_OnPartyJoin;
    public static void AddPartyJoinListener(GUIEventPartyJoin ev) { m_OnPartyJoin += ev; }
    public static void OnPartyJoin(OnPartyJoinedEventArgs args)
    {
        if (m_OnPartyJoin != null) { m_OnPartyJoin(args); }
    }

    public delegate void GUIEventPartyUpdateCharInfo(OnUpdatePartyMemberInfoArgs args);
    private static event GUIEventPartyUpdateCharInfo m_OnPartyUpdateCharInfo;
    public static void OnUpdateCharPartyInfo(OnUpdatePartyMemberInfoArgs args)
    {
        if (m_OnPartyUpdateCharInfo != null) { m_OnPartyUpdateCharInfo(args); }
    }
    /// <summary>
    /// This Add method comes after its raiser in the source. In C# the order of declaration makes
    /// no difference.
    /// </summary>
    public static void AddUpdateCharPartyInfoListener(GUIEventPartyUpdateCharInfo ev) {
        m_OnPartyUpdateCharInfo += ev;
    }
    #endregion

    #endregion

    #region GameMode

    /// <summary>
    /// Private and filled through AddAddClassListener. Its raiser, OnAddClass, sits further down,
    /// after the Battle Royale region.
    /// </summary>
    private static event EventManager.EventWithNoParameters m_OnAddClassClbck;
    public static void AddAddClassListener(EventManager.EventWithNoParameters ev) { m_OnAddClassClbck += ev; }

    #region Battle Royale

    /// <summary>
    /// The destroy, damage and flag Add methods are in this region, but their raisers
    /// OnBuildingDestroy, OnBuildingDamage and OnArenaFlagAction come after it.
    /// </summary>
    private static event GUIEventWithBaseObjPrm m_OnBuildingDestroyClbck;
    public static void AddBuildingDestroyListener(GUIEventWithBaseObjPrm ev) { m_OnBuildingDestroyClbck += ev; }

    private static event GUIEventWithBaseObjPrm m_OnBuildingDamageClbck;
    public static void AddBuildingDamageListener(GUIEventWithBaseObjPrm ev) { m_OnBuildingDamageClbck += ev; }

    private static event EventManager.EventWithNoParameters m_OnArenaFlagActionClbck;
    public static void AddArenaFlagActionListener(EventManager.EventWithNoParameters ev) { m_OnArenaFlagActionClbck += ev; }

    #endregion

    /// <summary>
    /// Ban-history results follow the same private JSON event pattern as the guild searches, with
    /// an Add method and no remove.
    /// </summary>
    private static event GUIEventWithJsonPrm m_OnSearchUserBansHistoryResultsClbck;
    public static void AddSearchUserBansHistoryResultsListener(GUIEventWithJsonPrm ev) { m_OnSearchUserBansHistoryResultsClbck += ev; }
    public static void OnSearchUserBansHistoryResults(JSONClass json)
    {
        if (m_OnSearchUserBansHistoryResultsClbck != null) { m_OnSearchUserBansHistoryResultsClbck(json); }
    }

    public static void OnAddClass()
    {
        if(m_OnAddClassClbck != null) { m_OnAddClassClbck();  }
    }

    public static void OnBuildingDestroy(BaseObject building)
    {
        if (m_OnBuildingDestroyClbck != null) { m_OnBuildingDestroyClbck(building); }
    }

    public static void OnBuildingDamage(BaseObject building)
    {
        if (m_OnBuildingDamageClbck != null) { m_OnBuildingDamageClbck(building); }
    }

    public static void OnArenaFlagAction()
    {
        if (m_OnArenaFlagActionClbck != null) { m_OnArenaFlagActionClbck(); }
    }

    #endregion

    #region Leaderboards
    /// <summary>
    /// The four leaderboard lists take the JSONClass as received. Top and around results for
    /// players and for guilds are separate, so a listener for all of them has to be added four
    /// times.
    /// </summary>
    public static UnityAction<JSONClass> m_OnTopPlayerResultsClbck;
    public static void OnTopPlayerResults(JSONClass json)
    {
        if (m_OnTopPlayerResultsClbck != null) { m_OnTopPlayerResultsClbck(json); }
    }
    public static UnityAction<JSONClass> m_OnPlayerAroundResultsClbck;
    public static void OnPlayerAroundResults(JSONClass json)
    {
        if (m_OnPlayerAroundResultsClbck != null) { m_OnPlayerAroundResultsClbck(json); }
    }

    public static UnityAction<JSONClass> m_OnTopGuildResultsClbck;
    public static void OnTopGuildResults(JSONClass json)
    {
        if (m_OnTopGuildResultsClbck != null) { m_OnTopGuildResultsClbck(json); }
    }
    public static UnityAction<JSONClass> m_OnGuildAroundResultsClbck;
    public static void OnGuildAroundResults(JSONClass json)
    {
        if (m_OnGuildAroundResultsClbck != null) { m_OnGuildAroundResultsClbck(json); }
    }

    #endregion

    /// <summary>
    /// Separate from m_OnLeagueMembersUpdateAnswerClbck further down. Raising one does not raise
    /// the other.
    /// </summary>
    public static UnityAction m_OnLeagueMembersUpdateClbck;
    public static void OnLeagueMembersUpdate()
    {
        if (m_OnLeagueMembersUpdateClbck != null) { m_OnLeagueMembersUpdateClbck(); }
    }

    #region Quests
    /// <summary>
    /// Quest add is a public field that can be replaced with =, while quest updates below are a
    /// public event that outside code can only add to or remove from.
    /// </summary>
    public static UnityAction<QuestBase> m_OnQuestAddClbck;
    public static void OnQuestAdd(QuestBase quest)
    {
        if (m_OnQuestAddClbck != null) { m_OnQuestAddClbck(quest); }
    }
    /// <summary>
    /// Outside code can only add or remove here; OnQuestUpdated raises it.
    /// </summary>
    public static event UnityAction<QuestBase> m_OnQuestUpdated;
    public static void OnQuestUpdated(QuestBase quest)
    {
        if (m_OnQuestUpdated != null) { m_OnQuestUpdated(quest); }
    }
    /// <summary>
    /// Outside code can only add or remove here; OnQuestComplete raises it.
    /// </summary>
    public static event GUIEventWithIntPrm m_OnQuestComplete;
    /// <summary>
    /// Completion carries only the int id, not the QuestBase that the add and update events carry.
    /// </summary>
    public static void OnQuestComplete(int questId)
    {
        if (m_OnQuestComplete != null) { m_OnQuestComplete(questId); }
    }
    /// <summary>
    /// Listeners get the quest together with the request status and are called for every status.
    /// </summary>
    public static UnityAction<QuestBase, RequestStatus> m_OnQuestClaimRewardClbck;
    public static void OnQuestClaimReward(QuestBase quest, RequestStatus status)
    {
        if (m_OnQuestClaimRewardClbck != null) { m_OnQuestClaimRewardClbck(quest, status); }
    }

    /// <summary>
    /// A reset reports the whole ScrollTaskGroup together with its status.
    /// </summary>
    public static UnityAction<ScrollTaskGroup, RequestStatus> m_OnScrollTaskResetClbck;
    
    public static void OnScrollTaskReset(ScrollTaskGroup group, RequestStatus status)
    {
        if (m_OnScrollTaskResetClbck != null) { m_OnScrollTaskResetClbck(group, status); }
    }

    /// <summary>
    /// No RequestStatus travels with a scroll task reward. Listeners get the quest and the drop
    /// info.
    /// </summary>
    public static UnityAction<QuestBase, DropChests.DropInfo> m_OnScrollTaskClaimRewardClbck;
    public static void OnScrollTaskClaimReward(QuestBase quest, DropChests.DropInfo drop)
    {
        if (m_OnScrollTaskClaimRewardClbck != null) { m_OnScrollTaskClaimRewardClbck(quest, drop); }
    }

    public static UnityAction m_OnScrollTasksRefreshedClbck;

    /// <summary>
    /// Raised by the method OnScrollTasksRefreshedClbck, whose name is this field's name without
    /// m_.
    /// </summary>
    public static void OnScrollTasksRefreshedClbck()
    {
        if (m_OnScrollTasksRefreshedClbck != null) { m_OnScrollTasksRefreshedClbck(); }
    }

    public static UnityAction<RequestStatus> m_OnSpeedUpScrollTaskClbck;

    public static void OnSpeedUpScrollTaskClbck(RequestStatus status)
    {
        if(m_OnSpeedUpScrollTaskClbck != null) { m_OnSpeedUpScrollTaskClbck(status); }
    }

    /// <summary>
    /// Daily quest rewards identify the quest by int id, unlike m_OnQuestClaimRewardClbck, which
    /// passes the QuestBase.
    /// </summary>
    public static UnityAction<int, RequestStatus> m_OnDailyQuestClaimRewardClbck;
    public static void OnDailyQuestClaimReward(int questId, RequestStatus status)
    {
        if (m_OnDailyQuestClaimRewardClbck != null) { m_OnDailyQuestClaimRewardClbck(questId, status); }
    }

    /// <summary>
    /// Private and filled through AddQuestInfoClickListener, with no remove.
    /// </summary>
    private static event GUIEventWithQuestInfoPrm m_OnQuestInfoClickClbck;
    public static void AddQuestInfoClickListener(GUIEventWithQuestInfoPrm ev) { m_OnQuestInfoClickClbck += ev; }
    public static void OnQuestInfoClick(FENNOVO.QuestInfo qinfo)
    {
        if (m_OnQuestInfoClickClbck != null) { m_OnQuestInfoClickClbck(qinfo); }
    }
    #endregion

    #region Builders
    public static UnityAction m_OnGameTypeChangeClbck;
    public static void OnGameTypeChange()
    {
        // While RUI.GUIManager.m_MyGameManager is null, the event is dropped, not deferred.
        // Listeners do not learn of a change raised during that time.
        if (FENNOVO.GUIManager.m_MyGameManager == null)
            return;

        if (m_OnGameTypeChangeClbck != null) { m_OnGameTypeChangeClbck(); }
    }

    /// <summary>
    /// The event is declared before its delegate type. C# resolves both regardless of that order.
    /// </summary>
    private static event GUIEventWithItemReqtStPrm m_OnStoreItemBuy;
    public delegate void GUIEventWithItemReqtStPrm(ItemBase item, RequestStatus status);
    public static void AddStoreItemBuyListener(GUIEventWithItemReqtStPrm ev) { m_OnStoreItemBuy += ev; }
    public static void OnStoreItemBuy(ItemBase item, RequestStatus status)
    {
        if (m_OnStoreItemBuy != null) { m_OnStoreItemBuy(item, status); }
    }

    /// <summary>
    /// Private and filled through AddShieldBuyListener. The shield arrives only as a string.
    /// </summary>
    private static event GUIEventWithStrPrm m_OnShieldBuy;
    public static void AddShieldBuyListener(GUIEventWithStrPrm ev) { m_OnShieldBuy += ev; }
    public static void OnShieldBuy(string shield)
    {
        if (m_OnShieldBuy != null) { m_OnShieldBuy(shield); }
    }

    /// <summary>
    /// Like the other RequestStatus events, listeners are told about both outcomes and have to read
    /// status before acting.
    /// </summary>
    public static UnityAction<RequestStatus> m_BuilderBuyClbck;
    public static void OnBuilderBuy(RequestStatus status)
    {
        if (m_BuilderBuyClbck != null) { m_BuilderBuyClbck(status); }
    }
    /// <summary>
    /// Raised by OnBuilderChange.
    /// </summary>
    public static UnityAction m_BuildeChangeClbck;
    public static void OnBuilderChange()
    {
        if (m_BuildeChangeClbck != null) { m_BuildeChangeClbck(); }
    }

    /// <summary>
    /// Raised by the method OnBusyBuilderCountChangClbck. No count travels with it.
    /// </summary>
    public static UnityAction m_BusyBuilderCountChangClbck;
    public static void OnBusyBuilderCountChangClbck()
    {
        if (m_BusyBuilderCountChangClbck != null)
        {
            m_BusyBuilderCountChangClbck();
        }
    }

    #endregion

    #region Achievements

    /// <summary>
    /// Completion and reward receipt are separate private lists with the same delegate type.
    /// Neither has a remove method.
    /// </summary>
    private static event GUIEventWthIntReqtStClbck m_AchieveCompleteClbck;
    public static void AddAchieveCompleteListener(GUIEventWthIntReqtStClbck ev) { m_AchieveCompleteClbck += ev; }
    public static void OnAchieveComplete(int id, RequestStatus status)
    {
        if (m_AchieveCompleteClbck != null) { m_AchieveCompleteClbck(id, status); }
    }

    private static event GUIEventWthIntReqtStClbck m_RewardReceiveClbck;
    public static void AddRewardReceiveListener(GUIEventWthIntReqtStClbck ev)
    {
        m_RewardReceiveClbck += ev;
    }
    public static void OnRewardReceive(int id, RequestStatus status)
    {
        if (m_RewardReceiveClbck != null) { m_RewardReceiveClbck(id, status); }
    }
    #endregion

    #region Base_changes
    /// <summary>
    /// Enter and exit are separate private lists, each with its own Add method and no remove.
    /// </summary>
    private static event GUIEventWithScnPortalPrm m_OnScenePortalEnterClbck;
    private static event GUIEventWithScnPortalPrm m_OnScenePortalExitClbck;
    public static void AddScenePortalEnterListener(GUIEventWithScnPortalPrm ev) { m_OnScenePortalEnterClbck += ev; }
    public static void OnScenePortalEnter(ScenePortal portal)
    {
        if (m_OnScenePortalEnterClbck != null)
            m_OnScenePortalEnterClbck(portal);
    }
    public static void AddScenePortalExitListener(GUIEventWithScnPortalPrm ev) { m_OnScenePortalExitClbck += ev; }
    public static void OnScenePortalExit(ScenePortal portal)
    {
        if (m_OnScenePortalExitClbck != null) 
            m_OnScenePortalExitClbck(portal);
    }
    #endregion

    #region GameManager

    /// <summary>
    /// Private, with AddGameManagerDestroyListener to add a handler and
    /// RemoveGameManagerDestroyListener to take it off again.
    /// </summary>
    private static event EventManager.EventWithNoParameters m_OnGameManagerDestroyClbck;
    public static void AddGameManagerDestroyListener(EventManager.EventWithNoParameters ev)
    {
        m_OnGameManagerDestroyClbck += ev;
    }

    /// <summary>
    /// Removing a handler that is not registered does nothing. If the handler was added twice, one
    /// removal takes off only its last occurrence, so it still runs once. This is the only
    /// Add...Listener in the class with a matching remove.
    /// </summary>
    public static void RemoveGameManagerDestroyListener(EventManager.EventWithNoParameters ev)
    {
        m_OnGameManagerDestroyClbck -= ev;
    }

    public static void OnGameManagerDestroy()
    {
        if (m_OnGameManagerDestroyClbck != null)
        {
            m_OnGameManagerDestroyClbck();
        }
    }
    #endregion

    /// <summary>
    /// Private and filled through AddCustomRequestListener, with no remove.
    /// </summary>
    private static event GUIEventWithRequestPrm m_OnCustomRequestClbck;
    public static void AddCustomRequestListener(GUIEventWithRequestPrm ev)
    {
        m_OnCustomRequestClbck += ev;
    }

    /// <summary>
    /// With no listener, neither accept nor decline is ever invoked, so a caller waiting on one of
    /// them gets no answer. Calling accept or decline is left to the listener.
    /// </summary>
    public static void OnCustomRequest(UnityAction accept, UnityAction decline, string request)
    {
        // Every listener receives the same accept and decline, so each of them may call one.
        // Example: if two listeners each call accept, accept runs twice.
        if (m_OnCustomRequestClbck != null) { m_OnCustomRequestClbck(accept, decline, request); }
    }

    /// <summary>
    /// Start carries no data. Attack history arrives separately, as JSON, on the next list.
    /// </summary>
    public static UnityAction m_OnPlanetAttackStartClbck;
    public static void OnPlanetAttackStart()
    {
        if (m_OnPlanetAttackStartClbck != null) { m_OnPlanetAttackStartClbck(); }
    }
    public static UnityAction<JSONClass> m_OnPlanetAttackHistoryClbck;
    public static void OnPlanetAttackHistory(JSONClass json)
    {
        if (m_OnPlanetAttackHistoryClbck != null) { m_OnPlanetAttackHistoryClbck(json); }
    }

    /// <summary>
    /// The battle history JSON and the HisType answer below are separate lists. The JSON raise does
    /// not raise the answer.
    /// </summary>
    public static UnityAction<JSONClass> m_OnBattleHistoryClbck;
    public static void OnBattleHistory(JSONClass json)
    {
        if (m_OnBattleHistoryClbck != null) { m_OnBattleHistoryClbck(json); }
    }
    public static UnityAction<FENNOVO.BattleHistory.HisType> m_OnBattleHistoryAnswerClbck;
    public static void OnBattleHistoryAnswer(FENNOVO.BattleHistory.HisType historyType)
    {
        if (m_OnBattleHistoryAnswerClbck != null) { m_OnBattleHistoryAnswerClbck(historyType); }
    }
    /// <summary>
    /// Passes only the RatingType chosen by the caller.
    /// </summary>
    public static UnityAction<FENNOVO.RatingHistory.RatingType> m_OnRatingHistoryAnswerClbck;
    public static void OnRatingHistoryAnswer(FENNOVO.RatingHistory.RatingType rt)
    {
        if (m_OnRatingHistoryAnswerClbck != null) { m_OnRatingHistoryAnswerClbck(rt); }
    }

    /// <summary>
    /// Separate from m_OnLeagueMembersUpdateClbck above.
    /// </summary>
    public static UnityAction m_OnLeagueMembersUpdateAnswerClbck;
    public static void OnLeagueMembersUpdateAnswer()
    {
        if (m_OnLeagueMembersUpdateAnswerClbck != null) { m_OnLeagueMembersUpdateAnswerClbck(); }
    }

    /// <summary>
    /// The slot list is private and has no remove method, so listeners added here stay registered
    /// for the life of the static event.
    /// </summary>
    private static event GUIEventWithIntPrm m_OnUpdateSlotIconClbck;
    public static void AddUpdateSlotIconListener(GUIEventWithIntPrm ev)
    {
        m_OnUpdateSlotIconClbck += ev;
    }
    /// <summary>
    /// The slot int is passed without any range check.
    /// </summary>
    public static void OnUpdateSlotIcon(int slot)
    {
        if (m_OnUpdateSlotIconClbck != null) { m_OnUpdateSlotIconClbck(slot); }
    }

    #region Skins
    /// <summary>
    /// Buy and change each report only a RequestStatus, on separate lists.
    /// </summary>
    public static UnityAction<RequestStatus> m_OnSkinBuyClbck;
    public static void OnSkinBuy(RequestStatus status)
    {
        if (m_OnSkinBuyClbck != null) { m_OnSkinBuyClbck(status); }
    }
    public static UnityAction<RequestStatus> m_OnSkinChangeClbck;
    public static void OnSkinChange(RequestStatus status)
    {
        if (m_OnSkinChangeClbck != null) { m_OnSkinChangeClbck(status); }
    }

    #endregion

    #region Controllers

    /// <summary>
    /// Vector2 is a struct, so each listener receives its own copy of displacement and cannot
    /// change it for the next one.
    /// </summary>
    public static UnityAction<Vector2> m_OnInputStart;
    public static void OnInputStart(Vector2 displacement)
    {
        if (m_OnInputStart != null)
        {
            m_OnInputStart(displacement);
        }
    }

    /// <summary>
    /// Start, move and end are three separate lists. A listener that tracks a whole touch has to be
    /// on all three.
    /// </summary>
    public static UnityAction<Vector2> m_OnInputEnd;
    public static void OnInputEnd(Vector2 displacement)
    {
        if (m_OnInputEnd != null)
        {
            m_OnInputEnd(displacement);
        }
    }

    public static UnityAction<Vector2> m_OnInputMove;
    public static void OnInputMove(Vector2 displacement)
    {
        if (m_OnInputMove != null)
        {
            m_OnInputMove(displacement);
        }
    }

    #endregion

    #region HUD

    /// <summary>
    /// OnPlayerKillPlayer passes the killer first and then the victim.
    /// </summary>
    public static UnityAction<GamePlayer, GamePlayer> m_OnPlayerKillPlayerClbck;
    public static void OnPlayerKillPlayer(GamePlayer killer, GamePlayer victim)
    {
        if (m_OnPlayerKillPlayerClbck != null) { m_OnPlayerKillPlayerClbck(killer, victim); }
    }

    #endregion

    #region Social Binding
    /// <summary>
    /// Carries no data to its listeners.
    /// </summary>
    public static UnityAction m_OnSocialBindChangeClbck;
    public static void OnSocialBindChange()
    {
        if (m_OnSocialBindChangeClbck != null) { m_OnSocialBindChangeClbck(); }
    }

    /// <summary>
    /// The success flag passes unchanged, and listeners are called for either value.
    /// </summary>
    public static UnityAction<bool> m_OnResolveSocConflClbck;
    public static void OnResolveSocConflict(bool success)
    {
        if (m_OnResolveSocConflClbck != null) { m_OnResolveSocConflClbck(success); }
    }
    #endregion
    
    /// <summary>
    /// success comes first and then afterCreate, both passed unchanged.
    /// </summary>
    public static UnityAction<bool, bool> m_OnSwitchCharacterClbck;

    public static void OnSwitchCharacter(bool success, bool afterCreate)
    {
        if (m_OnSwitchCharacterClbck != null) { m_OnSwitchCharacterClbck(success,afterCreate); }
    }

    /// <summary>
    /// The ElementBase is passed as given, with no null check here.
    /// </summary>
    public static UnityAction<ElementBase> m_OnSpellUseClbck;

    public static void OnSpellUse(ElementBase element)
    {
        if (m_OnSpellUseClbck != null)
        {
            m_OnSpellUseClbck(element);
        }
    }

    /// <summary>
    /// The message list is passed by reference, so all listeners in one raise share it. The old
    /// flag goes through unchanged.
    /// </summary>
    public static UnityAction<ChatRoom, List<ChatMessage>, bool> m_OnChatHisNewMessagesClbck;
    public static void OnChatHisNewMessages(ChatRoom room, List<ChatMessage> newMessages, bool old)
    {
        if (m_OnChatHisNewMessagesClbck != null) { m_OnChatHisNewMessagesClbck(room, newMessages, old); }
    }
    /// <summary>
    /// Mute passes only the chat type.
    /// </summary>
    public static UnityAction<ChatRoom.ChatType> m_OnChatHisMuteClbck;
    public static void OnChatHisMute(ChatRoom.ChatType ctype)
    {
        if (m_OnChatHisMuteClbck != null) { m_OnChatHisMuteClbck(ctype); }
    }

    public static UnityAction m_OnChatHisGuildDeleteClbck;
    public static void OnChatHisGuildDelete()
    {
        if (m_OnChatHisGuildDeleteClbck != null) { m_OnChatHisGuildDeleteClbck(); }
    }

    #region Talents

    /// <summary>
    /// Start and speed-up report only a RequestStatus, while end and activate carry the character
    /// id and the TalentBase.
    /// </summary>
    public static UnityAction<RequestStatus> m_OnTalentResearchStartClbck;
    public static void OnTalentResearchStart(RequestStatus status)
    {
        if (m_OnTalentResearchStartClbck != null) { m_OnTalentResearchStartClbck(status); }
    }
    public static UnityAction<string, TalentBase> m_OnTalentResearchEndClbck;
    public static void OnTalentResearchEnd(string charId, TalentBase talent)
    {
        if (m_OnTalentResearchEndClbck != null) { m_OnTalentResearchEndClbck(charId, talent); }
    }
    public static UnityAction<RequestStatus> m_OnTalentSpeedUpResponseClbck;
    public static void OnTalentSpeedUpResponse(RequestStatus status)
    {
        if (m_OnTalentSpeedUpResponseClbck != null) { m_OnTalentSpeedUpResponseClbck(status); }
    }
    public static UnityAction<string, TalentBase> m_OnTalentActivateClbck;
    public static void OnTalentActivate(string charId, TalentBase talent)
    {
        if (m_OnTalentActivateClbck != null) { m_OnTalentActivateClbck(charId, talent); }
    }
    /// <summary>
    /// The viewed talent is identified only by its int id.
    /// </summary>
    public static UnityAction<int> m_OnTalentViewedClbck;
    public static void OnTalentViewed(int talentId)
    {
        if (m_OnTalentViewedClbck != null)
        {
            m_OnTalentViewedClbck(talentId);
        }
    }
    #endregion

    #region Spells
    /// <summary>
    /// The character id comes before the element.
    /// </summary>
    public static UnityAction<string, ElementBase> m_OnActiveSpellAddClbck;

    public static void OnActiveSpellAdd(string charId, ElementBase elem)
    {
        if (m_OnActiveSpellAddClbck != null)
        { m_OnActiveSpellAddClbck(charId, elem); }
    }
    #endregion

    /// <summary>
    /// Raised by the method OnGestureRecognitionClbck, which passes the GestureTouch unchanged.
    /// </summary>
    public static UnityAction<GestureTouch> m_OnGestureRecognitionClbck;
    public static void OnGestureRecognitionClbck(GestureTouch touch)
    {
        if (m_OnGestureRecognitionClbck != null)
        {
            m_OnGestureRecognitionClbck(touch);
        }
    }

    #region Errors
    /// <summary>
    /// Spell errors pass an ErrorType, while element errors below pass the ElementBase itself. The
    /// two are separate lists.
    /// </summary>
    public static UnityAction<BaseObject.ErrorType> m_OnSpellCastErrorClbck;
    public static void OnSpellCastError(BaseObject.ErrorType etype)
    {
        if (m_OnSpellCastErrorClbck != null) { m_OnSpellCastErrorClbck(etype); }
    }
    #endregion

    #region Elements
    public static UnityAction<ElementBase> m_OnElementCastErrorClbck;
    public static void OnElementCastError(ElementBase elem)
    {
        if (m_OnElementCastErrorClbck != null) { m_OnElementCastErrorClbck(elem); }
    }

    /// <summary>
    /// Icon change, icon show and charge change are three lists with the same parameter. Raising
    /// one does not raise the others.
    /// </summary>
    public static UnityAction<ElementBase> m_OnElemIconChangeClbck;
    public static void OnElemIconChange(ElementBase elem)
    {
        if (m_OnElemIconChangeClbck != null) { m_OnElemIconChangeClbck(elem); }
    }

    public static UnityAction<ElementBase> m_OnElemIconShowClbck;
    public static void OnElemIconShow(ElementBase elem)
    {
        if (m_OnElemIconShowClbck != null) { m_OnElemIconShowClbck(elem); }
    }

    public static UnityAction<ElementBase> m_OnElemChargeChangeClbck;
    public static void OnElemChargeChange(ElementBase elem)
    {
        if (m_OnElemChargeChangeClbck != null) { m_OnElemChargeChangeClbck(elem); }
    }
    #endregion

    #region Promallet

    /// <summary>
    /// Redeem results arrive as a JSONClass that all listeners in a raise share.
    /// </summary>
    public static UnityAction<JSONClass> m_OnPromoCodeRedeemClbck;
    public static void OnPromoCodeRedeem(JSONClass json)
    {
        if (m_OnPromoCodeRedeemClbck != null) { m_OnPromoCodeRedeemClbck(json); }
    }

    #endregion


    /// <summary>
    /// Chest-for-code results are a separate list from promo redemption, although both carry JSON.
    /// </summary>
    public static UnityAction<JSONClass> m_OnReceiveChestForPCodeClbck;

    public static void OnReceiveChestForPCode(JSONClass json)
    {
        if (m_OnReceiveChestForPCodeClbck != null) { m_OnReceiveChestForPCodeClbck(json); }
    }
    /// <summary>
    /// chestNumber comes before the drop info.
    /// </summary>
    public static UnityAction<int, DropChests.DropInfo> m_OnBuyChestClbck;

    public static void OnBuyChest(int chestNumber, DropChests.DropInfo drop)
    {
        if (m_OnBuyChestClbck != null) { m_OnBuyChestClbck(chestNumber, drop); }
    }

    /// <summary>
    /// Raised by OnStonesTransferd, whose int parameter is named crystals and passes through
    /// unchanged.
    /// </summary>
    public static UnityAction<int> m_OnStonesTransferdClbck;

    public static void OnStonesTransferd(int crystals)
    {
        if (m_OnStonesTransferdClbck != null) { m_OnStonesTransferdClbck(crystals); }
    }

    /// <summary>
    /// Only the drop info is passed, with no status.
    /// </summary>
    public static UnityAction<DropChests.DropInfo> m_OnClaimLeagueRewardResponseClbck;
    public static void OnClaimLeagueRewardResponse(DropChests.DropInfo drop)
    {
        if (m_OnClaimLeagueRewardResponseClbck != null) { m_OnClaimLeagueRewardResponseClbck(drop); }
    }

    /// <summary>
    /// Listeners are called whether or not the purchase succeeded; the success flag tells them
    /// which.
    /// </summary>
    public static UnityAction<string, int, List<HeroType>, bool> m_OnPackBoughtClbck;
    /// <summary>
    /// The heroes list is shared by reference across listeners. Example: ("starter", 100, heroes,
    /// false) still reaches every listener, with success false.
    /// </summary>
    public static void OnPackBoughtClbck(string packName, int crystalCount, List<HeroType> heroes, bool success)
    {
        if (m_OnPackBoughtClbck != null)
        {
            m_OnPackBoughtClbck(packName, crystalCount, heroes, success);
        }
    }

    /// <summary>
    /// Listeners receive the whole BaseRequest rather than a status and read what they need from
    /// it.
    /// </summary>
    public static UnityAction<BaseRequest> m_OnExperienceBuyRespClbck;
    public static void OnExperienceBuy(BaseRequest request)
    {
        if (m_OnExperienceBuyRespClbck != null) { m_OnExperienceBuyRespClbck(request); }
    }

    public static UnityAction<GamePlayer, byte> m_OnPlayerSendEmojiClbck;
    /// <summary>
    /// The emoji arrives as a byte, so only values 0 to 255 can be sent through this event.
    /// </summary>
    public static void OnPlayerSendEmoji(GamePlayer player, byte emoji)
    {
        if (m_OnPlayerSendEmojiClbck != null) { m_OnPlayerSendEmojiClbck(player, emoji); }
    }

    /// <summary>
    /// Follows the same pattern as experience buy: the BaseRequest goes through unchanged.
    /// </summary>
    public static UnityAction<BaseRequest> m_OnCreateCharClbck;
    public static void OnCreateChar(BaseRequest request)
    {
        if (m_OnCreateCharClbck != null) { m_OnCreateCharClbck(request); }
    }

    /// <summary>
    /// The type, the world position and the ushort id reach listeners in that order.
    /// </summary>
    public static UnityAction<ArenaManager.ClientArenaMessageType, Vector3, ushort> m_OnMapPingAction;
    public static void OnMapPing(ArenaManager.ClientArenaMessageType type, Vector3 pos, ushort id)
    {
        if (m_OnMapPingAction != null) { m_OnMapPingAction(type, pos, id); }
    }

    /// <summary>
    /// Started and failed-to-start are separate lists. Only the failure carries InstanceErrors.
    /// </summary>
    public static UnityAction m_OnCustomMatchStarted;
    public static void OnCustomMatchStarted()
    {
        if (m_OnCustomMatchStarted != null) { m_OnCustomMatchStarted(); }
    }
    public static UnityAction<InstanceErrors> m_OnCustomMatchFailedToStart;
    
    public static void OnCustomMatchFailedToStart(InstanceErrors instanceErrors)
    {
        if (m_OnCustomMatchFailedToStart != null) { m_OnCustomMatchFailedToStart(instanceErrors); }
    }
    /// <summary>
    /// Spectator success and spectator failure also keep separate lists.
    /// </summary>
    public static UnityAction m_OnBecomeASpectator;
    public static void OnBecomeASpectator()
    {
        if (m_OnBecomeASpectator!=null) { m_OnBecomeASpectator(); }
    }
    public static UnityAction<InstanceErrors> m_OnFailedBecomeASpectator;
    public static void OnFailedBecomeASpectator(InstanceErrors instanceErrors)
    {
        if(m_OnFailedBecomeASpectator != null)
        {
            m_OnFailedBecomeASpectator(instanceErrors);
        }
    }

    /// <summary>
    /// A successful info change carries no data, while its failure list below carries a reason
    /// string.
    /// </summary>
    public static UnityAction m_OnCustomMatchChangedInfo;
    public static void OnCustomMatchChangedInfo()
    {
        if(m_OnCustomMatchChangedInfo != null)
        {
            m_OnCustomMatchChangedInfo();
        }
    }
    public static UnityAction m_OnSpecatorGameStarted;
    public static void OnSpecatorGameStarted()
    {
        // Writes an error-level log entry on every call, whether or not a listener is registered.
        Debug.LogError("OnSpecatorGameStarted ");
        if(m_OnSpecatorGameStarted != null)
        {
            m_OnSpecatorGameStarted();
        }
    }
    public static UnityAction<string> m_OnCustomMatchChangedInfoFailed;
    public static void OnCustomMatchChangedInfoFailed(string reason)
    {
        if (m_OnCustomMatchChangedInfoFailed != null) { m_OnCustomMatchChangedInfoFailed(reason); }
    }

    /// <summary>
    /// The focus flag passes unchanged.
    /// </summary>
    public static UnityAction<bool> m_OnApplicationFocus;
    /// <summary>
    /// This is a static method in a static class. Unity sends its OnApplicationFocus message only
    /// to MonoBehaviour components, so this runs only when some component forwards its own callback
    /// here.
    /// </summary>
    public static void OnApplicationFocus(bool focus)
    {
        if (m_OnApplicationFocus != null)
        {
            m_OnApplicationFocus(focus);
        }
    }

    /// <summary>
    /// Resolution is a struct, so each listener gets its own copy.
    /// </summary>
    public static UnityAction<Resolution> m_OnResolutionChange;
    public static void OnResolutionChange(Resolution newRes)
    {
        if (m_OnResolutionChange != null)
        {
            m_OnResolutionChange(newRes);
        }
    }

    /// <summary>
    /// No data travels with this event.
    /// </summary>
    public static UnityAction m_OnSpectatorPressPlayClbck;
    public static void OnSpectatorPressPlay()
    {
        if (m_OnSpectatorPressPlayClbck != null) { m_OnSpectatorPressPlayClbck(); }
    }
    

    /// <summary>
    /// Switch and buy each report only a RequestStatus, on separate lists.
    /// </summary>
    public static UnityAction<RequestStatus> m_OnSwitchBadgeClbck;
    public static void OnSwitchBadge(RequestStatus status)
    {
        if (m_OnSwitchBadgeClbck != null) { m_OnSwitchBadgeClbck(status); }
    }

    public static UnityAction<RequestStatus> m_OnBuyBadgeClbck;
    public static void OnBuyBadge(RequestStatus status)
    {
        if (m_OnBuyBadgeClbck != null) { m_OnBuyBadgeClbck(status); }
    }

    #region TUT

    /// <summary>
    /// Carries no data.
    /// </summary>
    public static UnityAction m_OnCameraStartForTutorialClbck;
    public static void OnCameraStartForTutorial()
    {
        if (m_OnCameraStartForTutorialClbck != null) { m_OnCameraStartForTutorialClbck(); }
    }

    #endregion

    #region Stronghold
    /// <summary>
    /// The edit mode passes unchanged. Story edits and wall counts below have their own lists.
    /// </summary>
    public static UnityAction<HexGridEditable.EditMode> m_OnHexGridEditModeChgClbck;
    public static void OnHexGridEditModeChg(HexGridEditable.EditMode mode)
    {
        if (m_OnHexGridEditModeChgClbck != null) { m_OnHexGridEditModeChgClbck(mode); }
    }

    public static UnityAction m_OnEditStoryChgClbck;
    public static void OnEditStoryChgClbck()
    {
        if (m_OnEditStoryChgClbck != null) { m_OnEditStoryChgClbck(); }
    }
    /// <summary>
    /// Landscape updates report only a status.
    /// </summary>
    public static UnityAction<RequestStatus> m_OnUpdateLandscapeAnswerClbck;
    public static void OnUpdateLandscapeAnswer(RequestStatus status)
    {
        if (m_OnUpdateLandscapeAnswerClbck != null) { m_OnUpdateLandscapeAnswerClbck(status); }
    }
    public static UnityAction m_OnWallCountChgClbck;
    public static void OnWallCountChg()
    {
        if (m_OnWallCountChgClbck != null) { m_OnWallCountChgClbck(); }
    }
    #endregion

    /// <summary>
    /// Raised by OnTryRevenge, with targetId first and historyId second.
    /// </summary>
    public static UnityAction<string, string> m_OnTryToRevengeClbck;

    public static void OnTryRevenge(string targetId, string historyId)
    {
        if (m_OnTryToRevengeClbck != null)
        {
            m_OnTryToRevengeClbck(targetId, historyId);
        }
    }

    #region Items

    /// <summary>
    /// Number change and add both pass the slot object and its index, on separate lists. The index
    /// gets no range check here.
    /// </summary>
    public static UnityAction<ItemNewSlot, int> m_SlotItemNumberChgClbck;

    public static void OnSlotItemNumberChg(ItemNewSlot itemNewSlot, int slotIndex)
    {
        if (m_SlotItemNumberChgClbck != null) { m_SlotItemNumberChgClbck(itemNewSlot, slotIndex); }
    }

    public static UnityAction<ItemNewSlot, int> m_SlotItemAddClbck;
    public static void OnSlotItemAdd(ItemNewSlot itemNewSlot, int slotIndex)
    {
        if (m_SlotItemAddClbck != null) { m_SlotItemAddClbck(itemNewSlot, slotIndex); }
    }

    /// <summary>
    /// Carries no data.
    /// </summary>
    public static UnityAction m_OnActivateItemWaitFinishClbck;

    public static void OnActivateItemWaitFinish()
    {
        if (m_OnActivateItemWaitFinishClbck != null) { m_OnActivateItemWaitFinishClbck(); }
    }

    /// <summary>
    /// Raised by OnnItemActivated, spelled with a double n, which passes the slot and its index.
    /// </summary>
    public static UnityAction<ItemNewSlot, int> m_OnItemActivatedClbck;

    public static void OnnItemActivated(ItemNewSlot itemNewSlot, int slotIndex)
    {
        if (m_OnItemActivatedClbck != null) { m_OnItemActivatedClbck(itemNewSlot, slotIndex); }
    }

    /// <summary>
    /// Adding and removing floor items are separate lists.
    /// </summary>
    public static UnityAction<ItemOnTheFloor> m_OnFloorItemAddClbck;
    public static void OnFloorItemAdd(ItemOnTheFloor item)
    {
        if (m_OnFloorItemAddClbck != null) { m_OnFloorItemAddClbck(item); }
    }
    public static UnityAction<ItemOnTheFloor> m_OnFloorItemRemoveClbck;
    public static void OnFloorItemRemove(ItemOnTheFloor item)
    {
        if (m_OnFloorItemRemoveClbck != null) { m_OnFloorItemRemoveClbck(item); }
    }

    #endregion

    #region Inventions
    /// <summary>
    /// Add passes the helper, but remove passes nothing, so listeners get no helper on removal.
    /// </summary>
    public static UnityAction<ItemNewBuildingHelper> m_OnInventItemHelperAddClbck;
    public static void OnInventItemHelperAdd(ItemNewBuildingHelper helper)
    {
        if (m_OnInventItemHelperAddClbck != null) { m_OnInventItemHelperAddClbck(helper); }
    }
    public static UnityAction m_OnInventItemHelperRemoveClbck;
    public static void OnInventItemHelperRemove()
    {
        if (m_OnInventItemHelperRemoveClbck != null) { m_OnInventItemHelperRemoveClbck(); }
    }
    #endregion

    #region Revival

    /// <summary>
    /// Add, remove and fully-killed keep three lists, each with a GamePlayer. Raising one never
    /// raises another.
    /// </summary>
    public static UnityAction<GamePlayer> m_OnAddDeadTeammateCloseClbck;
    public static void OnAddDeadTeammateClose(GamePlayer player)
    {
        if (m_OnAddDeadTeammateCloseClbck != null) { m_OnAddDeadTeammateCloseClbck(player); }
    }

    public static UnityAction<GamePlayer> m_OnRemoveDeadTeammateCloseClbck;
    public static void OnRemoveDeadTeammateClose(GamePlayer player)
    {
        if (m_OnRemoveDeadTeammateCloseClbck != null) { m_OnRemoveDeadTeammateCloseClbck(player); }
    }

    public static UnityAction<GamePlayer> m_OnTeammateFullyKilledClbck;
    public static void OnTeammateFullyKilled(GamePlayer player)
    {
        if (m_OnTeammateFullyKilledClbck != null) { m_OnTeammateFullyKilledClbck(player); }
    }

    #endregion

    /// <summary>
    /// Start and end pass a BaseObject. The parameter is named player, but its type is BaseObject.
    /// </summary>
    public static UnityAction<BaseObject> m_OnBuffResurrectStartClbck;
    public static void OnBuffResurrectStart(BaseObject player)
    {
        if (m_OnBuffResurrectStartClbck != null) { m_OnBuffResurrectStartClbck(player); }
    }

    public static UnityAction<BaseObject> m_OnBuffResurrectEndClbck;
    public static void OnBuffResurrectEnd(BaseObject player)
    {
        if (m_OnBuffResurrectEndClbck != null) { m_OnBuffResurrectEndClbck(player); }
    }

    /// <summary>
    /// The result arrives only as a string.
    /// </summary>
    public static UnityAction<string> m_OnInviteToGuildResultClbck;
    public static void OnInviteToGuildResult(string result)
    {
        if (m_OnInviteToGuildResultClbck != null) { m_OnInviteToGuildResultClbck(result); }
    }

    /// <summary>
    /// Approve and decline carry no data.
    /// </summary>
    public static UnityAction m_OnApproveInviteToGuildClbck;
    public static void OnApproveInviteToGuild()
    {
        if (m_OnApproveInviteToGuildClbck != null) { m_OnApproveInviteToGuildClbck(); }
    }

    public static UnityAction m_OnDeclineInviteToGuildClbck;
    public static void OnDeclineInviteToGuild()
    {
        if (m_OnDeclineInviteToGuildClbck != null) { m_OnDeclineInviteToGuildClbck(); }
    }

    /// <summary>
    /// The name comes before the id, here and in the declined list below.
    /// </summary>
    public static UnityAction<string, string> m_OnInviteToGuildApprovedClbck;
    public static void OnInviteToGuildApproved(string playerName, string playerId)
    {
        if (m_OnInviteToGuildApprovedClbck != null) { m_OnInviteToGuildApprovedClbck(playerName, playerId); }
    }

    public static UnityAction<string, string> m_OnInviteToGuildDeclinedClbck;
    public static void OnInviteToGuildDeclined(string playerName, string playerId)
    {
        if (m_OnInviteToGuildDeclinedClbck != null) { m_OnInviteToGuildDeclinedClbck(playerName, playerId); }
    }

    /// <summary>
    /// The order is guildName, guildId, inviterName, inviterId. All four are strings, so the
    /// compiler does not catch a swap.
    /// </summary>
    public static UnityAction<string, string, string, string> m_OnInvitedToGuildClbck;
    public static void OnInvitedToGuild(string guildName, string guildId, string inviterName, string inviterId)
    {
        if (m_OnInvitedToGuildClbck != null) { m_OnInvitedToGuildClbck(guildName, guildId, inviterName, inviterId); }
    }
}
