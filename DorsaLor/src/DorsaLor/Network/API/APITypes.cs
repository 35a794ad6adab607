/*
 * Shared types for the account and character API layer: callback delegates, the social binding
 * kinds, the contracts for the raw request channel (IAPI), the public client (IAPIClient) and the
 * authentication sender (ISender), the UserState progression, and the JSON keys and error codes
 * carried in requests and replies. Most IAPIClient actions return void and take an optional
 * Request.ApiResponseCallBack, so their outcome reaches the caller through that callback instead
 * of a return value.
 */
using System;
using SimpleJSONExt;
using UnityEngine;



namespace DorsaLor.Network.API
{
    /// <summary>
    /// Receives the ApiResponse of one call; being void, it can only act on the response, not hand
    /// a value back to the caller.
    /// </summary>
    public delegate void ApiEventCallBackHandler(ApiResponse result);

    /// <summary>
    /// Member names are lowercase, so ToString on a value yields lowercase text such as fb or
    /// steam; none is the first member and therefore the default value.
    /// </summary>
    public enum BindType
    {
        none,
        fb,
        gpg,
        ios,
        steam,
        mail,
    }

    /// <summary>
    /// Send takes a RequestType command, a JSON payload and an optional login that is null when
    /// omitted, and returns the resulting HttpRequest.CommandRequest.
    /// </summary>
    internal interface IAPI
    {
        HttpRequest.CommandRequest Send(API.RequestType command, JSONClass data, string login = null);
        void Close();
    }

    /// <summary>
    /// Callback parameters default to null everywhere except MergeChars, where the callback must be
    /// passed; GetPlayer and GetUseLastPlayer are the only methods returning data directly.
    /// </summary>
    public interface IAPIClient
    {
        void Subscribe(APIClient.ApiSubscriptions subs);
        void AuthenticatePlayer(string login);
        void GetCharacters(string login, Request.ApiResponseCallBack callBack = null);
        void Transfer(string region, Request.ApiResponseCallBack callBack = null);
        void GetCharacter(string id, Request.ApiResponseCallBack callBack = null);
        void RegisterPlayer(Request.ApiResponseCallBack callBack = null);
        void ShowFBLogin();
        void ShowGameCenter();
        void MailBind(string mail, string password);

        /// <summary>
        /// Registration through a social binding: it adds the binding kind, the external id and its
        /// token to the plain RegisterPlayer(callBack) form.
        /// </summary>
        void RegisterPlayer(BindType type, string id, string token,
            Request.ApiResponseCallBack callBack = null);
        void SetUseLastPlayer(string charId);
        string GetUseLastPlayer();
        void CreateNewCharacter(HeroType type, Request.ApiResponseCallBack callBack = null);
        void DeleteCharacter(string charId, Request.ApiResponseCallBack callBack = null);
        void GoToPlanet(string charId, Request.ApiResponseCallBack callBack = null);
        Player GetPlayer();
        void SetLogin(string login);
        void SetUserState(UserState state);

        /// <summary>
        /// Takes the same type, id and token triple as the binding RegisterPlayer overload, plus
        /// the login to bind; UnbindSocial needs only the binding kind.
        /// </summary>
        void BindSocial(string login, BindType type, string id, string token,
            Request.ApiResponseCallBack callBack = null);
        void UnbindSocial(BindType type, Request.ApiResponseCallBack callBack = null);
        void AlreadyBound(JSONClass data, BindType type, string id, string token);
        void InitAwake();
        void OnChoseRegion(string region);
        /// <summary>
        /// The two ResolveConflict overloads differ only by the trailing platform argument; both
        /// name the login to use plus a binding type, id and token.
        /// </summary>
        void ResolveConflict(string loginToUse, BindType type, string id, string token);
        void ResolveConflict(string loginToUse, BindType type, string id, string token, BindType platform);
        /// <summary>
        /// The only property in this contract, and implementations must provide both its getter and
        /// setter.
        /// </summary>
        string UseLobbyToReconnectWithChar { get; set; }
        void MergeChars(string charId, Request.ApiResponseCallBack callBack);
    }

    //отправляет данные для аутентификации на сервер и уведомляет о результатах
    internal interface ISender
    {
        /// <summary>
        /// Unlike SendRequest, whose callback defaults to null, AuthenticatePlayer requires its
        /// callback.
        /// </summary>
        void AuthenticatePlayer(JSONClass data, Request.ApiResponseCallBack callBack);
        bool IsPrerelease();
        void SendRequest(API.RequestType command, JSONClass data, string login, Request.ApiResponseCallBack callBack = null);
        void SetRegion(string region);
        void ResendLast();
        void CloseConnections();
        /// <summary>
        /// The region argument is null when omitted; SetRegion takes a region as a separate call.
        /// </summary>
        void Init(string reg = null);
        void Subscribe(APIClientSender.Subscriptions subs);
    }   

    /// <summary>
    /// Named callback carrying a response name and its JSON value.
    /// </summary>
    public delegate void OnAPIResponse(string name, JSONClass value);

    /// <summary>
    /// Blank lines group the states: initial, social binding, registration, authentication and hero
    /// creation, removal and planet travel, conflict resolution and merging, then ResolveConnected
    /// and ResolveCurrent. None is first and so is the default value; because values follow
    /// declaration order, inserting a state renumbers every later one.
    /// </summary>
    public enum UserState
    {
        None,
        Init,

        Binding,
        BindingFailed,
        Bound,
        Unbinding,
        Unbound,
        UnboundFiled,
        AlreadyBound,

        Registration,
        Migration,
        Registered,
        RegistrationFailed,

        Authentication,
        Authenticated,
        Transfering,
        Authorized,
        CreateNewHero,
        NewHeroCreation,

