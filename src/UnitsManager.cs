/*
 * Loads the units from the server when the scene starts and lists them as clickable items.
 * GetUnitData clears the old list and sends the request. Its result callback starts AddUnit, which
 * builds the items one by one and makes each click load that unit's lessons through
 * LessonsManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[Serializable]
class UnitsArray
{
    public Unit[] QueryResult;
}

/// <summary>
/// Unity keeps a GameManager on the same GameObject as this component.
/// </summary>
[RequireComponent(typeof(GameManager))]
public class UnitsManager : MonoBehaviour
{
    [SerializeField]
    private GameManager GameManager;
    [SerializeField]
    private LessonsManager LessonsManager;

    private RectTransform UnitsParent;
    private GameObject ItemPrefab;

    public event Action<Button> ButtonSelected;

    private void Start()
    {

        ItemPrefab = GameManager.ItemPrefab;
        UnitsParent = GameManager.UnitsParent;
        // Runs only after the prefab and parent are cached, because RemoveOldUnit and AddUnit use
        // them.
        GetUnitData();
    }

    public void GetUnitData()
    {
        // Stops a pending request or half-built list, so a reload cannot mix old and new items.
        StopAllCoroutines();
        RemoveOldUnit();
        WWWForm form = new WWWForm();
        form.AddField("query", "select_units");
        form.AddField("id", "");
        StartCoroutine(APIManager.instance.SendRequest(form,result));
    }
    void result(string resultText)
    {
        StartCoroutine(AddUnit(resultText));
    }
    IEnumerator AddUnit(string resultText)
    {
        UnitsArray dataCollection = JsonUtility.FromJson<UnitsArray>(resultText);
        
        Unit[] QueryArray = dataCollection.QueryResult;
        for (int i = 0; i < QueryArray.Length; i++)
        {
            Unit unitData = QueryArray[i];

            GameObject UnitObject = Instantiate(ItemPrefab, UnitsParent.transform);
            UnitObject.GetComponent<SetItemData>().
                SetItem("Unit Details", unitData.unit_id, unitData.name, unitData.description,
                unitData.LessonCount + " Lesson", "edit_unit", "delete_unit", unitData.unit_id, "", "");
            UnitObject.GetComponent<Button>().onClick.AddListener(() =>
            {
                // int.Parse requires unit_id to be an integer string; the id is also kept in
                // PopupMenu and saved in PlayerPrefs under UnitId.
                LessonsManager.GetLessonData(int.Parse(unitData.unit_id));
                PopupMenu.instance._unitId = unitData.unit_id;
                PlayerPrefs.SetInt("UnitId", int.Parse(unitData.unit_id));
            });
            ButtonSelected?.Invoke(UnitObject.GetComponent<Button>());
            yield return new WaitForSeconds(0.1f);
        }
        
    }
    void RemoveOldUnit()
    {
        foreach(Transform item in UnitsParent.transform)
        { Destroy(item.gameObject); }
        }
}
