/*
 * Floating window type that adds nothing beyond the base window class.
 */
namespace FENNOVO
{
    public class GUICanvasFloat : GUICanvasBaseWindow
    { }
}
