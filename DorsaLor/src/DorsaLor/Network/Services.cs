/*
 * Holds the chat host strings for release and pre-release builds, plus the chat domain name; each
 * multi-user-chat host is its plain host with a leading "@".
 */
using System;
using UnityEngine;
using SimpleJSONExt;
using Object = UnityEngine.Object;

namespace DorsaLor.Network
{
    public class Services
    {
        #region RELEASE

        public const string CHAT_MUC_HOST = "@203.0.113.10";
        public const string CHAT_HOST = "203.0.113.10";

        #endregion

        #region PRE_RELEASE
        public const string CHAT_MUC_HOST_PRE_RELEASE = "@203.0.113.20";
        public const string CHAT_HOST_PRE_RELEASE = "203.0.113.20";
        #endregion

        public const string CHAT_DOMAIN = "localhost";
    }

}
