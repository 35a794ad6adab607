/*
 * A MonoBehaviour whose constructor, Start and Update all have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using DorsaLor.Party;
using DorsaLor.Network.API;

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
