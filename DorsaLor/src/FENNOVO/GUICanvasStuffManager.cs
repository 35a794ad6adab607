/*
 * Declares GUICanvasStuffManager, a GUICanvasWindow that adds no members of its own.
 */
#define CS_ENABLE_LOG

using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class GUICanvasStuffManager : GUICanvasWindow
    {
    }
}
