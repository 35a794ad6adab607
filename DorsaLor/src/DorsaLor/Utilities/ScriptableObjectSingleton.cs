using UnityEngine;

namespace DorsaLor.Utilities
{
    /// <summary>
    /// A data asset with one shared instance: the asset named after the type in Resources, or an
    /// empty one when there is no such asset.
    /// </summary>
    public class ScriptableObjectSingleton<T> : ScriptableObject where T : ScriptableObject
    {
        private static T m_Instance;

        public static T Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = Resources.Load<T>(typeof(T).Name);
                    if (m_Instance == null)
                        m_Instance = CreateInstance<T>();
                }
                return m_Instance;
            }
        }
    }
}
