/*
 * Sizes a UI element by tiling and notes when a text's font size comes from a fixed set. TileScale
 * works out its tile size once in Start and flags m_Initialized. UpdateImage then fits whole tiles
 * between fixed borders and scales the result to the requested window size. CommonText keeps its
 * enum and the base fontSize in step only through its property setter.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENNOVO
{
  public class TileScale : MonoBehaviour
  {
    public int m_ImageWidth;
    public int m_ImageHeight;

    public int m_BorderLeft;
    public int m_BorderRight;
    public int m_BorderTop;
    public int m_BorderBottom;

    public RawImage m_RamImage;

    public GUICanvasWindow.CanvasType m_CanType;
    public UnityAction m_OnInitClbck;
    [System.NonSerializedAttribute]public bool m_Initialized;

    int m_TileWidth;
    int m_TileHeight;

    RectTransform m_RTransform;


    /// <summary>
    /// Runs the optional callback so a caller can wait for Start before calling UpdateImage, which
    /// needs m_RTransform and the tile sizes.
    /// </summary>
    void OnInit()
    {
    if (m_OnInitClbck != null)
      m_OnInitClbck();
    }
    void Start()
    {
      // The tile is the image minus its borders; for example, 64 wide with 8-pixel left and right
      // borders gives a 48-pixel tile.
      m_TileWidth = m_ImageWidth - m_BorderLeft - m_BorderRight;
      m_TileHeight = m_ImageHeight - m_BorderTop - m_BorderBottom;

      m_RTransform = transform as RectTransform;

      m_Initialized = true;
      OnInit();
    }

    /// <summary>
    /// can only make the sprite bigger (by tiling)
    /// </summary>
    public void UpdateImage(float winHeight, float winWidth)
    {
      // Tile counts round to the nearest whole tile; for example, width 200 with 8+8 borders and
      // 48-pixel tiles gives (184/48)+0.5 = 4.33, so 4 tiles, a new width of 208 and scaleX
      // 200/208 ≈ 0.96. Note the parameter order: height comes first.
      int tileHCount = (int)((winWidth - m_BorderLeft - m_BorderRight) / m_TileWidth + 0.500f);
      int tileVCount = (int)((winHeight - m_BorderTop - m_BorderBottom) / m_TileHeight + 0.500f);

      float newWidth = m_BorderLeft + tileHCount * m_TileWidth + m_BorderRight;
      float newHeight = m_BorderTop + tileVCount * m_TileHeight + m_BorderBottom;

      float scaleX = winWidth / newWidth;
      float scaleY = winHeight / newHeight;

      m_RTransform.sizeDelta = new Vector2(newWidth, newHeight);
      m_RTransform.localScale = new Vector3(scaleX, scaleY, 1);

      if (m_RamImage != null)
        m_RamImage.uvRect = new Rect(0,0, (float)tileHCount, (float)tileVCount);
    }
  }

  public class CommonText : Text
  {
    public enum FonSizes
    {
            Size14 = 14, Size20 = 20, Size24 = 24, Size30 = 30, Size40 = 40, Size80 = 80
    }

    [SerializeField]private FonSizes m_FontSizeEnum = FonSizes.Size14;


    public FonSizes FontSizeEnum
    {
      get{ return m_FontSizeEnum; }
      set{
        // Only the setter pushes the value into Text.fontSize; writing the serialized field
        // directly leaves the font size unchanged.
        base.fontSize = (int)value;
        m_FontSizeEnum = value;
      }
    }
  }
}
