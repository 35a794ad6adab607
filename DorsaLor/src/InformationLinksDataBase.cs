using UnityEngine;
using System;
using DorsaLor.Utilities;

/// <summary>
/// База данных спрайтов информированности игроков
/// </summary>
public class InformationLinksDataBase : ScriptableObjectSingleton<InformationLinksDataBase> 
{
    /// <summary>
    /// Словарь спрайтов информированности игроков
    /// </summary>
    [Serializable]
    public class InformationLinksSprites : SerializedDictionary<int, Sprite> {}

    [SerializeField]
    private InformationLinksSprites m_InformationLinksSprites = new InformationLinksSprites();

    /// <summary>
    /// Спрайт информированности
    /// </summary>
    public Sprite GetSprite(int id)
    {
        // Unknown ids give null; callers keep whatever sprite was there.
        if (!m_InformationLinksSprites.ContainsKey(id))
        {
            return null;
        }

        return m_InformationLinksSprites[id];
    }
}
