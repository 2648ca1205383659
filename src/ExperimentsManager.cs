/*
 * Lists the experiments of a chosen lesson. GetExperimentData clears the list and posts a select
 * query through APIManager, and the reply's JSON array becomes one list item per experiment, added
 * a tenth of a second apart. Start copies the item prefab and list parent from GameManager, so the
 * list can be filled only after Start has run.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class experiments
{
    public string lesson_id;
    public string experiment_id;
    public string name;
    public string description;
}

[Serializable]
class experimentsArray
{
    /// <summary>
    /// JsonUtility cannot read a bare array, so the reply is read as an object whose QueryResult
    /// field holds the list; this field's name must match the reply's key.
    /// </summary>
    public experiments[] QueryResult;
}

public class ExperimentsManager : MonoBehaviour
{
    [SerializeField]
    private GameManager GameManager;

    private RectTransform ExperimentsParent;
    private GameObject ItemPrefab;

    private void Start()
    {
        ItemPrefab = GameManager.ItemPrefab;
        ExperimentsParent = GameManager.ExperimentsParent;
    }

    public void GetExperimentData(int LessonId)
    {
        // Stops the previously chosen lesson's request and listing, and clears its items.
        StopAllCoroutines();
        RemoveOldExperiment();

        WWWForm form = new WWWForm();
        form.AddField("query", "select_experiments");
        form.AddField("lesson_id", LessonId);
        StartCoroutine(APIManager.instance.SendRequest(form, result));
    }
    void result(string resultText)
    {
        StartCoroutine(AddExperiment(resultText));
    }
    IEnumerator AddExperiment(string resultText)
    {
        experimentsArray dataCollection = JsonUtility.FromJson<experimentsArray>(resultText);

        experiments[] QueryArray = dataCollection.QueryResult;
        for (int i = 0; i < QueryArray.Length; i++)
        {
            // Declared inside the loop so each click handler captures its own experiment.
            experiments experimentData = QueryArray[i];

            GameObject ExperimentObject = Instantiate(ItemPrefab, ExperimentsParent.transform);
            // The unit id comes from the last clicked unit in PopupMenu, not from the reply, and
            // the count is left empty. Because both a lesson id and an experiment id are set, the
            // item's edit and delete reload this experiments list.
            ExperimentObject.GetComponent<SetItemData>().SetItem("Experiment Details", experimentData.experiment_id, experimentData.name, experimentData.description, "", "edit_experiment", "delete_experiment", PopupMenu.instance._unitId, experimentData.lesson_id, experimentData.experiment_id);

            ExperimentObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The lab scene reads the chosen experiment from this key.
                PlayerPrefs.SetInt("ExperimentId", int.Parse(experimentData.experiment_id));
            });
            // With five experiments, for example, the list fills over about half a second.
            yield return new WaitForSeconds(0.1f);
        }
    }
    void RemoveOldExperiment()
    {
        foreach (Transform item in ExperimentsParent.transform)
        { Destroy(item.gameObject); }
    }
}
