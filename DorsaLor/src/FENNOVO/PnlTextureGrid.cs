/*
 * Lets the player pick a grid texture type. Buttons map by index to a fixed order of grid types,
 * and each button is given the planet's current skin. Buttons whose type is not allowed are
 * switched off. Clicks pass the button's grid type to m_GridTextureSelectClbck.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
  public class PnlTextureGrid : MonoBehaviour
  {
    public GridTexButton[] m_GridTexButtons;

    public UnityAction<HexGridSphere.GridType> m_GridTextureSelectClbck;

    void OnGridTextureSelect(HexGridSphere.GridType gtype)
    {
      if(m_GridTextureSelectClbck != null)
        m_GridTextureSelectClbck(gtype);
    }

    void Awake()
    {
      InitTextureButtons();
    }

    void OnEnable()
    {
      // Runs on every enable, so the skin and allowed states match the planet whenever the panel
      // is shown.
      InitSkinsForTexButtons();
    }

    void InitTextureButtons()
    {
      for (int i = 0; i < m_GridTexButtons.Length; i++)
      {
        // Assignment replaces any handler already on the button instead of adding to it.
        m_GridTexButtons[i].m_OnBtnClickClbck = TextureClick;
      }
    }

    void InitSkinsForTexButtons()
    {
      HexGridSphere.GridType gtype = HexGridSphere.GridType.Grass;
      string skin = GUIManager.m_MyGameManager.m_LandLord.PlanetInfo.CurrentSkin;

      if (string.IsNullOrEmpty(skin))
        skin = "greenobstacles";

      bool allowedGrid = false;

      for (int i = 0; i < m_GridTexButtons.Length; i++)
      {
        gtype = GetTextureGridType(i);

        m_GridTexButtons[i].GiveData(gtype, skin);

        allowedGrid = HexGridSphere.isGridAllowed(gtype);

        m_GridTexButtons[i].SwitchElement(!allowedGrid, true);
      }
    }

    /// <summary>
    /// Button index to grid type; indexes beyond 8 fall back to Grass.
    /// </summary>
    static HexGridSphere.GridType GetTextureGridType(int index)
    {
      switch (index)
      {
        case 0: return HexGridSphere.GridType.Grass;
        case 1: return HexGridSphere.GridType.Mountain;
        case 2: return HexGridSphere.GridType.Snow;
        case 3: return HexGridSphere.GridType.Sand;
        case 4: return HexGridSphere.GridType.Dirt;
        case 5: return HexGridSphere.GridType.Water;
        case 6: return HexGridSphere.GridType.StonesOnGrass;
        case 7: return HexGridSphere.GridType.DarkGrass;
        case 8: return HexGridSphere.GridType.Mountain2;
      }

      return HexGridSphere.GridType.Grass;
    }

    private void TextureClick(ComplexButton cbtn)
    {
      GridTexButton mybtn = cbtn as GridTexButton;
      OnGridTextureSelect(mybtn.m_GType);
    }

    /// <summary>
    /// Starts true, so the first Hide(true) is ignored and the first Hide(false) activates the
    /// panel.
    /// </summary>
    private bool m_Hidden = true;

    public virtual void Hide(bool hide, bool animate = false)
    {
      if(m_Hidden == hide)
        return;

      m_Hidden = hide;

      gameObject.SetActive(!hide);
    }
  }
}
