using System;
using Facebook.Unity;
using Google.Impl;
using SimpleJSONExt;
using Stores;
using DorsaLor;
using DorsaLor.Constructor;
using DorsaLor.Network;
using DorsaLor.Network.Data;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using DorsaLor.Scripts;
using Random = UnityEngine.Random;

/// <summary>
/// Declares no members; only the type name is defined here.
/// </summary>
public class ServerAPI
{
}
