using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Party.Units;
using DorsaLor.Party;
using DorsaLor.Party.Packets.Messages;
using DorsaLor.Network.API;
using DorsaLor.Data;
using DorsaLor.Data.APIMessages;
using DorsaLor.Guild.Units;
using Packets;

/// <summary>
/// Holds no state. Start and Update are empty.
/// </summary>
public class PartyAddPlayer : MonoBehaviour
{
    public PartyAddPlayer()
    {

    }

	void Start ()
    {
	}
	
	void Update ()
    {
	}
}
