/*
 * Holds the constant names Body, Head, LHand and RHand.
 */
using UnityEngine;
using DorsaLor.Info;

public class ItemBase
{
	public const string BodyName = "Body";
	public const string HeadName = "Head";
	public const string LeftHandName = "LHand";
	public const string RightHandName = "RHand";
}
