using UnityEngine;
using SimpleJSONExt;

/// <summary>
/// A position or direction packed into three shorts for the network and for saved json. Each
/// component is stored as hundredths of a unit, so the range is about ±327 units with 0.01 steps.
/// </summary>
[System.Serializable]
public struct Vector3Short
{
	private const float c_Precision = 100f;

	public short x;
	public short y;
	public short z;

	public Vector3Short(short _x, short _y, short _z)
	{
		x = _x;
		y = _y;
		z = _z;
	}

	public Vector3Short(int _x, int _y, int _z)
	{
		x = (short)_x;
		y = (short)_y;
		z = (short)_z;
	}

	public Vector3Short(Vector3 vec)
	{
		x = ToShort(vec.x);
		y = ToShort(vec.y);
		z = ToShort(vec.z);
	}

	/// <summary>
	/// Reads the "x", "y" and "z" keys that WriteToJson writes. Missing keys read as 0.
	/// </summary>
	public Vector3Short(JSONNode json)
	{
		x = (short)json["x"].AsInt;
		y = (short)json["y"].AsInt;
		z = (short)json["z"].AsInt;
	}

	private static short ToShort(float value)
	{
		return (short)Mathf.Clamp(Mathf.RoundToInt(value * c_Precision), short.MinValue, short.MaxValue);
	}

	public Vector3 GetFloatVector()
	{
		return new Vector3(x / c_Precision, y / c_Precision, z / c_Precision);
	}

	public bool IsZero()
	{
		return x == 0 && y == 0 && z == 0;
	}

	public void WriteToJson(JSONClass json)
	{
		json["x"].AsInt = x;
		json["y"].AsInt = y;
		json["z"].AsInt = z;
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ", " + z + ")";
	}
}
