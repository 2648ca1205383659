/*
 * A scene-wide holder for the web settings, hover menu and drop area that the lab scripts use. It
 * also provides SendRequest, a coroutine that posts a form to the lab PHP page and passes the
 * response text to the callback only on success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class LabSetupManager : MonoBehaviour
{
    public static LabSetupManager instance;

    public WebHostingSetting webHostingSetting;

    public GameObject HoveMenu;
    public Transform ParentDropArea;

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }
    void Start()
    {
        // After 0.3 s, hides the hover menu by setting its CanvasGroup alpha to 0.
        Invoke("ResetHoveMenuAlpha", 0.3f);
    }

    private void ResetHoveMenuAlpha()
    {
        HoveMenu.GetComponent<CanvasGroup>().alpha = 0;
    }
    public IEnumerator SendRequest(WWWForm form, Action<string> result)
    {
        using UnityWebRequest request = UnityWebRequest.Post(webHostingSetting.LabItemPhpPage, form);
        yield return request.SendWebRequest();

        // On failure the callback is never called, so callers receive no result at all.
        if (request.result == UnityWebRequest.Result.Success)
        {
            result(request.downloadHandler.text);
        }
    }
}
