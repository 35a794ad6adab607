/*
 * Adds an APIClient to this object when none exists yet and shows the loader splash. If no
 * GUIManager instance exists, it additively loads the GUI scene and then the Metrics scene before
 * calling APIClient.Instance.InitAwake; otherwise it calls InitAwake at once.
 */
using UnityEngine; 
using System.Collections;
using FENNOVO;
using DorsaLor.Scripts;
using UnityEngine.SceneManagement;


namespace DorsaLor.Network.API
{

    public class APIClientHolder : MonoBehaviour
    {	

        void Awake (){
            if (APIClient.Instance == null){
                
				Debug.unityLogger.logHandler = new GameLogHandler();

                gameObject.AddComponent<APIClient>();
            }
			GUIManager.ShowLoader (PrefabUnsorted.LoaderSplash2);
			if (GUIManager.m_Instance == null) {
				StartCoroutine (LoadGUIAndMetric ());
			} else {
				APIClient.Instance.InitAwake ();
			}
        }

		IEnumerator LoadGUIAndMetric(){
			var op = SceneManager.LoadSceneAsync("GUI", LoadSceneMode.Additive);
			GUIManager.ShowLoaderMessage ("Loading nice pictures");
			// Checks once per frame until the scene has loaded, so Metrics starts loading only
			// after GUI is done.
			while (!op.isDone) {
				yield return null;
			}

			op = SceneManager.LoadSceneAsync("Metrics", LoadSceneMode.Additive);
			while (!op.isDone) {
				yield return null;
			}

			APIClient.Instance.InitAwake ();
		}

	}
}
