/*
 * Declares a store page with no members beyond those of GUICanvasPage.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using SimpleJSONExt;

#pragma warning disable 0114
#pragma warning disable 0649

namespace FENNOVO
{
	public class GUICanvasSkinStore : GUICanvasPage
	{
		
	}
}
