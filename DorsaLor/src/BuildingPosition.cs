/*
 * A placement on the grid: a cell key, a world position, a local rotation and a rotation step.
 * Position and rotation come from delegates supplied by the caller, and the rotation delegate is
 * kept so ApplyRotation can recompute the rotation later. Equality compares only key and rotation
 * step.
 */
using UnityEngine;
using SimpleJSONExt;

[System.Serializable]
public struct BuildingPosition
{
	public delegate Vector3 GetPosition(int key);
	public delegate Quaternion GetRotation(int key, ref byte r);

	public int 					m_Key;
    public Vector3 				m_Position;
    public Quaternion 			m_LocalRotation;
	public byte					m_Rotation;

	GetRotation					m_GetRotation;

	public BuildingPosition(int key, GetPosition getPosition, GetRotation getRotation, int r = 0)
	{
		m_Key = key;
		m_Position = getPosition(key);
		m_Rotation = (byte)r;
		m_GetRotation = getRotation;
        // The delegate receives the rotation step by reference, so it may adjust m_Rotation while
        // it returns the rotation.
        m_LocalRotation = getRotation(key, ref m_Rotation);
	}

	public BuildingPosition(JSONClass json, GetPosition getPosition, GetRotation getRotation)
	{
		m_Key = json["x"].AsInt;
		m_Position = getPosition(m_Key);
		// A missing "r" field means rotation step 0.
		m_Rotation = (byte)(json.ContainsKey("r")?json["r"].AsInt:0);
		m_GetRotation = getRotation;
        m_LocalRotation = getRotation(m_Key, ref m_Rotation);
	}

	public BuildingPosition(Vector3 position, Quaternion rotation, int key = 0)
	{
		m_Key = key;
		m_Position = position;
		m_Rotation = 0;
		// A position built this way has no delegate, so ApplyRotation leaves its rotation
		// unchanged.
		m_GetRotation = null;
        m_LocalRotation = rotation;
	}

	public void ApplyRotation()
	{
		if (m_GetRotation != null)
			m_LocalRotation = m_GetRotation(m_Key, ref m_Rotation);
	}

	public void SaveToJSON(SimpleJSONExt.JSONNode json)
	{
		json["x"].AsInt = m_Key;
		// Step 0 is left out of the JSON and reads back as 0.
		if (m_Rotation > 0)
			json["r"].AsInt = m_Rotation;
	}

	/// <summary>
	/// Two positions are equal when they share the same key and rotation step; world position and
	/// quaternion are ignored.
	/// </summary>
	public static bool operator ==(BuildingPosition c1, BuildingPosition c2) {
        return c1.m_Key == c2.m_Key && c1.m_Rotation == c2.m_Rotation; 
    }

	public static bool operator !=(BuildingPosition c1, BuildingPosition c2) {
		return c1.m_Key != c2.m_Key || c1.m_Rotation != c2.m_Rotation; 
    }

	/// <summary>
	/// Compares only the cell key, whatever the rotation.
	/// </summary>
	public bool IsTheSamePosition (BuildingPosition pos)
	{
		return m_Key == pos.m_Key;
	}

	public override bool Equals (object obj)
	{
		return base.Equals (obj);
	}
	
	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}
}
