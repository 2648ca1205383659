/*
 * Collects a new lab item's name, description, dimensions, category and one to three images, then
 * posts it to the server. Button listeners wired in Start drive everything. Chosen files are held
 * in the name-to-bytes dictionary and shown as removable previews. Save posts the item first, and
 * inside that reply it sends each held image with the returned item id. It then clears the
 * previews and refreshes the item list a second later.
 */
using System.Collections.Generic;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddItem : MonoBehaviour
{
    /// <summary>
    /// AddPanel hosts the entry form, while AlertPanel only shows the success message after each
    /// image upload returns.
    /// </summary>
    [SerializeField] private AlertPanel AddPanel, AlertPanel;
    [SerializeField] private Button OpenPanelButton, SaveButton;
    [SerializeField] private InputField ItemName, Description;
    [SerializeField] private TMP_Dropdown Category;
    [SerializeField] private InputField Dimensions;
    [SerializeField] private Button SelectImageButton;
    [SerializeField] private Transform ImagePreviewPrefab, ImageParent;
    private int CategoryId;
    
    /// <summary>
    /// Maps file name to raw file bytes; removing a preview drops its entry, so only the images
    /// still shown are uploaded.
    /// </summary>
    private Dictionary<string, byte[]> bytes = new Dictionary<string, byte[]>();
    private void Start()
    {
        OpenPanelButton.onClick.AddListener((() =>
        {
            AddPanel.EnablePanel("Lab Item Details");
        }));
        
        SelectImageButton.onClick.AddListener(SelectImage);
        SaveButton.onClick.AddListener(Save);
    }

    private void SelectImage()
    {
        var extensions = new[]
        {
            new ExtensionFilter("ImageType", "jpg", "png", "jpeg","jfif")
        };
        
        string[] paths = StandaloneFileBrowser.OpenFilePanel("Select File", "", extensions, true);
        // Only a selection of one to three files is taken; cancelling or choosing four or more
        // leaves the current selection untouched.
        if (paths.Length != 0 && paths.Length < 4)
        {
            LoadImages(paths);
        }
    }
    
    private void LoadImages(string[] files)
    {
        // A new selection replaces the old one, so the dictionary and preview children are cleared
        // before loading.
        bytes.Clear();
        
        foreach (Transform child in ImageParent.transform)
        {
            Destroy(child.gameObject);
        }
        
        foreach (string file in files)
        {
            var fileData = System.IO.File.ReadAllBytes(file);
            var fileName = System.IO.Path.GetFileName(file);
            // File name is the key, so picking two files with the same name in different folders
            // makes Add throw.
            bytes.Add(fileName, fileData);
            CreateImagePreview(fileName, fileData);
        }
    }
    
    private void CreateImagePreview(string fileName, byte[] data)
    {
        // The 1x1 texture is a placeholder; LoadImage resizes it to the decoded image.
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
            // The preview's object name equals its dictionary key, which is how the delete button
            // finds the bytes to drop.
            if (bytes.ContainsKey(image.name))
            {
                bytes.Remove(image.name);
                Destroy(image.gameObject);
            }
        }));
    }

    private void Save()
    {
        // Saving needs at least one image and a non-blank name; otherwise nothing is sent and the
        // panel stays open.
        if(bytes.Count == 0 || string.IsNullOrWhiteSpace(ItemName.text)) return;

        GetCategoryId();
        UploadImage();
        AddPanel.DisablePanel();
    }

    private void GetCategoryId()
    {
        // Turns the selected option's text into a numeric id, so the dropdown labels must match
        // these strings exactly; an unmatched label keeps the previous CategoryId (0 before any
        // match).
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
    
    private void UploadImage()
    {
        WWWForm form = new WWWForm();
        form.AddField("query", "Add_Item");
        form.AddField("name", ItemName.text);
        form.AddField("description", Description.text);
        form.AddField("dimensions", Dimensions.text);
        form.AddField("categories_id", CategoryId);
        StartCoroutine(LabSetupManager.instance.SendRequest(form, result =>
        {
            // Images are numbered from 1 in dictionary order, e.g. three files give image_order 1,
            // 2 and 3.
            int i = 1;
            foreach (KeyValuePair<string,byte[]> bytesfile in bytes)
            {
                WWWForm formData = new WWWForm();
                formData.AddField("query", "Add_Image");
                // The Add_Item reply text is used directly as the new item's id.
                formData.AddField("item_id", result);
                formData.AddField("image_order", i.ToString());
                formData.AddBinaryData("file", bytesfile.Value ,bytesfile.Key);
                StartCoroutine(LabSetupManager.instance.SendRequest(formData, res =>
                {
                    AlertPanel.EnablePanel("Item successfully added");
                }));
                i++;
                
            }
            
            
            // Each form already holds its byte array, so clearing the dictionary here does not
            // affect the uploads still in flight.
            bytes.Clear();
            
            foreach (Transform child in ImageParent.transform)
            {
                Destroy(child.gameObject);
            }
            // Waits one second before reloading the category's items.
            Invoke("ResetItems", 1);
        }));
    }

    private void ResetItems()
    {
        GetLabItems.instance.GetItems(CategoryId);
    }
}
