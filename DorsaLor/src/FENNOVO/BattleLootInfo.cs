/*
 * Shows a caption and a row of chest icons, with the earned chests in colour and the rest gray.
 * When more icons are needed than exist, SetChests clones the first icon under the same parent and
 * grows m_Chests. The array must therefore hold at least one image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace FENNOVO
{
    public class BattleLootInfo : MonoBehaviour
    {
        public GameObject m_GrContent;
        public Image[] m_Chests;
        public Text m_Text;

        public void SetChests(string text, int chests, int maxChests)
        {
            m_Text.text = text;

            int lastChests = m_Chests.Length;
            // The array only grows; surplus icons left from an earlier, larger call are hidden by
            // the loop below rather than destroyed.
            if (lastChests < maxChests)
            {
                Image[] newChests = new Image[maxChests];
                for (int i = 0; i < lastChests; ++i)
                {
                    newChests[i] = m_Chests[i];
                }

                GameObject prefab = m_Chests[0].gameObject;
                Transform parent = prefab.transform.parent;
                for (int i = lastChests; i < maxChests; ++i)
                {
                    GameObject newOne = (GameObject)Instantiate(prefab);
                    newOne.transform.SetParent(parent, false);
                    newChests[i] = newOne.GetComponent<Image>();
                }

                m_Chests = newChests;
            }

            // Visibility is set only over the icons that existed before growing, and new clones
            // take the first icon's active state.
            for (int i = 0; i < lastChests; ++i)
            {
                m_Chests[i].gameObject.SetActive(i < maxChests);
            }

            // The first chests icons are coloured and the remaining maxChests - chests are gray. For
            // example, max 5 with chests 2 leaves the last three gray.
            int chestsRest = maxChests - chests;
            for (int i = 0; i < maxChests; ++i)
            {
                m_Chests[i].material = (i < maxChests - chestsRest) ? null : PrefabManager.GetGrayscaleMat();
            }
        }

        public void Hide(bool hide)
        {
            m_GrContent.SetActive(!hide);
        }
    }
}
