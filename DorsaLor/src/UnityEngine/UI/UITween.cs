/*
 * UI element contracts: switching on or off with a force flag, bookmark indexing, tutorial
 * blocking, and iDatable taking any number of objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public interface ISwitchable
    {
        void SwitchElement(bool off, bool force);
    }

    public interface IBookmark
    {
        void SetBookmarkIndex(int index);
    }

    public interface ITutorialBlocker
    {
        void BlockForTutorial(bool off);
    }

    public interface iDatable
    {
        void GiveData(params object[] obj);
    }    
}
