/*
 * Posts forms as coroutines and passes the reply text to a callback. SendRequest takes its page
 * from the curriculum settings, while the static Post takes any page, so other senders can share
 * it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Singleton that holds web settings and sends curriculum requests to the curriculum data page.
/// </summary>
public class APIManager : MonoBehaviour
{
    public static APIManager instance;

    public WebHostingSetting webHostingSetting;

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }

    public IEnumerator SendRequest(WWWForm form, Action<string> result)
    {
        return Post(webHostingSetting.CurriculumDataPhpPage, form, result);
    }

    public static IEnumerator Post(string url, WWWForm form, Action<string> result)
    {
        using UnityWebRequest request = UnityWebRequest.Post(url, form);
        yield return request.SendWebRequest();

        // On failure the callback is never called, so callers get neither a reply nor an error.
        if (request.result == UnityWebRequest.Result.Success)
        {
            result(request.downloadHandler.text);
        }
    }
}
