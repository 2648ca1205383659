/*
 * Collects a title, content and optional image for a new procedure-flow node, then spawns that
 * node into the drop area. When a type button raises NodeDetails, InitNode stores the type id and
 * colours and tints this panel's outline. OpenImage reads a picked file into bytes and a preview
 * sprite. AddNode instantiates the prefab, passes it those values, sets its drag flag and queues
 * it in SaveProcedureFlow's insert list. The subscription made in Start is removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SFB;
using UnityEngine.Events;

public class AddNodePanel : MonoBehaviour
{
    [SerializeField] private GameObject NodePrefab;
    [SerializeField] private Transform DropArea;
    [SerializeField] private AlertPanel AddNodeDetails;

    [Space]
    [SerializeField] private Outline _SelfOutline;
    [SerializeField] private Button AddButton;

    [Header("InputField References")]
    [SerializeField] private TMP_InputField TitleInput;
    [SerializeField] private TMP_InputField ContentInput;

    [Header("Image References")]
    [SerializeField] private Transform ImageParent;
    [SerializeField] private Image Image;
    [SerializeField] private Button OpenImageButton;
    [SerializeField] private Button DeletImageButton;

    private Color _NodeBackgroundColor;
    private Color _NodeOutlineColor;
    private int _typeId;

    private byte[] _imagebyte;
    private string _imageName;
    void Start()
    {
        // Subscribing here lets any palette button set the type id and colours this panel uses for
        // the next node.
        InitProcedureFlowTypes.NodeDetails += InitNode;

        OpenImageButton.onClick.AddListener(OpenImage);

        // Hiding the preview removes the image from the next node, because AddNode passes a sprite
        // only while Image is active; _imagebyte and _imageName still keep the last picked file.
        DeletImageButton.onClick.AddListener(() =>
        {
            ImageParent.gameObject.SetActive(false);
        });

        AddButton.onClick.AddListener(AddNode);
    }
    private void InitNode(int typeId, Color backgroundColor, Color outlineColor)
    {
        _NodeBackgroundColor = backgroundColor;
        _NodeOutlineColor = outlineColor;
        _typeId = typeId;

        _SelfOutline.effectColor = _NodeOutlineColor;
    }

    #region Open Image
    void OpenImage()
    {
        var extensions = new[]
       {
            new ExtensionFilter("ImageType", "jpg", "png", "jpeg","webp","jfif"),
        };
        // The final false allows picking a single file, and an empty array means the dialog was
        // cancelled.
        string[] path = StandaloneFileBrowser.OpenFilePanel("Select File", "", extensions, false);
        if (path.Length > 0)
        {
            _imagebyte = File.ReadAllBytes(path[0]);
            _imageName = Path.GetFileName(path[0]);

            // LoadImage resizes the texture to the decoded image, so the 1x1 starting size does
            // not limit the result.
            Texture2D texture = new Texture2D(1, 1);
            texture.LoadImage(_imagebyte);

            ImageParent.gameObject.SetActive(true);
            // The rect covers the whole texture, and the pivot (0.5, 0.5) centres the sprite.
            Image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));

        }
    }
    #endregion

    #region Add Node
    private void AddNode()
    {
        // Both fields need some non-whitespace text; otherwise the click does nothing and the
        // panel stays open.
        if (!string.IsNullOrWhiteSpace(TitleInput.text) && !string.IsNullOrWhiteSpace(ContentInput.text))
        {
            var CurrentNode = Instantiate(NodePrefab, DropArea.transform);
            CurrentNode.GetComponent<InitProcedureFlowNode>().InitDetails(_typeId, TitleInput.text, ContentInput.text,
                                                                            Image.isActiveAndEnabled? Image.sprite:null, _imagebyte, _imageName,
                                                                            _NodeBackgroundColor, _NodeOutlineColor);
            CurrentNode.GetComponentInChildren<MoveProcedureFlowNode>().isDragging = true;

            // New nodes are queued for insertion, separate from server-loaded nodes, which
            // InitProcedureFlow adds to CurrentNodes.
            SaveProcedureFlow.Instance.NodesToInsert.Add(CurrentNode.GetComponent<InitProcedureFlowNode>());
            AddNodeDetails.DisablePanel();

        }
    }
    #endregion

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling into a destroyed panel.
        InitProcedureFlowTypes.NodeDetails -= InitNode;
    }

}
