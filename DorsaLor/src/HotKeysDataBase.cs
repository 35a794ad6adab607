/*
 * Asset-backed singleton that maps hot-key names to KeyCodes through a serialized dictionary
 * edited on the asset.
 */
using UnityEngine;
using System;
using DorsaLor.Utilities;

/// <summary>
/// База данных клавиатурных кнопок
/// </summary>
public class HotKeysDataBase : ScriptableObjectSingleton<HotKeysDataBase> 
{
    /// <summary>
    /// Словарь горячих кнопок
    /// </summary>
    [Serializable]
    public class HotKeys : SerializedDictionary<string, KeyCode> {}

    [SerializeField]
    private HotKeys m_HotKeys = new HotKeys();

    public KeyCode GetKeyByName(string name, out bool isFound)
    {
        if (!m_HotKeys.ContainsKey(name))
        {
            // An unknown name reports isFound as false and returns JoystickButton19, so callers
            // must check the flag rather than the returned key.
            isFound = false;
            return KeyCode.JoystickButton19;
        }
        
        isFound = true;
        return m_HotKeys[name];
    }
}
