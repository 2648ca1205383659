/*
 * Drives the edit panel for an existing lab item. It opens when LabItemButton raises ItemData, and
 * SetItemData fills the form and adds a preview of the item's current image. Save posts the edited
 * fields. If new images were picked, it then replaces the stored image and only after that
 * refreshes. Delete removes the item. Both paths refresh the item list and drop area, close the
 * panel and clear the previews. The edit toggle shows or hides the edit buttons on every listed
 * item.
 */
using System.Collections.Generic;
using System.Linq;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EditItems : MonoBehaviour
{
    [SerializeField] private AlertPanel EditItemPanel, SuccessfullyPanel;
    [SerializeField] private Button EditButon;
    [SerializeField] private Transform ItemsParent;
    private bool _enableEditButton;
    [SerializeField] private Button SaveButton;
    [SerializeField] private Button DeleteButton;
    [SerializeField] private GameObject ImagePrefab;
    [SerializeField] private Image Image;

    [SerializeField] private InputField ItemName, Description;
    [SerializeField] private TMP_Dropdown Category;
    [SerializeField] private InputField Dimensions;

    [SerializeField] private Button SelectImageButton;
    [SerializeField] private Transform ImagePreviewPrefab, ImageParent;

    [SerializeField] private int itemId, categoryId;
    [SerializeField] private string imageUrl;
    [SerializeField] private int imageOrder, imageId;
    
    private Dictionary<string, byte[]> bytes = new Dictionary<string, byte[]>();
    private int CategoryId;
    
    private void Start()
    {
        SelectImageButton.onClick.AddListener(SelectImage);
        EditButon.onClick.AddListener(EnableEditButton);
        DeleteButton.onClick.AddListener(DeleteItem);
        SaveButton.onClick.AddListener(Save);

        // A static event, so the handler is removed in OnDestroy to keep a destroyed panel from
        // being called.
        LabItemButton.ItemData += SetItemData;
    }

    private void OnDestroy()
    {
        LabItemButton.ItemData -= SetItemData;
    }

    private void EnableEditButton()
    {
        // Each press flips the state, and all current item buttons follow it.
        _enableEditButton = !_enableEditButton;
        foreach (var child in ItemsParent.GetComponentsInChildren<LabItemButton>())
        {
            child.EditButton.gameObject.SetActive(_enableEditButton);
        }
    }

    private void SetItemData(int _itemId, int _categoryId, string _name, string _description, string _dimensions,
        string _imageUrl, int _imageOrder, Sprite _sprite, int _imageId)
    {
        // The current image preview goes under ImageParent, so choosing new files or closing the
        // panel clears it with the others.
        GameObject spawnedPrefab = Instantiate(ImagePrefab, ImageParent.transform);
        Image = spawnedPrefab.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        EditItemPanel.EnablePanel("Edit Item");
        itemId = _itemId;
        categoryId = _categoryId;
        // Assumes dropdown option order matches category ids starting at 1, e.g. id 3 selects
        // option index 2.
        Category.value = _categoryId - 1;
        ItemName.text = _name;
        Description.text = _description;
        Dimensions.text = _dimensions;
        imageUrl = _imageUrl;
        imageOrder = _imageOrder;
        Image.sprite = _sprite;
        imageId = _imageId;
    }

    private void DeleteItem()
    {
        WWWForm form = new WWWForm();
        form.AddField("query", "Delete_Item");
        form.AddField("item_id", itemId);
        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {
            SuccessfullyPanel.EnablePanel(result);
            // The list is refreshed for the category the item was opened with, held in categoryId
            // rather than CategoryId.
            GetLabItems.instance.GetItems(categoryId);
            GetLabItems.instance.GetItemInDropArea();
            EditItemPanel.DisablePanel();
            _enableEditButton = false;
            bytes.Clear();
            DestroyImage();
        }));
    }

    private void SelectImage()
    {
        var extensions = new[]
        {
            new ExtensionFilter("ImageType", "jpg", "png", "jpeg","jfif")
        };
        
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Select File", "", extensions, true);
        // As when adding, one to three files are accepted; other counts keep the current
        // selection.
        if (paths.Length != 0 && paths.Length < 4)
        {
            LoadImages(paths);
        }
    }
    
    private void LoadImages(string[] files)
    {
        bytes.Clear();
        
        foreach (Transform child in ImageParent.transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var file in files)
        {
            var fileData = System.IO.File.ReadAllBytes(file);
            var fileName = System.IO.Path.GetFileName(file);
            // Keys are file names, so two selected files with the same name make Add throw.
            bytes.Add(fileName, fileData);
            CreateImagePreview(fileName, fileData);
        }
    }
    
    private void CreateImagePreview(string fileName, byte[] data)
    {
        Texture2D tex = new Texture2D(1, 1);
        tex.LoadImage(data);
        Sprite sprite = Sprite.Create(
            tex,
            new Rect(0, 0, tex.width, tex.height),
            new Vector2(0.5f, 0.5f)
        );

        Transform image = Instantiate(ImagePreviewPrefab, ImageParent.transform);
        image.name = fileName;
        image.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprite;
        image.GetComponentInChildren<Button>().onClick.AddListener((() =>
        {
            if (bytes.ContainsKey(image.name))
            {
                bytes.Remove(image.name);
                Destroy(image.gameObject);
            }
        }));
    }

    private void Save()
    {
        GetCategoryId();
        UpdateItem();
    }

    private void GetCategoryId()
    {
        // Label-to-id mapping matching the add form; an unmatched label leaves CategoryId at its
        // previous value.
        switch (Category.options[Category.value].text)
        {
            case "Elements":
                CategoryId = 1;
                break;
            case "Compounds":
                CategoryId = 2;
                break;
            case "Glassware":
                CategoryId = 3;
                break;
            case "Tools":
                CategoryId = 4;
                break;
            case "Apparatus":
                CategoryId = 5;
                break;
            case "Organic Compounds":
                CategoryId = 6;
                break;
        }
    }
    
    private void UpdateItem()
    {
        WWWForm form = new WWWForm();
        form.AddField("query", "Update_Item");
        form.AddField("item_id", itemId);
        form.AddField("name", ItemName.text);
        form.AddField("description", Description.text);
        form.AddField("dimensions", Dimensions.text);
        form.AddField("categories_id", CategoryId);
        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {
            // The image request goes out only after the field update replies, and the panel closes
            // only when the last request finishes.
            if (bytes.Count != 0)
            {
                UpdateImage();
            }
            else
            {
                SuccessfullyPanel.EnablePanel(result);
                GetLabItems.instance.GetItems(categoryId);
                GetLabItems.instance.GetItemInDropArea();
                EditItemPanel.DisablePanel();
                _enableEditButton = false;
                DestroyImage();
            }
        }));
    }

    private void UpdateImage()
    {
        // Only one image is replaced: the first entry the dictionary yields is uploaded over
        // imageId, and any other selected files are not sent.
        KeyValuePair<string, byte[]> bytesfile = bytes.First();

        WWWForm form = new WWWForm();
        form.AddField("query", "Update_Image");
        form.AddField("image_id", imageId);
        form.AddBinaryData("file", bytesfile.Value ,bytesfile.Key);
        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {
            SuccessfullyPanel.EnablePanel(result);
            GetLabItems.instance.GetItems(categoryId);
            GetLabItems.instance.GetItemInDropArea();
            EditItemPanel.DisablePanel();
            _enableEditButton = false;
            bytes.Clear();
            DestroyImage();
        }));
    }

    private void DestroyImage()
    {
        foreach (Transform child in ImageParent.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
