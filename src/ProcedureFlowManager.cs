using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton that holds the add-node panel and sends procedure flow requests to their page.
/// </summary>
public class ProcedureFlowManager : MonoBehaviour
{
    public static ProcedureFlowManager instance;

    public WebHostingSetting webHostingSetting;
    public AlertPanel AddNodePanel;

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }

    public IEnumerator SendRequest(WWWForm form, Action<string> result)
    {
        return APIManager.Post(webHostingSetting.ProcedureFlowDataPhpPage, form, result);
    }
}
