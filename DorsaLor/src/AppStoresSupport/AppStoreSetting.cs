/*
 * Serializable settings for one app store: a test-mode flag plus an app ID and app key, both
 * starting as empty strings.
 */
using System;
using UnityEngine;

namespace AppStoresSupport
{
    [Serializable]
    public class AppStoreSetting
    {
        public bool IsTestMode;

        public string AppID = string.Empty;

        public string AppKey = string.Empty;
    }
}
