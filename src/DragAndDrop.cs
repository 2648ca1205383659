/*
 * Places a lab item on the workspace and records what must be saved. A click picks the item up or
 * drops it, and while it is held the parent follows the mouse. Lists on SaveLab.Instance track the
 * changes: new items go to ItemToInsert, items loaded from the server go to CurrentItem. Moving a
 * loaded item adds it to ItemToUpdate. Deleting a loaded item moves it to ItemToDelete, while
 * deleting a new item simply drops it from ItemToInsert.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class DragAndDrop : MonoBehaviour, IPointerClickHandler
{
    public RectTransform parentPos;

    [SerializeField] private Image Image;
    [SerializeField] private Sprite DefultImage;
    [SerializeField] private Transform Parent;
    [SerializeField] private float ScaleSpeed = .2f;
    [SerializeField] private Button DeleteButton;
    
    [SerializeField] private Ease easy;

    public bool isDragging;
    public int selfId;

    [HideInInspector] public int itemId;
    [HideInInspector] public int experimentId;

    private Vector2 _offsetFromMouse;

    private void Start()
    {
        DeleteButton.onClick.AddListener(DeleteGameobject);
    }

    /// <summary>
    /// Used for a freshly spawned item: it starts attached to the mouse and is queued as a new
    /// insert.
    /// </summary>
    public void init(int selfId, int itemId, int experimentId, Sprite image)
    {
        this.selfId = selfId;
        this.itemId = itemId;
        this.experimentId = experimentId;
        this.Image.sprite = image;
        this.isDragging = true;
        
        SaveLab.Instance.ItemToInsert.Add(this);
    }

    /// <summary>
    /// Used for an item loaded from the server: it restores the saved position and downloads its
    /// image. It is registered in CurrentItem only once, even if called again.
    /// </summary>
    public void InitFormCloud(int selfId, int itemId, int experiment_id, string position, string imageUrl)
    {
        this.selfId = selfId;
        this.itemId = itemId;
        this.experimentId = experiment_id;

        // Expects position text like "x:12.5,y:-40" with a dot in any culture, and throws on any
        // other shape.
        Vector2 savedPosition = new Vector2(float.Parse(position.Split(",")[0].Split(":")[1], CultureInfo.InvariantCulture),
            float.Parse(position.Split(",")[1].Split(":")[1], CultureInfo.InvariantCulture));
        parentPos.anchoredPosition = savedPosition;

        StartCoroutine(LoadImage(imageUrl));
        if (!SaveLab.Instance.CurrentItem.Contains(this))
        {
            SaveLab.Instance.CurrentItem.Add(this);
        }
    }

    private void DeleteGameobject()
    {
        Parent.DOScale(0, ScaleSpeed).SetEase(Ease.InBack).OnComplete((() =>
        {
            // A new item was never saved, so removing it from the insert list is enough.
            if (SaveLab.Instance.ItemToInsert.Contains(this))
            {
                SaveLab.Instance.ItemToInsert.Remove(this);
            }
            
            if (SaveLab.Instance.CurrentItem.Contains(this))
            {
                // A loaded item must be deleted on the server, and a pending update for it would
                // be pointless.
                SaveLab.Instance.ItemToDelete.Add(this);
                SaveLab.Instance.CurrentItem.Remove(this);
                     
                if (SaveLab.Instance.ItemToUpdate.Contains(this))
                {
                    SaveLab.Instance.ItemToUpdate.Remove(this);
                }
            }
                
            // The scale-down tween finishes before the list changes and the destroy happen.
            Destroy(Parent.gameObject);
        }));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isDragging)
        {
            isDragging = true;
        }
        else
        {
            // Only a loaded item is marked for update when put down; a new item is already going
            // to be inserted with its final position.
            if (SaveLab.Instance.CurrentItem.Contains(this) && !SaveLab.Instance.ItemToUpdate.Contains(this))
            {
                SaveLab.Instance.ItemToUpdate.Add(this);
            }
            
            isDragging = false;
            // From() makes the parent pop from 0.8 back to its current scale as feedback on
            // dropping.
            Parent.DOScale(0.8f, ScaleSpeed).From().SetEase(Ease.OutBack);
        }
        
        // The grab offset is re-measured on every click, so a picked-up item keeps its position
        // relative to the cursor instead of snapping its centre to it.
        _offsetFromMouse = Input.mousePosition - transform.position;
        Parent.SetAsLastSibling();
    }

    void Update()
    {
        if (isDragging)
        {
            Parent.position = Input.mousePosition - (Vector3)_offsetFromMouse;
        }
    }

    IEnumerator LoadImage(string Url)
    {
        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(Url);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D tex = DownloadHandlerTexture.GetContent(request);
            Sprite sprite = Sprite.Create(
                tex,
                new Rect(0, 0, tex.width, tex.height),
                new Vector2(0.5f, 0.5f)
            );
            Image.sprite = sprite;
        }
        else
        {
            // If the download fails, the item shows the default sprite instead.
            Image.sprite = DefultImage;
        }
    }
}
