/*
 * Holds two id-to-sprite tables, one for badge pictures and one for border frames, both filled in
 * the inspector and read through its singleton base. Each getter returns null when the id has no
 * entry, instead of throwing.
 */
using System;

using UnityEngine;

using DorsaLor.Utilities;

public class BadgesDataBase : ScriptableObjectSingleton<BadgesDataBase>
{
    #region SerializeDictionary
    /// <summary>
    /// These are non-generic subclasses so the serialized dictionary types can be stored as fields.
    /// </summary>
    [Serializable]
    public class BageImages : SerializedDictionary<int, Sprite> { }
    [Serializable]
    public class BageBorderImages : SerializedDictionary<int, Sprite> { }
    #endregion
    
    [SerializeField]
    private BageImages				m_BadgeImages = new BageImages();

    [SerializeField]
    private BageBorderImages        m_BadgeBorderImages = new BageBorderImages();

    public Sprite GetBadgeSprite(int badgeId)
    {
        if (!m_BadgeImages.ContainsKey(badgeId))
        {
            return null;
        }

        return m_BadgeImages[badgeId];
    }

    public Sprite GetBadgeBorderSprite(int borderid)
    {
        if(!m_BadgeBorderImages.ContainsKey(borderid))
        {
            return null;
        }

        return m_BadgeBorderImages[borderid];
    }
}
