/*
 * Declares ServerAPI as an empty class with no members.
 */
using System;
using Facebook.Unity;
using SimpleJSONExt;
using DorsaLor;
using DorsaLor.Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using DorsaLor.Scripts;
using Random = UnityEngine.Random;

public class ServerAPI
{
}
