/*
 * Holds and displays one procedure-flow node: its title, description, optional image and colours,
 * plus the ids used when saving. InitDetails fills a node created locally by AddNodePanel and
 * keeps the raw image bytes and file name. InitDetailsFromCloud fills a saved node: it places it
 * from its stored position string, colours it by type name and downloads its image. Start forces a
 * layout rebuild so the card fits its text on the first frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class InitProcedureFlowNode : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public Image Image;

    [SerializeField] private ProcedureFlowNodeColor ProcedureFlowNodeColor;
    [SerializeField] private Image BackgroundColor;
    [SerializeField] private Outline OutlineColor;

    /// <summary>
    /// The server node id; it stays 0 for nodes filled by InitDetails, which never sets it.
    /// </summary>
    public int _selfId;
    public int _typeId;
    public int ExperimentId;
    public string _imageUrl;

    [HideInInspector] public byte[] ImageByte;
    [HideInInspector] public string ImageName;
    void Start()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    #region Init Details
    public void InitDetails(int typeId, string title, string description, Sprite sprite, byte[] ImageByte, string imageName, Color backgroundColor, Color outlineColor)
    {
        _typeId = typeId;
        Title.text = title;
        Description.text = description;
        Image.sprite = sprite;
        ExperimentId = PlayerPrefs.GetInt("ExperimentId");

        this.ImageByte = ImageByte;
        ImageName = imageName;

        BackgroundColor.color = backgroundColor;
        OutlineColor.effectColor = outlineColor;

        // Without a sprite the image object is hidden, so the card shows only its text.
        if (sprite == null)
        {
            Image.gameObject.SetActive(false);
        }
        else
        {
            Image.sprite = sprite;
        }

    }
    public void InitDetailsFromCloud(int selfId, string typeName, int experimentId, int typeId, string title, string description, string position, string imageUrl)
    {
        _selfId = selfId;
        _typeId = typeId;
        Title.text = title;
        Description.text = description;
        ExperimentId = experimentId;
        // Position must look like "X:12.5,Y:-3", which StringToVector2 turns into (12.5, -3).
        GetComponent<RectTransform>().anchoredPosition = StringToVector2(position);
        _imageUrl = imageUrl;
        // Saved nodes take their colours from the type name, whereas InitDetails receives them as
        // arguments.
        InitColor(typeName);

        // Only the empty string hides the image; any other value is downloaded from
        // LabSetupManager's base URL, so LabSetupManager.instance must exist in this scene.
        if (imageUrl == "")
        {
            Image.gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(LoadImage(LabSetupManager.instance.webHostingSetting.BaseUrl + imageUrl));
        }
    }
    #endregion
    #region Vector2 convertions
    /// <summary>
    /// Expects at least two comma-separated parts, each with a colon before its number. A part
    /// without a colon throws IndexOutOfRangeException, and a non-numeric value throws
    /// FormatException.
    /// </summary>
    private Vector2 StringToVector2(string Pos)
    {

        // Split by comma
        string[] parts = Pos.Split(',');

        // Convert x part

        string xPart = parts[0].Split(':')[1];
        // Read with a dot in any culture, as SaveProcedureFlow writes positions.
        float x = float.Parse(xPart, CultureInfo.InvariantCulture);

        // Convert y part
        string yPart = parts[1].Split(':')[1];
        float y = float.Parse(yPart, CultureInfo.InvariantCulture);

        // Return the Vector2
        return new Vector2(x, y);

    }
    #endregion

    #region Load Image
    /// <summary>
    /// The using declaration disposes the request when the coroutine ends, on both success and
    /// failure.
    /// </summary>
    IEnumerator LoadImage(string imageUrl)
    {

        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(imageUrl);

        // Send the request
        yield return request.SendWebRequest();

        // On failure the Image keeps whatever sprite the prefab had.
        if (request.result == UnityWebRequest.Result.Success)
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(request);
            Image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }
    #endregion
    #region Init Color
    /// <summary>
    /// Uses the same four names and colours as the palette buttons, so a node matches its type
    /// button; any other name keeps the prefab colours.
    /// </summary>
    private void InitColor(string name)
    {
        switch (name)
        {
            case "Start":
                BackgroundColor.color = ProcedureFlowNodeColor.StartNodeBackground;
                OutlineColor.effectColor = ProcedureFlowNodeColor.StartNodeOutline;
                break;

            case "Step":
                BackgroundColor.color = ProcedureFlowNodeColor.StepNodeBackground;
                OutlineColor.effectColor = ProcedureFlowNodeColor.StepNodeOutline;
                break;

            case "Decision":

                BackgroundColor.color = ProcedureFlowNodeColor.DecisionNodeBackground;
                OutlineColor.effectColor = ProcedureFlowNodeColor.DecisionNodeOutline;
                break;

            case "Outcome":
                BackgroundColor.color = ProcedureFlowNodeColor.OutcomeNodeBackground;
                OutlineColor.effectColor = ProcedureFlowNodeColor.OutcomeNodeOutline;
                break;
        }
    }
    #endregion
}
