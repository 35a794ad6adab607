/*
 * Makes a selected object pulse in brightness by scaling the colors of its renderers' shared
 * materials, and restores the saved materials and colors when destroyed. Assigning
 * m_SelectedObject runs Init, which caches the renderers, materials and base colors. Update and
 * OnDestroy do nothing while the object is a building under construction.
 */
using UnityEngine;

public class SelectedBuildingBlinking : MonoBehaviour
{ 
	const float MinColor = 1.0f;
	const float MaxColor = 2.5f;
	
	Transform m_Transform;
	
	public BaseObject m_SelectedObject
	{
		get {return _SelectedObject;}
		set 
        {
            _SelectedObject = value;
            Init();
        }
	}
	BaseObject _SelectedObject;
	
	public Material[] m_Materials;
	
	MeshRenderer[] m_Renderers;
	Color[] m_RenderersColor;
	
	void Init ()
	{
		m_Transform = transform;
		m_Renderers = m_Transform.GetComponentsInChildren<MeshRenderer>();
		
		// With no renderers Init stops here, and the loops in Update and OnDestroy then run zero
		// times.
		if(m_Renderers.Length == 0) return;
		
		m_RenderersColor = new Color[m_Renderers.Length];

        BuildingBase building = m_SelectedObject as BuildingBase;
        // A building under construction supplies its real materials through GetRealMaterials; any
        // other object uses each renderer's current shared material.
        if(building == null || building.m_UnderConstruction == false)
        {
            m_Materials = new Material[m_Renderers.Length];
            for (int i = 0; i < m_Renderers.Length; i++)
            {
                m_Materials[i] = m_Renderers[i].sharedMaterial;
            }
        }
        else
        {
            m_Materials = building.GetRealMaterials();
        }

		for (int i = 0; i < m_Materials.Length; i++) 
		{
            // For materials without a _Color property, m_RenderersColor keeps its default color.
            if (m_Materials[i].HasProperty("_Color"))
            {
                m_RenderersColor[i] = m_Materials[i].color;
            }
		}
	}
	void Update () 
	{
        BuildingBase building = m_SelectedObject as BuildingBase;
        if (building != null && building.m_UnderConstruction == true)
        {
            return;
        }
		// The factor swings between MinColor and MaxColor, that is 1.0 to 2.5, driven by real
		// time, so the game's time scale does not affect it.
		float factor = MinColor + Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 1.5f) * 1.5f);
		for (int i = 0; i < m_Renderers.Length; i++) 
		{
			
			// Writing to shared materials affects every renderer that uses the same material until
			// OnDestroy restores it.
			m_Renderers[i].sharedMaterial.color = m_RenderersColor[i] * factor;
		}
	}

	void OnDestroy()
	{
        BuildingBase building = m_SelectedObject as BuildingBase;
        if (building != null && building.m_UnderConstruction == true)
        {
            return;
        }
        for (int i = 0; i < m_Renderers.Length; i++)
		{
            if(m_Renderers[i] != null)
            {
                // Puts back the materials saved in Init along with their original colors;
                // renderers that have already been destroyed are skipped.
                m_Renderers[i].sharedMaterial = m_Materials[i];
                if (m_Materials[i].HasProperty("_Color"))
                {
                    m_Materials[i].color = m_RenderersColor[i];
                }
            }
		}
	}
}
