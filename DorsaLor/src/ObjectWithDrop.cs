/*
 * Drop tables for scene objects and their JSON round trip. DropInfo holds one entry, an item ID
 * with a chance and a min and max amount, saved under the keys chance, item, min and max.
 * ObjectWithDrop keeps a Drop group with an overall min and max, a suitable-drop flag and the
 * entries. It adds them to the base object's scene JSON under min_drop, max_drop, suit_drop and a
 * drop array. After orientation it also attaches itself to the game manager's transform when it
 * has no parent.
 */
using System;
using UnityEngine;

[Serializable]
public struct DropInfo
{
    public float m_DropChance;
    public int m_ItemId;
    public int m_MinAmmount;
    public int m_MaxAmmount;

    public SimpleJSONExt.JSONClass SaveToSceneLoader()
    {
        SimpleJSONExt.JSONClass node = new SimpleJSONExt.JSONClass();
        node["chance"].AsFloat = m_DropChance;
        node["item"].AsInt = m_ItemId;
        node["min"].AsInt = m_MinAmmount;
        node["max"].AsInt = m_MaxAmmount;

        return node;
    }

    public void LoadFromSceneLoader(SimpleJSONExt.JSONNode json)
    {
        // Reads the same four keys that SaveToSceneLoader writes.
        m_DropChance = json["chance"].AsFloat;
        m_ItemId = json["item"].AsInt;
        m_MinAmmount = json["min"].AsInt;
        m_MaxAmmount = json["max"].AsInt;
    }
}

public class ObjectWithDrop : BaseObject 
{
    [Serializable]
    public struct Drop
    {
        public int m_MinAmount;
        public int m_MaxAmount;
        public bool m_SuitableDrop;
        /// <summary>
        /// When this is null or empty, the whole group is left out of the saved JSON.
        /// </summary>
        public DropInfo[] m_DropInfo;
    }
    
    public Drop m_Drop;

    public override void KillObject(ushort killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);
    }

    public override void ApplyOrientation()
    {
        base.ApplyOrientation();

        // Only an unparented object is moved under the game manager; an existing parent is kept.
        if (m_Transform.parent == null)
        {
            m_Transform.parent = m_MyGameManager.m_Transform;
        }
    }

    public override bool InitObject()
    {
		if (!base.InitObject())
			return false;
        
        return true;
    }

    public override SimpleJSONExt.JSONClass SaveToSceneLoader()
    {
        SimpleJSONExt.JSONClass jsonNode = base.SaveToSceneLoader();
        // Nothing drop-related is written without at least one entry, so the group's min, max and
        // flag are not saved for an object with no entries.
        if (m_Drop.m_DropInfo != null && m_Drop.m_DropInfo.Length > 0)
        {
            jsonNode["min_drop"].AsInt = m_Drop.m_MinAmount;
            jsonNode["max_drop"].AsInt = m_Drop.m_MaxAmount;
            jsonNode["suit_drop"].AsBool = m_Drop.m_SuitableDrop;
            for (int i = 0; i < m_Drop.m_DropInfo.Length; i++)
            {
                // Entry i is written at index i, so load reads the entries back in the same order.
                jsonNode["drop"][i] = m_Drop.m_DropInfo[i].SaveToSceneLoader();
            }
        }

        return jsonNode;
    }

    public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);
        // The group fields are read only when a drop key exists, matching what save writes.
        if (node.ContainsKey("drop"))
        {
            m_Drop.m_MinAmount = node["min_drop"].AsInt;
            m_Drop.m_MaxAmount = node["max_drop"].AsInt;
            m_Drop.m_SuitableDrop = node["suit_drop"].AsBool;
            SimpleJSONExt.JSONArray dropList = node["drop"].AsArray;
            // A null or empty list leaves m_DropInfo as it was.
            if (dropList != null && dropList.Count > 0)
            {
                m_Drop.m_DropInfo = new DropInfo[dropList.Count];
                for (int i = 0; i < m_Drop.m_DropInfo.Length; i++)
                {
                    // Calls the struct method on the array element itself, so the loaded values
                    // land in the array; calling it on a copied local would discard them.
                    m_Drop.m_DropInfo[i].LoadFromSceneLoader(dropList[i]);
                }
            }
        }       
	}
}
