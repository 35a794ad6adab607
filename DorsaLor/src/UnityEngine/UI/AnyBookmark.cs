/*
 * Plain bookmark type that adds nothing to Bookmark's behaviour.
 */
namespace UnityEngine.UI
{
    public class AnyBookmark : Bookmark
    {
        
    }
}
