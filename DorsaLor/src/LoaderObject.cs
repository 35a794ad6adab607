/*
 * Base for scene-loader objects: saving records the runtime type name under "class", and loading
 * takes the game manager from the loader.
 */
using UnityEngine;
using SimpleJSONExt;

public class LoaderObject : MonoBehaviour
{
    protected GameManager m_MyGameManager;

    public virtual JSONClass SaveForSceneLoader()
    {
        JSONClass json = new JSONClass();
        json["class"] = this.GetType().ToString();
        return json;
    }

    public virtual void LoadFromSceneLoader(JSONClass json, SceneLoader loader)
    {
        m_MyGameManager = loader.m_MyGameManager;
    }
}
