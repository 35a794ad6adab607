/*
 * Holds a static instance and the current building mode. SetConstructionMode ignores a repeated
 * mode and clears the selection when entering ConstructionSelection. HasInput reports whether the
 * pointer is in the bottom 100 pixels while a building is selected, or in the rightmost 150 pixels
 * during either construction mode.
 */
using UnityEngine;

public class GUIBuilding : MonoBehaviour 
{
    public enum BuildingMode
    {
		Normal,
        ConstructionSelection,
        BuildingConstruction
    }
    
	public static GUIBuilding m_Instance;
	
	public GameManager        m_MyGameManager;
	public BuildingMode       m_BuildingMode;

    public void  SetConstructionMode(BuildingMode mode)
    {
        if (mode == m_BuildingMode)
            return;

        switch (mode)
        {
			case BuildingMode.ConstructionSelection:
				m_MyGameManager.m_BuildingManager.SelectBuilding(null);
				break;
		}
		
		m_BuildingMode = mode;
    }
    
	void Awake()
	{
		m_Instance = this;
	}

	public bool HasInput()
	{
		return (m_MyGameManager.m_BuildingManager.m_SelectedBuilding != null && Input.mousePosition.y <= 100)
				|| ((m_BuildingMode == BuildingMode.ConstructionSelection || m_BuildingMode == BuildingMode.BuildingConstruction) && Input.mousePosition.x >= Screen.width - 150);
	}
}
