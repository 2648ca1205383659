/*
 * Loads lab items from the server for two views: the buttons for one category's items, and the
 * items already placed in the current experiment's drop area. Assigning CategoryId runs GetItems.
 * GetItems clears the old buttons, posts a query through LabSetupManager.SendRequest and spawns
 * one LabItemButton per result, staggered by a DOTween sequence. GetItemInDropArea clears the drop
 * area and spawns a DragAndDrop for each saved item of the experiment id stored in PlayerPrefs.
 * The static instance lets SaveLab trigger that reload after a save.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;

public class GetLabItems : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys its whole GameObject.
    /// </summary>
    public static GetLabItems instance;

    [SerializeField] private GameObject ItemsButtonsPrefab;
    [SerializeField] private Transform ItemsButtonsParent;
    [SerializeField] private GameObject ItemToDrop;
    [SerializeField]private Transform DropArea;
    private Sequence _sequence;

    /// <summary>
    /// Write-only: assigning a category id reloads its buttons immediately.
    /// </summary>
    public int CategoryId { set => GetItems(value); }

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);

    }
    void Start()
    {
        // Starts on category id 1 and fills the drop area from the server.
        CategoryId = 1; GetItemInDropArea();
    }

    #region Item Buttons
    public void GetItems(int CategoryId)
    {
        // Stops the previous category's buttons that are still to come, and clears those shown.
        _sequence?.Kill();
        RemoveOldItem();

        WWWForm form = new();
        form.AddField("query", "Select_Item_From_Categories");
        form.AddField("categories_id", CategoryId);

        // The callback runs only when the request succeeds, so a failed request leaves the button
        // list empty.
        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {

            var ItemsArray = JsonUtility.FromJson<ItemsArray>(result);

            // The button container is hidden when the category has no items.
            ItemsButtonsParent.gameObject.SetActive(ItemsArray.QueryResult.Length != 0);
            _sequence = DOTween.Sequence();

            foreach (var item in ItemsArray.QueryResult)
            {
                // Each item gets a spawn callback followed by a 0.05 s pause. With 4 items, the
                // buttons appear at 0, 0.05, 0.10 and 0.15 s.
                _sequence.AppendCallback(() =>
                {
                    var CurrentPrefab = Instantiate(ItemsButtonsPrefab, ItemsButtonsParent.transform);
                    var button = CurrentPrefab.GetComponentInChildren<LabItemButton>();
                    button.init(item, ItemToDrop);
                }); _sequence.AppendInterval(0.05f);
            }
        }));
    }
    #endregion

    #region ItemInDropArea
    public void GetItemInDropArea()
    {
        // Destroy is deferred to the end of the frame, so destroying children while iterating over
        // the transform is fine.
        foreach (Transform item in DropArea.transform)
        {
            Destroy(item.gameObject);
        }
        WWWForm form = new();
        form.AddField("query", "Select_Item_From_Experiment");
        form.AddField("experiment_id", PlayerPrefs.GetInt("ExperimentId"));

        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {

            var ItemsArray = JsonUtility.FromJson<ExperimentItemArray>(result);

            foreach (var item in ItemsArray.QueryResult)
            {

                var CurrentPrefab = Instantiate(ItemToDrop, DropArea.transform);
                var dragAndDrop = CurrentPrefab.GetComponentInChildren<DragAndDrop>();
                // The item's image_url is appended to the hosting base URL to form the download
                // address.
                dragAndDrop.InitFormCloud(item.experiment_item_id, item.item_id, item.experiment_id, item.position, LabSetupManager.instance.webHostingSetting.BaseUrl + item.image_url);
            }
        }));
    }
    #endregion

    private void RemoveOldItem()
    {
        foreach (Transform item in ItemsButtonsParent.transform)
        {
            Destroy(item.gameObject);
        }
    }
}



    /// <summary>
    /// Field names must match the JSON keys, because JsonUtility maps values by field name.
    /// </summary>
    [System.Serializable]
public class item
{
    public int item_id;
    public string name;
    public string description;
    public string dimensions;
    public int category_id;
    public int image_id;
    public string image_url;
    public int image_order;
}

/// <summary>
/// JsonUtility cannot parse a top-level array, so each response is read as an object holding a
/// QueryResult array.
/// </summary>
[System.Serializable]
internal class ItemsArray
{
    public item[] QueryResult;
}

[System.Serializable]
public class ExperimentItem
{
    public int experiment_item_id;
    public int experiment_id;
    public int item_id;
    public string position;
    public string image_url;
}

[System.Serializable]
internal class ExperimentItemArray
{
    public ExperimentItem[] QueryResult;
}
