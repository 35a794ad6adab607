/*
 * Small value types for grid positions, plus a per-cell record of search state: cost g, estimate
 * h, their sum f, a parent position, a closed flag and a heap index.
 */
using System;
using UnityEngine;

public struct sVector2
{	
	public short x;
	public short y;

	public SphereOrientation orient;
	public sVector2(short i, short j)
	{
		x = i;
		y = j;
		orient = SphereOrientation.Positive_Y;
	}

	public sVector2(short i, short j, SphereOrientation _orient)
	{
		x = i;
		y = j;
		orient = _orient;
	}

	/// <summary>
	/// Returns the orientation's underlying value as a byte, widened to int.
	/// </summary>
	public int Orient{
		get{ 
			return (byte)orient;
		}
	}
}
[System.Serializable]
public struct Vector2Short
{
	public short x;
	public short y;
	public Vector2Short(short _x, short _y)
	{
		x = _x;
		y = _y;
	}
}

public class Point
{
	
	public sVector2 pos;
	public byte adjacency;
	
	public sVector2 parentPos;
	public float g;

#pragma warning disable
	public float h;
	public Vector3 worldPos;
#pragma warning restore

	public bool closed;
	public int heapInd;
	
	
	public Point(short i, short j, byte _adjacency, SphereOrientation _orient)
	{
		pos 		= new sVector2(i, j, _orient);
		parentPos 	= pos;
		
		adjacency 	= _adjacency;
		f 			= 0;
		closed 		= false;
		heapInd 	= 0;
	}

	public Point (short i, short j, byte _adjacency)
	{
		pos			= new sVector2 (i, j);
		adjacency	= _adjacency;

		parentPos	= new sVector2 (i, j);
		f			= 0;
		closed      = false;
		heapInd     = 0;
	}
	
	
	/// <summary>
	/// Reads as g + h. The private setter writes the same value to both, so f = 0 in the
	/// constructors and in ResetPoint sets g and h to zero.
	/// </summary>
	public float f
	{
		get
		{
			return g + h;
		}
		private set
		{
			g = value;
			h = value;	
		}
	}
	
	public void Print(bool error=true)
	{
	}
	
	public void ResetPoint()
	{
		f 			= 0;
		parentPos 	= pos;
		closed 		= false;
		heapInd		= 0;
	}
}
