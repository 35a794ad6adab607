using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of instantiated prefabs. Objects are handed out by group, name and skin, and LetPrefabGo
/// puts them back, switched off and under the buffer's root, for the next request of the same
/// prefab. The prefab itself comes from PrefabManager.GetPrefab.
/// </summary>
public static class PrefabsBuffer
{
    public delegate PrefabInfo PrefabConstructor(ListOfGameObjects list, object parent, GameObject instantiatedObject);

    /// <summary>
    /// One pooled object. Subclasses cache the components they need in Init and reset them in
    /// ReturnPrefab.
    /// </summary>
    public class PrefabInfo
    {
        public GameObject m_GameObject;
        public Transform m_Transform;
        public ListOfGameObjects m_HomeList;
        public object m_Parent;
        public PrefabConstructor m_Constructor;

        /// <summary>
        /// Without an instantiatedObject, a new copy of the home list's prefab is made.
        /// </summary>
        public virtual void Init(ListOfGameObjects home, object parent, GameObject instantiatedObject)
        {
            m_HomeList = home;
            m_Parent = parent;
            m_GameObject = instantiatedObject != null ? instantiatedObject : Object.Instantiate(home.m_Prefab) as GameObject;
            m_Transform = m_GameObject.transform;
        }

        /// <summary>
        /// Switches the object off and keeps it under the buffer's root until it is asked for again.
        /// </summary>
        public virtual void ReturnPrefab()
        {
            m_Parent = null;
            if (m_GameObject != null)
            {
                m_GameObject.SetActive(false);
                m_Transform.SetParent(GetGlobalBuffer(), false);
            }
        }
    }

    /// <summary>
    /// Every object made from one prefab of one group and skin. m_Free holds the returned ones.
    /// </summary>
    public class ListOfGameObjects
    {
        public string m_Group;
        public string m_Name;
        public string m_Skin;
        public Object m_Prefab;
        public Stack<PrefabInfo> m_Free = new Stack<PrefabInfo>();
    }

    private static Dictionary<string, ListOfGameObjects> m_Lists = new Dictionary<string, ListOfGameObjects>();
    /// <summary>
    /// Objects handed out and not returned yet, so LetPrefabGo can find their info.
    /// </summary>
    private static Dictionary<GameObject, PrefabInfo> m_InUse = new Dictionary<GameObject, PrefabInfo>();
    private static Transform m_Root;
    private static bool m_LoadingNow;

    public static void InitBuffer()
    {
        if (m_Root != null)
            return;

        GameObject root = new GameObject("PrefabsBuffer");
        Object.DontDestroyOnLoad(root);
        m_Root = root.transform;
    }

    public static Transform GetGlobalBuffer()
    {
        if (m_Root == null)
            InitBuffer();
        return m_Root;
    }

    public static GameObject GetNewGameObject(Transform parent)
    {
        GameObject obj = new GameObject();
        if (parent != null)
            obj.transform.SetParent(parent, false);
        return obj;
    }

    private static string GetKey(string group, string name, string skin)
    {
        return group + "/" + PrefabManager.GetSkinOrDefault(skin) + "/" + name;
    }

    /// <summary>
    /// Finds or makes the list for the prefab. The prefab is looked up again while it is missing,
    /// because its bundle may load later.
    /// </summary>
    private static ListOfGameObjects GetList(string group, string name, string skin)
    {
        string key = GetKey(group, name, skin);
        ListOfGameObjects list;
        if (!m_Lists.TryGetValue(key, out list))
        {
            list = new ListOfGameObjects();
            list.m_Group = group;
            list.m_Name = name;
            list.m_Skin = skin;
            m_Lists.Add(key, list);
        }
        if (list.m_Prefab == null)
            list.m_Prefab = PrefabManager.GetPrefab(group, name, skin);
        return list;
    }

    public static void PreloadPrefab(string group, string name, string skin)
    {
        GetList(group, name, skin);
    }

    private static PrefabInfo CreateInfo(ListOfGameObjects list, object parent, PrefabConstructor constructor)
    {
        PrefabInfo info;
        if (constructor != null)
        {
            info = constructor(list, parent, null);
        }
        else
        {
            if (list.m_Prefab == null)
                return null;
            info = new PrefabInfo();
            info.Init(list, parent, null);
        }
        if (info != null)
            info.m_Constructor = constructor;
        return info;
    }

