/*
 * Tracks groups of arena towers that each share a force field, and regrows dead towers over
 * RepairTime seconds. A force field stays visible while at least one tower in its group is alive.
 * Callbacks set through ApplyMobTag report field changes and periodic group heals to the owner.
 * The instance that makes decisions resurrects towers and drives the heal timer, while other
 * instances only mirror hit points. Groups are saved as transform instance IDs and rebuilt through
 * the SceneLoader.
 */
using UnityEngine;
using System;
using SimpleJSONExt;

[Serializable]
public class ArenaBaseController {
    /// <summary>
    /// Seconds between group heals in FixedUpdateObject; it also scales the heal amount that the
    /// owner computes.
    /// </summary>
    public const float HealPeriod = 1;

    [Serializable]
	public class ObjectGroup
	{
		public ArenaBaseTower[] m_Towers;
		public GameObject		m_ForceField;
        /// <summary>
        /// Time stamp, in realtimeSinceStartup seconds, that the heal timer compares against;
        /// damage pushes it into the future.
        /// </summary>
        public float            m_LastHealTime = 0;

        /// <summary>
        /// Hooked to each tower's damage callback, so any hit on any tower of the group delays that
        /// group's heals.
        /// </summary>
        public void OnTowerDamaged(BaseObject target, ElementBase spell, int damage, byte flag)
        {
            const float DamageFallBack = 5;

            // Damage at t=100 sets this to 105, so with HealPeriod 1 the next heal can fire only
            // once time passes 106.
            m_LastHealTime = Time.realtimeSinceStartup + DamageFallBack;
        }
    }
	
	public ObjectGroup[] m_Groups;
	
	public delegate void UpdateFieldsCallBackHandler(byte groupNum, bool active);
	public delegate void HealGroupCallBackHandler(byte groupNum);

    [NonSerialized]
    public bool m_CanRepair = true;

	private UpdateFieldsCallBackHandler     m_CallbackFields;
    private HealGroupCallBackHandler        m_HealGroupCallback;
		
	public float RepairTime = 10;
	
	public void UpdateFields()
	{
		// The field callback is set only through ApplyMobTag, so instances that registered none
		// never toggle fields here.
		if (m_CallbackFields == null)
			return;
		
		for (byte i = 0; i < m_Groups.Length; i++)
		{
            ObjectGroup group = m_Groups[i];

            bool active = false;

            // Null entries, such as towers that could not be resolved on load, are skipped and
            // never keep a field up.
            for (int k = 0; k < group.m_Towers.Length; k++)
            {
                if (group.m_Towers[k] != null && group.m_Towers[k].IsDead() == false)
                {
                    active = true;
                    break;
                }
            }

            // Acting only on a change means the callback fires once per transition, not on every
            // call.
            if (group.m_ForceField.activeInHierarchy != active)
            {
                group.m_ForceField.SetActive(active);
                m_CallbackFields(i, active);
            }
		}
	}

    public void FixedUpdateObject(float deltaTime, BaseObject.MobTag tag, bool isResponsible)
    {
        // m_CanRepair is NonSerialized, so it starts true whenever the controller is created.
        if (!m_CanRepair)
            return;

        for (byte i = 0; i < m_Groups.Length; i++)
        {
			ObjectGroup group = m_Groups[i];
		
            foreach(ArenaBaseTower tower in group.m_Towers)
            {
                if (tower == null)
                    continue;

                // Online towers are not regrown; they only take the tag and drive the group's heal
                // timer.
                if (tower.m_TowerState == ArenaBaseTower.TowerState.Online)
                {
					tower.mobTag = tag;
					
					if ( isResponsible )
					{
                        float time = Time.realtimeSinceStartup;

                        if ( time > group.m_LastHealTime + HealPeriod)
						{
                            group.m_LastHealTime = time;

							if ( m_HealGroupCallback != null )
							{
								m_HealGroupCallback(i);
							}
                        }
					}

                    continue;
                }

                // Regrows the full bar over RepairTime seconds, keeping the fraction in m_FloatHP
                // because HitPoints is an int. With MaxHitPoints 200, RepairTime 10 and deltaTime
                // 0.02, each step adds 0.4.
                tower.m_FloatHP += tower.MaxHitPoints * deltaTime / RepairTime;
                tower.HitPoints = (int)tower.m_FloatHP;

                // Only the deciding instance resurrects the tower, and the others clamp hit
                // points. Either way UpdateFields runs so the group's field can come back.
                if (tower.HitPoints >= tower.MaxHitPoints)
                {
					if ( isResponsible )
						tower.RessurectObject(100, true, true);
					else
						tower.HitPoints = tower.MaxHitPoints;
					
                    UpdateFields();
                }
            }
        }
    }

