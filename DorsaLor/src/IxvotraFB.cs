using System;
using System.Collections.Generic;
using DorsaLor;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's Facebook account: sign-in for registering and binding, the player's Facebook
/// friends, invites and posting a screenshot. Whether the account is bound to the game's login is
/// kept in the player prefs. Friends arrive from the SDK's callbacks and are handed on from
/// Handle, on the frame loop.
/// </summary>
public class IxvotraFB
{
    private const string c_BindedKey = "fb_binded";
    private static readonly string[] c_Permissions = { "public_profile", "user_friends" };

    private static IxvotraFB m_Shared;

    private string m_UserName;
    private readonly Queue<KeyValuePair<ISocialNetworkCallback, SocialNetworkFriend>> m_LoadedFriends =
        new Queue<KeyValuePair<ISocialNetworkCallback, SocialNetworkFriend>>();

    public static IxvotraFB GetSharedFB()
    {
        if (m_Shared == null)
        {
            m_Shared = new IxvotraFB();
        }
        return m_Shared;
    }

    public static void SetBinded(bool binded)
    {
        PlayerPrefs.SetInt(c_BindedKey, binded ? 1 : 0);
    }

    public static bool IsBinded()
    {
        return PlayerPrefs.GetInt(c_BindedKey, 0) != 0;
    }

    /// <summary>
    /// Initialises the SDK once; the callback tells whether it is ready.
    /// </summary>
    public void CallFBInit(Action<bool> callback)
    {
        if (FB.IsInitialized)
        {
            callback(true);
            return;
        }
        FB.Init(() => callback(FB.IsInitialized));
    }

    public void Login(Action<ILoginResult> callback)
    {
        FB.LogInWithReadPermissions(c_Permissions, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("FB login: " + result.Error);
            }
            callback(result);
        });
    }

    public void Logout()
    {
        m_UserName = null;
        FB.LogOut();
    }

    public bool IsLoggedIn()
    {
        return FB.IsInitialized && FB.IsLoggedIn && AccessToken.CurrentAccessToken != null;
    }

    public string GetUserId()
    {
        return IsLoggedIn() ? AccessToken.CurrentAccessToken.UserId : null;
    }

    public string GetAccessToken()
    {
        return IsLoggedIn() ? AccessToken.CurrentAccessToken.TokenString : null;
    }

    /// <summary>
    /// The name from the profile, asked for on the first call; null until it is known.
    /// </summary>
    public string GetUserName()
    {
        if (m_UserName == null && IsLoggedIn())
        {
            FB.API("me?fields=name", HttpMethod.GET, result =>
            {
                object name;
                if (string.IsNullOrEmpty(result.Error) && result.ResultDictionary.TryGetValue("name", out name))
                {
                    m_UserName = name as string;
                }
            });
        }
        return m_UserName;
    }

    public void InvitieFacebookFriends()
    {
        if (!IsLoggedIn())
        {
            return;
        }
        FB.AppRequest(LocalizationManager.c_FbShareMessage, LocalizationManager.c_FbShare, result =>
        {
            if (!string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("FB invite: " + result.Error);
            }
        });
    }

    /// <summary>
    /// Asks for the friends who play the game; each one reaches the callback from Handle.
    /// </summary>
    public void RequestFriends(ISocialNetworkCallback callback)
    {
        if (!IsLoggedIn())
        {
            return;
        }
        FB.API("me/friends?fields=id,name", HttpMethod.GET, result =>
        {
            object data;
            if (!string.IsNullOrEmpty(result.Error) || !result.ResultDictionary.TryGetValue("data", out data))
            {
                Debug.LogError("FB friends: " + result.Error);
                return;
            }
            List<object> friends = data as List<object>;
            if (friends == null)
            {
                return;
            }
            lock (m_LoadedFriends)
            {
                foreach (object entry in friends)
                {
                    Dictionary<string, object> fields = entry as Dictionary<string, object>;
                    if (fields == null || !fields.ContainsKey("id"))
                    {
                        continue;
                    }
                    SocialNetworkFriend friend = new SocialNetworkFriend();
                    friend.id = fields["id"] as string;
                    friend.fullName = fields.ContainsKey("name") ? fields["name"] as string : null;
                    m_LoadedFriends.Enqueue(new KeyValuePair<ISocialNetworkCallback, SocialNetworkFriend>(callback, friend));
                }
            }
        });
    }

    /// <summary>
    /// Posts the image with the message to the player's photos; the callback gets the outcome
    /// and the image back.
    /// </summary>
    public void PostImage(Texture2D image, string message, Action<bool, Texture2D> callback)
    {
        if (!IsLoggedIn())
        {
            callback(false, image);
            return;
        }
        Dictionary<string, string> form = new Dictionary<string, string>();
        form["caption"] = message;
        form["image"] = Convert.ToBase64String(image.EncodeToPNG());
        FB.API("me/photos", HttpMethod.POST, result => callback(string.IsNullOrEmpty(result.Error), image), form);
    }

    /// <summary>
    /// Run every frame: hands the loaded friends to their callbacks.
    /// </summary>
    public void Handle()
    {
        lock (m_LoadedFriends)
        {
            while (m_LoadedFriends.Count > 0)
            {
                KeyValuePair<ISocialNetworkCallback, SocialNetworkFriend> loaded = m_LoadedFriends.Dequeue();
                loaded.Key.OnFriendLoaded(SocialNetwork.Facebook, loaded.Value);
            }
        }
    }
}
