/*
 * Declares a floating canvas window type that adds no members.
 */
namespace FENNOVO
{
    public class GUICanvasBegin : GUICanvasFloat
    {        
    }
}
