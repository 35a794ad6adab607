/*
 * Enumerates room states as consecutive integers, from Empty at 0 to PlayerOnArena at 6.
 */
using UnityEngine;

public enum  RoomState
{
	Empty,
	Loading,
	Loaded,
	Started,
	Closing,
	Closed,
    PlayerOnArena
};
