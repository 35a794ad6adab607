using UnityEngine.UI;

namespace FENNOVO
{
    /// <summary>
    /// Inventory page adding nothing to the shared page behaviour.
    /// </summary>
    public class GUICanvasInventory : GUICanvasPage
    {
    }
}
