/*
 * Statue whose immunity and beam visuals a boss drives. AddImmuneBuff shields it and hides the
 * beam; RemoveImmuneBuff lifts the shield and aims a level beam at the given object. Killing it
 * swaps the ball for its explosion, and the three effect objects are saved and restored by scene
 * instance id.
 */
using UnityEngine;

public class HealStatue : DestructableObject
{
    /// <summary>
    /// Buff instance from the latest AddImmuneBuff, removed by RemoveImmuneBuff.
    /// </summary>
    BuffBase m_BuffInstance;

    public GameObject m_BeamObject;
    public GameObject m_BallObject;
    public GameObject m_BallExplosionObject;

    public void AddImmuneBuff(BuffBase buff)
    {
        m_BuffInstance = AddBuff(buff);

        HideInfo(true);

        m_BeamObject.SetActive(false);
    }
    protected override void Start()
    {
        base.Start();

        if (m_BeamObject != null)
            m_BeamObject.SetActive(false);
    }

    /// <summary>
    /// Stretches the beam along local z to distance / 8 and sets the particle renderer's length
    /// scale to the full distance; 16 units gives z scale 2 and length scale 16.
    /// </summary>
    void ChangeScaleForTransform(Transform trm, float scale)
    {
        trm.localScale = new Vector3(1, 1, scale / 8);
        var beam = trm.Find("Beam");
        if(beam != null)
        {
            var bp = beam.GetComponent<ParticleSystem>();
            if(bp != null)
            {
                var bpr = bp.GetComponent<ParticleSystemRenderer>();
                if(bpr != null)
                {
                    bpr.lengthScale = scale;
                }
            }
        }
    }

    public void RemoveImmuneBuff(BaseObject obj)
    {
        RemoveBuff(m_BuffInstance);

        HideInfo(false);

        m_BeamObject.SetActive(true);

        // The height difference is zeroed so the beam stays level and its length is the horizontal
        // distance.
        Vector3 delta = obj.m_Transform.position - m_Transform.position; delta.y = 0;
        m_BeamObject.transform.LookAt(m_BeamObject.transform.position + delta, m_Transform.up);
        ChangeScaleForTransform(m_BeamObject.transform, delta.magnitude);
    }

    public override void KillObject(ushort killTime, bool dropItems)
    {
        base.KillObject(killTime, dropItems);

        m_BeamObject.SetActive(false);
        m_BallObject.SetActive(false);

        m_BallExplosionObject.SetActive(true);
    }

    public override SimpleJSONExt.JSONClass SaveToSceneLoader()
    {
        var node = base.SaveToSceneLoader();

        if (m_BeamObject != null)
            node["childs"].AsInt = SceneLoader.GetInstanceId(m_BeamObject);

        if (m_BallObject != null)
            node["objects"].AsInt = SceneLoader.GetInstanceId(m_BallObject);

        if (m_BallExplosionObject != null)
            node["explosion"].AsInt = SceneLoader.GetInstanceId(m_BallExplosionObject);

        return node;
    }

    /// <summary>
    /// Each reference is replaced only when its key is present, otherwise the existing value is
    /// kept.
    /// </summary>
    public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
    {
        base.LoadFromSceneLoader(node, loader);

        if (node.ContainsKey("childs"))
            m_BeamObject = loader.GetGameObjectById(node["childs"].AsInt);

        if (node.ContainsKey("objects"))
            m_BallObject = loader.GetGameObjectById(node["objects"].AsInt);

        if (node.ContainsKey("explosion"))
            m_BallExplosionObject = loader.GetGameObjectById(node["explosion"].AsInt);
    }
}
