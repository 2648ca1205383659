/*
 * Fetches a chosen unit's lessons from the server and lists them as clickable items under a shared
 * parent. GetLessonData clears the old list and sends the request with result as its callback.
 * result starts AddLesson, which builds one item per lesson and wires each click to load that
 * lesson's experiments. Start must run first, since it caches the prefab and parent from
 * GameManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Field names must match the JSON keys, since JsonUtility fills fields by name; every value,
/// counts included, arrives as a string.
/// </summary>
[Serializable]
public class lessons
{
    public string unit_id;
    public string lesson_id;
    public string name;
    public string description;
    public string experimentCount;
}

[Serializable]
class lessonsArray
{
    public lessons[] QueryResult;
}

public class LessonsManager : MonoBehaviour
{
    [SerializeField]
    private GameManager GameManager;
    [SerializeField]
    private ExperimentsManager EperimentsManager;

    private RectTransform LessonsParent; 
    private GameObject ItemPrefab;

    public event Action<Button> ButtonSelected;

    private void Start()
    {
        ItemPrefab = GameManager.ItemPrefab;
        LessonsParent = GameManager.LessonsParent;
    }

    public void GetLessonData(int UnitId)
    {
        // Stops the previously chosen unit's request and listing, and clears its items.
        StopAllCoroutines();
        RemoveOldLesson();

        WWWForm form = new WWWForm();
        form.AddField("query", "select_lessons");
        form.AddField("unit_id", UnitId);
        StartCoroutine(APIManager.instance.SendRequest(form,result));
    }
    void result(string resultText)
    {
        StartCoroutine(AddLesson(resultText));
    }
    IEnumerator AddLesson(string resultText)
    {
        // Expects a JSON object whose QueryResult field holds the lesson array.
        lessonsArray dataCollection = JsonUtility.FromJson<lessonsArray>(resultText);

        lessons[] QueryArray = dataCollection.QueryResult;
        for (int i = 0; i < QueryArray.Length; i++)
        {
            // Declared inside the loop so each click listener captures its own lesson rather than
            // the last one.
            lessons lessonData = QueryArray[i];

            GameObject LessonObject = Instantiate(ItemPrefab, LessonsParent.transform);
            LessonObject.GetComponent<SetItemData>().SetItem("Lesson Details", lessonData.lesson_id, lessonData.name, lessonData.description, lessonData.experimentCount + " experiments", "edit_lesson", "delete_lesson", lessonData.unit_id, lessonData.lesson_id, "");

            LessonObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // int.Parse requires lesson_id to be an integer string; the id is also kept in
                // PopupMenu and saved in PlayerPrefs under LessonId.
                EperimentsManager.GetExperimentData(int.Parse(lessonData.lesson_id));
                PopupMenu.instance._lessonId = lessonData.lesson_id;
                PlayerPrefs.SetInt("LessonId", int.Parse(lessonData.lesson_id));
            });
            ButtonSelected?.Invoke(LessonObject.GetComponent<Button>());
            // Staggers the items by 0.1 seconds each, so with five lessons the fifth appears about
            // 0.4 seconds after the first.
            yield return new WaitForSeconds(0.1f);
        }
    }
        void RemoveOldLesson()
        {
        // Destroy takes effect at the end of the frame, so children can be removed while iterating
        // over them.
        foreach(Transform item in LessonsParent.transform)
        { Destroy(item.gameObject); }
        }
}
