namespace FENNOVO {
    /// <summary>
    /// 全屏窗口
    /// </summary>
    public class GUICanvasFullScreen : GUICanvasBaseWindow
    {
    }
}
