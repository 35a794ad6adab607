/*
 * Subclass of SpectatorUser that declares no members of its own.
 */
using UnityEngine;

public class ConnectedUser : SpectatorUser {

}
