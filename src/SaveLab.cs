/*
 * Saves the drop-area changes to the server when the save button is pressed. Items wait in lists
 * by state. SaveItems posts one request per item in the insert, update and delete lists and
 * records each coroutine. On success, each callback shows the server reply in the alert panel and
 * removes the item from its list. ResetItems waits for all recorded requests, then clears
 * CurrentItem and reloads the drop area through GetLabItems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SaveLab : MonoBehaviour
{
    public static SaveLab Instance;

    /// <summary>
    /// Filled elsewhere; here CurrentItem only loses deleted items and is cleared after each save.
    /// </summary>
    [HideInInspector] public List<DragAndDrop> CurrentItem = new List<DragAndDrop>();
    [HideInInspector] public List<DragAndDrop> ItemToInsert = new List<DragAndDrop>();
    [HideInInspector] public List<DragAndDrop> ItemToUpdate = new List<DragAndDrop>();
    [HideInInspector] public List<DragAndDrop> ItemToDelete = new List<DragAndDrop>();

    [SerializeField] private Transform DropArea;
    [SerializeField] private Button SaveButton;
    [SerializeField] private AlertPanel AlertPanel;
    /// <summary>
    /// Coroutines started by the save in progress, handed over to ResetItems.
    /// </summary>
    private List<Coroutine> _requests = new List<Coroutine>();
    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        SaveButton.onClick.AddListener(SaveItems);
    }

    #region Saving Base On Item Status
    private void SaveItems()
    {
        #region Insert Items
        InsertItem();
        #endregion

        #region Update Items
        UpdateItem();
        #endregion

        #region Delete Items
        DeleteItem();
        #endregion
        // The bench reloads once every request of this save has finished.
        StartCoroutine(ResetItems());
    }
    private void InsertItem()
    {
        foreach (var Item in ItemToInsert)
        {
            WWWForm form = new WWWForm();
            form.AddField("query", "Insert_Experiment_Items");
            form.AddField("experiment_id", PlayerPrefs.GetInt("ExperimentId"));
            form.AddField("item_id", Item.itemId);
            form.AddField("item_position", FormatPosition(Item.parentPos.anchoredPosition));
            form.AddField("item_rotation", FormatRotation(Item.parentPos.rotation));
            form.AddField("item_scale", FormatScale(Item.parentPos.localScale));

            // SendRequest yields before calling back, so removals happen after this loop has ended
            // and do not disturb the iteration.
            _requests.Add(StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
            {
                AlertPanel.EnablePanel(result);
                // A failed request never calls back, so its item stays in the list and is sent
                // again on the next save.
                ItemToInsert.Remove(Item);
            })));
        }
    }

    private string FormatRotation(Quaternion Rotation)
    {
        // Only x, y and z of the quaternion are written; w is not sent.
        return System.FormattableString.Invariant($"X:{Rotation.x},Y:{Rotation.y},Z:{Rotation.z}");
    }

    private string FormatScale(Vector3 Scale)
    {
        return System.FormattableString.Invariant($"X:{Scale.x},Y:{Scale.y},Z:{Scale.z}");
    }

    IEnumerator ResetItems()
    {
        // Copying and then clearing the list lets a later save collect its own requests while this
        // one waits.
        var requests = _requests.ToArray();
        _requests.Clear();
        // Yielding a Coroutine waits until it finishes; one that has already finished continues at
        // once.
        foreach (var request in requests) yield return request;
        CurrentItem.Clear();
        // The reload destroys the drop-area items and rebuilds them from the server.
        GetLabItems.instance.GetItemInDropArea();
    }
    private void UpdateItem()
    {
        foreach (var Item in ItemToUpdate)
        {
            WWWForm form = new WWWForm();
            form.AddField("query", "Update_Experiment_Items");
            // Updates send only the new position, keyed by the experiment item id.
            form.AddField("experiment_item_id", Item.selfId);
            form.AddField("item_position", FormatPosition(Item.parentPos.anchoredPosition));

            _requests.Add(StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
            {
                AlertPanel.EnablePanel(result);
                ItemToUpdate.Remove(Item);
            })));
        }
    }
    private void DeleteItem()
    {
        foreach (var Item in ItemToDelete)
        {
            WWWForm form = new WWWForm();
            form.AddField("query", "Delete_Experiment_Items");
            form.AddField("experiment_item_id", Item.selfId);

            _requests.Add(StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
            {
                AlertPanel.EnablePanel(result);
                ItemToDelete.Remove(Item);
                // Deleted items are also dropped from CurrentItem.
                CurrentItem.Remove(Item);
            })));
        }
    }
    #endregion

    private string FormatPosition(Vector2 Pos)
    {
        // Produces "X:12.5,Y:-3" in any culture, as DragAndDrop reads it back.
        return System.FormattableString.Invariant($"X:{Pos.x},Y:{Pos.y}");
    }
}
