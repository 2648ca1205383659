/*
 * An item button in the lab's item list. GetLabItems calls init with an item record and the drop
 * prefab; init copies the record and downloads its image. A click spawns a DragAndDrop copy in the
 * shared drop area. Hovering scales the button's parent up, fills the shared hover menu and fades
 * it in; the menu then follows the pointer horizontally. The edit button publishes every field and
 * the current sprite through the static ItemData event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Networking;

public class LabItemButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
    public Image Image;
    public Button EditButton;

    [SerializeField] private Sprite DefultImage;

    [SerializeField] private Transform PointToHover;

    private Transform _parentDropArea;
    private GameObject _itemToDrop;

    private Transform _hoverMenu;
    private FadeAnimation _fadeAnimation;

    [HideInInspector] public int _item_id;
    [HideInInspector] public int _category_id;
    [HideInInspector] public string _name;
    [HideInInspector] public string _description;
    [HideInInspector] public string _dimensions;
    public string _image_url;
    [HideInInspector] public int _image_order;
    [HideInInspector] public int _image_id;

    /// <summary>
    /// The argument order matches the Invoke in Start: item id, category id, name, description,
    /// dimensions, image URL, image order, sprite, image id.
    /// </summary>
    public static event Action<int, int, string, string, string, string, int, Sprite, int> ItemData;

    void Start()
    {
        // Shared objects come from LabSetupManager, which sets its instance in Awake, before any
        // Start runs.
        _parentDropArea = LabSetupManager.instance.ParentDropArea;
        _hoverMenu = LabSetupManager.instance.HoveMenu.transform;
        _fadeAnimation = _hoverMenu.gameObject.GetComponent<FadeAnimation>();

        EditButton.onClick.AddListener(() =>
        {
            ItemData?.Invoke(_item_id, _category_id, _name, _description, _dimensions, _image_url, _image_order, Image.sprite, _image_id);
        });
    }
    void OnDestroy()
    {
        // Removes the listener added in Start.
        EditButton.onClick.RemoveAllListeners();
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        var CurrentPrefab = Instantiate(_itemToDrop, _parentDropArea.transform);
        var dragAndDrop = CurrentPrefab.GetComponentInChildren<DragAndDrop>();
        // The first argument is 0 here, while GetLabItems passes the stored experiment_item_id for
        // items loaded from the server.
        dragAndDrop.init(0, _item_id, PlayerPrefs.GetInt("ExperimentId"), Image.sprite);
    }
    public void init(item item, GameObject ItemToDrop)
    {
        _itemToDrop = ItemToDrop;

        _item_id = item.item_id;
        _category_id = item.category_id;
        _name = item.name;
        _description = item.description;
        _dimensions = item.dimensions;
        _image_url = item.image_url;
        _image_order = item.image_order;
        _image_id = item.image_id;

        StartCoroutine(LoadImage(LabSetupManager.instance.webHostingSetting.BaseUrl+item.image_url));
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.parent.DOScale(1.1f, .1f);
        _fadeAnimation.FadeInNow();

        // The texts are found by the child paths "Text/Name" and "Text/Description", so renaming
        // those children breaks this lookup.
        _hoverMenu.Find("Text/Name").GetComponent<TextMeshProUGUI>().text = _name;
        _hoverMenu.Find("Text/Description").GetComponent<TextMeshProUGUI>().text = _description;

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.parent.DOScale(1f, .1f);
        _fadeAnimation.FadeOutNow();
    }
    public void OnPointerMove(PointerEventData eventData)
    {
        // x follows the mouse while y stays level with PointToHover, so the menu slides along a
        // single row.
        _hoverMenu.position = new Vector2(Input.mousePosition.x, PointToHover.position.y);
    }

    IEnumerator LoadImage(string Url)
    {

        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(Url);

        // Send the request
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(request);

            Image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            // A failed download shows DefultImage instead.
            Image.sprite = DefultImage;
        }
    }
}
