/*
 * Supported social networks; Facebook is the only value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace DorsaLor
{
    public enum SocialNetwork
    {
        Facebook
    }
}
