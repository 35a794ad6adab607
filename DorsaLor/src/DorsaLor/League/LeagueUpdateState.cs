/*
 * Three update states, NONE, MOVING and OK, with NONE as default.
 */
using System.Security.Cryptography;
using UnityEngine;

namespace DorsaLor.League
{
	public enum LeagueUpdateState
	{
		NONE,
		MOVING,
		OK
	}
}