    public void ApplyMobTag(BaseObject.MobTag mobTag, UpdateFieldsCallBackHandler callback, HealGroupCallBackHandler healCallback)
    {
        // A null argument keeps any earlier callback rather than clearing it.
        if (callback != null)
            m_CallbackFields = callback;
        if (healCallback != null)
            m_HealGroupCallback = healCallback;

        foreach (ObjectGroup group in m_Groups)
        {
            foreach (ArenaBaseTower tower in group.m_Towers)
            {
                if (tower == null)
                    continue;

                tower.mobTag = mobTag;

                // Kill and damage hooks are attached only when a field callback exists, which is
                // the case on the deciding instance.
                if (m_CallbackFields != null)
                {
                    tower.m_OnKilledCallback += UpdateFields;
                    tower.m_DamageCallback += group.OnTowerDamaged;
                }
            }

            Renderer field = group.m_ForceField.GetComponent<Renderer>();
            if (field != null)
            {
                // The field tint is white by default, red for Team1 and blue for Team2.
                Color c = Color.white;
                switch (mobTag)
                {
                    case BaseObject.MobTag.Team1:
                        c = Color.red;
                        break;
                    case BaseObject.MobTag.Team2:
                        c = Color.blue;
                        break;
                }

                field.material.SetColor(PrefabManager.TintColor, c);
            }
        }
    }
    // Saving/Loading
    public void SaveToSceneLoader(SimpleJSONExt.JSONClass json)
    {
        for (int i = 0; i < m_Groups.Length; i++)
        {
            for (int j = 0; j < m_Groups[i].m_Towers.Length; j++)
            {
                // Towers and fields are stored by transform instance ID, which LoadFromSceneLoader
                // resolves through loader.GetGameObjectById.
                json["groups"][i]["towers"][j].AsInt = m_Groups[i].m_Towers[j].transform.GetInstanceID();
            }

            json["groups"][i]["field"].AsInt = m_Groups[i].m_ForceField.transform.GetInstanceID();
        }

        json["r_time"].AsFloat = RepairTime;
    }

    public void LoadFromSceneLoader(SimpleJSONExt.JSONClass node, SceneLoader loader)
    {
        JSONArray groups = node["groups"].AsArray;
        if (groups != null)
        {
            m_Groups = new ObjectGroup[groups.Count];
            for (int i = 0; i < m_Groups.Length; i++)
            {
                m_Groups[i] = new ObjectGroup();

                JSONArray towers = groups[i]["towers"].AsArray;
                if (towers != null)
                {
                    m_Groups[i].m_Towers = new ArenaBaseTower[towers.Count];
                    for (int j = 0; j < m_Groups[i].m_Towers.Length; j++)
                    {
                        // An ID that does not resolve to an object leaves a null slot, which the
                        // update loops skip.
                        GameObject go = loader.GetGameObjectById(towers[j].AsInt);
                        if (go != null)
                            m_Groups[i].m_Towers[j] = go.GetComponent<ArenaBaseTower>();
                    }
                }

                m_Groups[i].m_ForceField = loader.GetGameObjectById(groups[i]["field"].AsInt);
            }
        }

        RepairTime = node["r_time"].AsFloat;
    }
}
