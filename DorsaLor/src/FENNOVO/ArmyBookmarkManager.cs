/*
 * Connects a bookmark strip to army view windows. Start records which bookmark index is the attack
 * view and which is the defense view, and opening a bookmark sets that army window's view type
 * from the bookmark index. Updating the books or disabling the object makes the defense bookmark
 * current again. DisableHack hides the object without that reset through a flag that the next
 * OnDisable consumes.
 */
using System.Collections;

namespace FENNOVO
{
    public class ArmyBookmarkManager : BookmarkManager
    {
        private bool m_BlockDisable = false;
        private int m_AttackKey = -1;
        private int m_DefenseKey = -1;

        protected override void Start()
        {
            for (int i = 0; i < m_Bookmarks.Count; ++i)
            {
                if (m_Bookmarks[i].m_Window is GUICanvasArmyView)
                {
                    // The bookmark index is cast straight to a ViewType, so bookmark order must
                    // match the enum order.
                    GUICanvasArmyView.ViewType key = (GUICanvasArmyView.ViewType)i;

                    switch (key)
                    {
                        case GUICanvasArmyView.ViewType.Attack:
                            m_AttackKey = i;
                            break;
                        // Any army view bookmark that is not Attack becomes the defense key; with
                        // several such bookmarks, the last one wins. If no bookmark holds a
                        // GUICanvasArmyView, both keys stay -1.
                        default:
                            m_DefenseKey = i;
                            break;
                    }
                }
            }
            // The keys are recorded before the base Start runs, so they are already set for any
            // bookmark work the base class does.
            base.Start();

        }

        public override void Localize()
        {
            for (int i = 0; i < m_Bookmarks.Count; ++i)
            {
                string loc = LocalizationManager.GetArmyViewTypeLocalization((GUICanvasArmyView.ViewType)i);
                m_Bookmarks[i].SetText(loc);
            }
        }

        protected override void OnBookmarkOpen(int index)
        {
            m_LastKeyOn = index;

            GUICanvasArmyView win = m_Bookmarks[index].m_Window as GUICanvasArmyView;
            if (win != null)
            {
                win.SetViewType((GUICanvasArmyView.ViewType)index);
            }

            base.OnBookmarkOpen(index);
        }

        protected override IEnumerator UpdateBooks(GUICanvasWindow.WindowType wtype = GUICanvasWindow.WindowType.Count)
        {
            // Opening waits until the end of the frame.
            yield return PrefabManager.Coroutine_WaitForEndOfFrame;
            m_LastKeyOn = GetIndexByWType(wtype);
            m_Bookmarks[m_LastKeyOn].OpenBookmark();
        }

        protected override int GetIndexByWType(GUICanvasWindow.WindowType wtype)
        {
            // The window type is ignored, so every update lands on the defense bookmark.
            return m_DefenseKey;
        }

        public void EnableHack()
        {
            gameObject.SetActive(true);
        }

        public void DisableHack()
        {
            // The flag lets the next OnDisable skip base cleanup and keep the current bookmark;
            // OnDisable clears it so that only one disable is skipped.
            m_BlockDisable = true;
            gameObject.SetActive(false);
        }

        protected override void OnDisable()
        {
            if (m_BlockDisable)
            {
                m_BlockDisable = false;
                return;
            }

            base.OnDisable();
            m_LastKeyOn = m_DefenseKey;
        }
    }
}
