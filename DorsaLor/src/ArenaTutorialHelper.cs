/*
 * Shows five localized tutorial prompts, ar_1 to ar_5, one every ten seconds through a coroutine
 * started in Start, and then destroys its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class ArenaTutorialHelper : MonoBehaviour
{
    /// <summary>
    /// Passed as the accept callback and does nothing, so accepting only closes the prompt.
    /// </summary>
    void Accept()
    {

    }


    IEnumerator PlayLogic()
    {

        // WaitForSeconds uses scaled time, so a zero time scale holds back the next prompt.
        yield return new WaitForSeconds(10);
        GUIEventManager.OnCustomRequest(Accept, null, LocalizationManager.GetLocalization(@"ar_1"));
        
        yield return new WaitForSeconds(10);
        GUIEventManager.OnCustomRequest(Accept, null, LocalizationManager.GetLocalization(@"ar_2"));
        
        yield return new WaitForSeconds(10);
        GUIEventManager.OnCustomRequest(Accept, null, LocalizationManager.GetLocalization(@"ar_3"));
        
        yield return new WaitForSeconds(10);
        GUIEventManager.OnCustomRequest(Accept, null, LocalizationManager.GetLocalization(@"ar_4"));

        yield return new WaitForSeconds(10);
        GUIEventManager.OnCustomRequest(Accept, null, LocalizationManager.GetLocalization(@"ar_5"));

        Destroy(gameObject);
    }

    void Start()
    {
        StartCoroutine(PlayLogic());
    }
}