        CharRemoving,
        NoSuchPlayer,
        GoingToPlanet,

        Resolving,
        PreMerge,
        AutoMergeChar,
        MergingChars,
        MergeFailed,
        Merged,
        ResolveFail,

        ResolveConnected,
        ResolveCurrent,
    }

    /// <summary>
    /// Wire keys for API requests and replies. Classes with this same name exist in
    /// DorsaLor.Network.MM and DorsaLor.Network.Redis, so a file importing more than one of these
    /// namespaces must qualify the name.
    /// </summary>
    internal static class Constants
    {
        public const string REQ_NAME = "RName";
        public const string REQ_COMMAND = "command";
        /// <summary>
        /// TOKEN and REQ_BIND_TOKEN share the wire text token, while ID and REQ_BIND_ID differ (id
        /// versus bindid).
        /// </summary>
        public const string TOKEN = "token";
        public const string ID = "id";
        public const string REQ_ID = "reqid";
        public const string REQ_DATA = "data";
        public const string REQ_PUBLIC = "public";
        public const string REQ_VALUE = "value";
        public const string REQ_MSG = "msg";
        /// <summary>
        /// REQ_STATUS names the key, and REQ_STATUS_ERROR and REQ_STATUS_OK are uppercase values,
        /// so a plain C# string comparison against lowercase text will not match them.
        /// </summary>
        public const string REQ_STATUS = "status";
        public const string REQ_STATUS_ERROR = "ERROR";
        public const string REQ_STATUS_OK = "OK";
        public const string REQ_CHARS = "characters";
        public const string REQ_LOGIN = "login";
        public const string REQ_CHARID = "charId";
		public const string REQ_PARTYID = "partyId";
        
        public const string CHARS = "chars";
        /// <summary>
        /// PASSWORD and INSTANCE_PASSWORD both map to pas, and NAME and SCENE_NAME both map to
        /// name, so a request using two of a pair writes to one and the same key.
        /// </summary>
        public const string PASSWORD = "pas";
        public const string REGION = "region";
        public const string REQ_SKILL_LEVEL = "skillLevel";
        public const string REQ_BIND = "bind";
        public const string REQ_BINDS = "binds";
        public const string REQ_BIND_FORCE = "force";
        public const string REQ_BIND_TYPE = "type";
        public const string REQ_BIND_ID = "bindid";
        public const string REQ_BIND_TOKEN = "token";
        public const string REQ_PLAYER_TO_USE = "playerToUse";
        public const string REQ_PLATFORM = "platform";

        public const string NAME = "name";
        public const string LEVEL = "l";
        public const string INSTANCE_PASSWORD = "pas";


        public const string SCENE_NAME = "name";
        /// <summary>
        /// The double-underscore prefix sets this key apart from plain ones; the MM constants keep
        /// a separate unprefixed context key as well.
        /// </summary>
        public const string REQ_CONTEXT = "__context";

        public const string REQ_CURRENT = "current";

        public const string V = "v";


        /// <summary>
        /// Most codes are lowercase snake_case, but CONTEXT_MUST_BE_SPECIFIED and
        /// OBJ_MUST_BE_SPECIFIED hold whole sentences, so matching them needs the exact wording and
        /// capitalization.
        /// </summary>
        public static class Errors
        {
            public const string NO_FREE_INSTANCE = "no_free_instance";
            public const string DIFFERENT_CHAR = "dif_char";
            public const string NO_INSTANCE = "no_instance";
            public const string CONFLICT = "conflict";
            public const string ALREADY_EXISTS = "already_exists";
            public const string ALREADY_HAVE_THIS_CHAR_TYPE = "already_have_this_char_type";
            public const string GPG_ERROR = "gpg_error";
            public const string TRANSFER = "err_transfer";
            public const string DOESNT_EXISTS = "doesnt_exists";
            public const string NO_RECORD = "no_such_record";
            public const string NO_CHARACTER = "no_such_character";
            public const string NO_PLAYER = "no_such_player";
			public const string WRONG_PLAYER = "wrong_player";
			public const string ALREADY_BOUND_ANOTHER_ACC = "already_bound_another_acc";

            public const string NO_GUILD = "no_such_guild";
            public const string NO_SUCH_CHAR_IN_GUILD = "no_such_char_in_guild";
            public const string YOU_ARE_NOT_GM = "you_are_not_gm";
            public const string ALREADY_IN_GUILD = "already_in_guild";
            public const string CLOSE_GUILD = "close_guild";
            public const string ALREADY_INVITED = "already_invited";
            public const string ALREADY_REQUESTED = "already_req_join";
            public const string ERR_REQ_TOO_OFTEN = "req_too_often";
            public const string SERVER_NOT_READY = "server_not_ready";
            public const string DB_ERROR = "db_error";
            public const string CONTEXT_MUST_BE_SPECIFIED = "Context must be specified for the delete command.";
            public const string OBJ_MUST_BE_SPECIFIED = "Object must be specified for the set command";
            public const string ERR_CANT_LEAVE_OWN_GUILD = "cant_leave_own_guild";

            public const string ERR_AUTH = "auth_error";
            public const string ERR_NO_TOKEN = "no_token";
            public const string ERR_EXPIRED_TOKEN = "expired_token";
            /// <summary>
            /// ALREADY_BOUND and ALREADY_BOUND_ANOTHER_ACC are distinct codes, so an equality check
            /// for one does not match the other.
            /// </summary>
            public const string ALREADY_BOUND = "already_bound";
            public const string FB_ERROR = "fb_error";
			public const string FB_TOKEN_ERROR = "fb_token_error";
            public const string ERR_INCORRECT_PASSWORD = "incorrect_password";
            public const string NOT_BOUND = "not_bound";
        }
    }
}
