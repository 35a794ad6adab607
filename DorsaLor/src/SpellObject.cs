/*
 * Is the scene object behind a spell: it saves which parent and spell own it, and loads its
 * position from JSON. It also handles destruction. DestroyObject acts only while m_Initialized is
 * set, clears that flag, and waits one fixed update before Destroy returns the object to the
 * prefab buffer. A ServerRemoveSpellObject message kills the object without dropping items.
 */
using System;
using UnityEngine;
using System.Collections;
using SimpleJSONExt;


using Type = System.Int32;
using Types = System.Byte;

public class SpellObject : BaseObject
{
    public SpellObject()
        : base()
    {
    }

    public override void KillObject(UInt16 killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);
    }

    public void SaveParent(JSONClass json, ElementBase spell)
    {
        json["spl_obj"]["parent"].AsInt = spell.m_Parent.m_InstanceId;
        // Both ids are stored under "spl_obj".
        json["spl_obj"]["spell_id"].AsInt = spell.GetSpellUniqueId();
    }


    protected virtual void Destroy()
    {
        base.OnDestroy();
        // The invisible instance id is cleared before the object is returned to the prefab buffer
        // for reuse.
        SetInvisibleInstanceId(0);
        PrefabsBuffer.LetPrefabGo(gameObject);
    }

    protected void DestroyWithCheck()
    {
        Destroy();
    }

    public override void DestroyObject()
    {
        // Clearing the flag first makes later calls do nothing until the object is initialized
        // again.
        if (m_Initialized)
        {
            m_Initialized = false;
            StartCoroutine(DestroyInNextFrame());
        }
    }

    IEnumerator DestroyInNextFrame()
    {
        yield return PrefabManager.Coroutine_WaitForFixedUpdate;
        DestroyWithCheck();
    }

    public override void Deserialize(SimpleJSONExt.JSONNode json)
    {
        base.Deserialize(json);

        // The position is read from the same JSON node as the base data.
        Vector3Short position = new Vector3Short(json);
        SetLocalPosition(position.GetFloatVector());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // A disabled object counts as uninitialized, so DestroyObject does not start its
        // coroutine.
        m_Initialized = false;
    }
   

    public override void ApplyMessage(byte cmdId, UnnyNet.MessageInfo info, object[] arg)
    {
        base.ApplyMessage(cmdId, info, arg);

        switch ((UnnyMessages)cmdId)
        {
            case UnnyMessages.ServerRemoveSpellObject:
                {
                    // Kill time 0 and no item drops.
                    KillObject(0, false);
                }
                break;
        }
    }
}
