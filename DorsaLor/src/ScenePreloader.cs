/*
 * Prepares networking and additively loads the GUI scene. It then initializes the GUI manager and
 * waits for the game-ready callback to load the first prefabs, then replaces everything with the
 * scene named in m_SceneName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScenePreloader : MonoBehaviour {

    public string m_SceneName;

    private void Start() {
        BaseNetwork.PrepareNetwork();
        StartCoroutine( LoadGUI());
    }

    IEnumerator LoadGUI() {
        AsyncOperation op = SceneManager.LoadSceneAsync( "GUI", LoadSceneMode.Additive);
        // Polls once per frame, so Init runs only after the GUI scene has fully loaded.
        while( !op.isDone ) {
            yield return null;
        }
        FENNOVO.GUIManager.m_Instance.Init(null);
        GameHelper.m_Instance.AddCallbackWhenGameIsReady( LoadFirstPrefabs);
    }

    private void LoadFirstPrefabs() {
        PrefabManager.InitFirstPrefabs();
        // If the game is still not ready after prefab setup, LoadScene waits for another ready
        // callback.
        if (GameHelper.m_Instance.IsGameReady()) {
            LoadScene();
        } else {
            GameHelper.m_Instance.AddCallbackWhenGameIsReady( LoadScene);
        }
    }

    private void LoadScene() {
        Debug.LogWarning("***** LoadScene *****");
        SceneManager.LoadScene( m_SceneName);
    }
}