    /// <summary>
    /// A returned object is reused only if it was made by the same constructor, so it carries the
    /// info type the caller expects. Returns null when the prefab is not loaded.
    /// </summary>
    public static PrefabInfo GetPrefabInfo(string group, string name, string skin, object parent, PrefabConstructor constructor)
    {
        return TakePrefabInfo(group, name, skin, parent, constructor, true);
    }

    /// <summary>
    /// A returned object is switched on only when activate is set, so an object asked for
    /// inactive never runs OnEnable/OnDisable here.
    /// </summary>
    private static PrefabInfo TakePrefabInfo(string group, string name, string skin, object parent, PrefabConstructor constructor, bool activate)
    {
        ListOfGameObjects list = GetList(group, name, skin);
        PrefabInfo info = null;
        Stack<PrefabInfo> skipped = null;
        while (list.m_Free.Count > 0)
        {
            PrefabInfo free = list.m_Free.Pop();
            // The scene may have destroyed a pooled object with its parent.
            if (free.m_GameObject == null)
                continue;
            if (free.m_Constructor == constructor)
            {
                info = free;
                break;
            }
            if (skipped == null)
                skipped = new Stack<PrefabInfo>();
            skipped.Push(free);
        }
        if (skipped != null)
        {
            while (skipped.Count > 0)
                list.m_Free.Push(skipped.Pop());
        }

        if (info == null)
        {
            info = CreateInfo(list, parent, constructor);
            if (info == null)
            {
                Debug.LogError("PrefabsBuffer: no prefab " + list.m_Group + "/" + list.m_Name + " skin " + skin);
                return null;
            }
        }
        else
        {
            info.m_Parent = parent;
            info.m_Transform.SetParent(null, false);
        }

        if (info.m_GameObject.activeSelf != activate)
            info.m_GameObject.SetActive(activate);
        m_InUse[info.m_GameObject] = info;
        return info;
    }

    public static GameObject GetPrefab(string group, string name, string skin, bool activate)
    {
        PrefabInfo info = TakePrefabInfo(group, name, skin, null, null, activate);
        return info != null ? info.m_GameObject : null;
    }

    /// <summary>
    /// Makes count objects ahead of time and keeps them switched off in the pool.
    /// </summary>
    public static void PrewarmPrefabs(string group, string name, string skin = null, int count = 1, PrefabConstructor constructor = null)
    {
        ListOfGameObjects list = GetList(group, name, skin);
        for (int i = 0; i < count; ++i)
        {
            PrefabInfo info = CreateInfo(list, null, constructor);
            if (info == null)
                return;
            info.ReturnPrefab();
            list.m_Free.Push(info);
        }
    }

    /// <summary>
    /// Hands an object back. An object the buffer did not make is destroyed instead. parent, when
    /// given, keeps the returned object under that parent rather than the buffer's root.
    /// </summary>
    public static void LetPrefabGo(GameObject obj, GameObject parent = null, bool makeItInactiveFirst = true)
    {
        if (obj == null)
            return;

        PrefabInfo info;
        if (!m_InUse.TryGetValue(obj, out info))
        {
            Object.Destroy(obj);
            return;
        }

        if (makeItInactiveFirst)
            obj.SetActive(false);
        m_InUse.Remove(obj);
        info.ReturnPrefab();
        if (parent != null)
            info.m_Transform.SetParent(parent.transform, false);
        info.m_HomeList.m_Free.Push(info);
    }

    /// <summary>
    /// Called by an object that was switched off while handed out. Unlike LetPrefabGo it leaves
    /// objects the buffer did not make alone.
    /// </summary>
    public static void TryToTakeTheObjectBack(GameObject obj)
    {
        if (obj != null && m_InUse.ContainsKey(obj))
            LetPrefabGo(obj, null, false);
    }

    public static bool IsLoadingNow()
    {
        return m_LoadingNow;
    }

    public static void NewMapStartedToLoad()
    {
        m_LoadingNow = true;
    }

    public static void NewMapWasLoaded()
    {
        m_LoadingNow = false;
    }

    /// <summary>
    /// Before a level change: pooled objects are destroyed and the lists forgotten, since the next
    /// level loads its own bundles. Objects still handed out go with the old scene.
    /// </summary>
    public static void PreparePrefabsForClearance()
    {
        foreach (ListOfGameObjects list in m_Lists.Values)
        {
            foreach (PrefabInfo info in list.m_Free)
            {
                if (info.m_GameObject != null)
                    Object.Destroy(info.m_GameObject);
            }
            list.m_Free.Clear();
        }
        m_Lists.Clear();
        m_InUse.Clear();
    }
}
