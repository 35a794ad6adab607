/*
 * Dialog-box window type that adds nothing to the base window class.
 */
namespace FENNOVO {
    public class GUICanvasDialogBox : GUICanvasBaseWindow
    { }
}
