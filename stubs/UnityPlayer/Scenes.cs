// Stand-in for the project's two Unity scenes, built in code as no scene file exists: each stands
// under one root "Canvas", built inactive with its prefabs under the inactive "Canvas/Prefabs" and
// every serialized field set; activating the root wakes it as Unity's scene load does. The
// WebHostingSetting and ProcedureFlowNodeColor assets are created with their classes' values. Art is
// a blank placeholder sprite.
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static WebHostingSetting Web { get; private set; }
    public static ProcedureFlowNodeColor Colors { get; private set; }

    static Transform prefabs;

    public static GameObject Build(string scene)
    {
        Web = ScriptableObject.CreateInstance<WebHostingSetting>();
        Colors = ScriptableObject.CreateInstance<ProcedureFlowNodeColor>();
        var root = new GameObject("Canvas");
        root.SetActive(false);
        prefabs = Go(root.transform, "Prefabs", active: false);
        if (scene == "curriculum") Curriculum(root.transform);
        else if (scene == "lab") Lab(root.transform);
        else throw new ArgumentException($"no scene {scene}: curriculum or lab");
        return root;
    }

    static void Curriculum(Transform root)
    {
        var item = Go(prefabs, "Item");
        Add<Button>(item);
        Add<SetItemData>(item, "Name", Text(item, "Name"), "Description", Text(item, "Description"), "Count", Text(item, "Count"),
            "EditButton", Button(item, "Edit"), "DeleteButton", Button(item, "Delete"));

        var managers = Go(root, "GameManager");
        var game = Add<GameManager>(managers, "ItemPrefab", item.gameObject, "ExitButton", Button(root, "Exit"),
            "UnitsParent", Go(root, "Units", x: -400), "LessonsParent", Go(root, "Lessons"), "ExperimentsParent", Go(root, "Experiments", x: 400));
        var experiments = Add<ExperimentsManager>(managers, "GameManager", game);
        var lessons = Add<LessonsManager>(managers, "GameManager", game, "EperimentsManager", experiments);
        var units = Add<UnitsManager>(managers, "GameManager", game, "LessonsManager", lessons);
        Set(game, "UnitsManager", units, "LessonsManager", lessons, "ExperimentsManager", experiments);
        Add<APIManager>(Go(root, "APIManager"), "webHostingSetting", Web);

        var addMenu = Go(root, "AddMenu", y: 300);
        var details = Go(addMenu, "Details", active: false);
        var menu = Go(details, "Menu");
        var title = Text(menu, "Title");
        var (save, cancel) = (Button(menu, "Save"), Button(menu, "Cancel"));
        // CanvasGroup.alpha is a property in Unity, so a field lookup by the name alpha in Set
        // would find nothing there; the stub declares it as a field.
        var menuScript = Add<AddMenu>(addMenu, "DurationFade", .25f, "AddUnits", Button(addMenu, "Add Units"),
            "AddLessons", Button(addMenu, "Add Lessons"), "AddExperiments", Button(addMenu, "Add Experiments"), "Title", title,
            "CancelButton", cancel, "SaveButton", save, "CanvasGroupPanel", Add<CanvasGroup>(details, "alpha", 0f), "Menu", menu);
        Add<PopupMenu>(addMenu, "AddMenu", menuScript, "Title", title, "NameInput", Field<TMP_InputField>(menu, "Name"),
            "DescriptionInput", Field<TMP_InputField>(menu, "Description"), "SaveButton", save, "CancelButton", cancel);
    }

    static void Lab(Transform root)
    {
        var placeholder = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(.5f, .5f));
        var categoryNames = new[] { "Elements", "Compounds", "Glassware", "Tools", "Apparatus", "Organic Compounds" };
        TMP_Dropdown Categories(Transform panel)
        {
            var dropdown = Field<TMP_Dropdown>(panel, "Category");
            dropdown.options.AddRange(categoryNames.Select(name => new TMP_Dropdown.OptionData(name)));
            return dropdown;
        }

        Add<Camera>(Go(root, "Main Camera"));
        var hover = Go(root, "HoverMenu");
        Add<CanvasGroup>(hover);
        Add<FadeAnimation>(hover);
        var hoverText = Go(hover, "Text");
        Text(hoverText, "Name");
        Text(hoverText, "Description");

        var bench = Go(Go(root, "Viewport", w: 1200, h: 700), "Bench", w: 1600, h: 1000);
        Add<DragGridImage>(bench, "ResetToOriginal", Button(root, "Reset View"));
        Add<LabSetupManager>(Go(root, "LabSetupManager"), "webHostingSetting", Web, "HoveMenu", hover.gameObject, "ParentDropArea", bench);
        var alert = Alert(root, "Alert", out _);

        var category = Go(prefabs, "CategoryButton");
        Add<Button>(category);
        Add<CategoryButton>(category, "TextInButton", Text(category, "Text"));
        Add<GetCategories>(Go(root, "GetCategories"), "CategoryButtonsPrefab", category.gameObject, "CategoryButtonsParent", Go(root, "Categories", y: 400));

        var itemButton = Go(prefabs, "ItemButton");
        var button = Go(itemButton, "Button");
        Add<LabItemButton>(button, "Image", Add<Image>(button), "EditButton", Button(button, "Edit", active: false),
            "DefultImage", placeholder, "PointToHover", Go(button, "HoverPoint", y: 60));
        var benchItem = Go(prefabs, "BenchItem");
        Add<DragAndDrop>(benchItem, "parentPos", benchItem, "Image", Add<Image>(Go(benchItem, "Image")), "DefultImage", placeholder,
            "Parent", benchItem, "DeleteButton", Button(benchItem, "Delete"));
        var items = Go(root, "Items", y: 300);
        Add<GetLabItems>(Go(root, "GetLabItems"), "ItemsButtonsPrefab", itemButton.gameObject, "ItemsButtonsParent", items,
            "ItemToDrop", benchItem.gameObject, "DropArea", bench);
        Add<SaveLab>(Go(root, "SaveLab"), "DropArea", bench, "SaveButton", Button(root, "Save Lab"), "AlertPanel", alert);

        var preview = Go(prefabs, "Preview");
        Add<Image>(Go(Go(preview, "Frame"), "Image"));
        Button(preview, "Remove");
        var addPanel = Alert(root, "AddItemPanel", out var add);
        Add<AddItem>(Go(root, "AddItem"), "AddPanel", addPanel, "AlertPanel", alert, "OpenPanelButton", Button(root, "Add Item"),
            "SaveButton", Button(add, "Save"), "ItemName", Field<InputField>(add, "Name"), "Description", Field<InputField>(add, "Description"),
            "Category", Categories(add), "Dimensions", Field<InputField>(add, "Dimensions"), "SelectImageButton", Button(add, "Select Images"),
            "ImagePreviewPrefab", preview, "ImageParent", Go(add, "Images"));
        var editPanel = Alert(root, "EditItemPanel", out var edit);
        Add<EditItems>(Go(root, "EditItems"), "EditItemPanel", editPanel, "SuccessfullyPanel", alert, "EditButon", Button(root, "Edit Items"),
            "ItemsParent", items, "SaveButton", Button(edit, "Save"), "DeleteButton", Button(edit, "Delete"), "ImagePrefab", preview.gameObject,
            "ItemName", Field<InputField>(edit, "Name"), "Description", Field<InputField>(edit, "Description"), "Category", Categories(edit),
            "Dimensions", Field<InputField>(edit, "Dimensions"), "SelectImageButton", Button(edit, "Select Image"),
            "ImagePreviewPrefab", preview, "ImageParent", Go(edit, "Images"));

        var type = Go(prefabs, "Type");
        Add<Button>(type);
        Add<InitProcedureFlowTypes>(type, "ProcedureFlowNodeColor", Colors, "Name", Text(type, "Name"), "Background", Add<Image>(type), "Outline", Add<Outline>(type));
        var node = Go(prefabs, "Node", w: 200, h: 120);
        Add<InitProcedureFlowNode>(node, "Title", Text(node, "Title"), "Description", Text(node, "Content"), "Image", Add<Image>(Go(node, "Image")),
            "ProcedureFlowNodeColor", Colors, "BackgroundColor", Add<Image>(node), "OutlineColor", Add<Outline>(node));
        Add<MoveProcedureFlowNode>(node, "Node", node);
        foreach (var direction in Enum.GetValues<SocketTarget.SocketDirection>())
            Add<SocketTarget>(Go(node, direction + "Socket"), "Direction", direction);
        var nodes = Go(root, "Nodes", y: -200);
        var flow = Add<InitProcedureFlow>(Go(root, "InitProcedureFlow"), "TypePrefab", type.gameObject, "TypesParent", Go(root, "Types", x: -700),
            "NodePrefab", node.gameObject, "NodesParent", nodes);
        var nodePanel = Alert(root, "AddNodePanel", out var form);
        var imageFrame = Go(form, "ImageFrame", active: false);
        Add<AddNodePanel>(nodePanel.transform, "NodePrefab", node.gameObject, "DropArea", nodes, "AddNodeDetails", nodePanel,
            "_SelfOutline", Add<Outline>(form), "AddButton", Button(form, "Add"), "TitleInput", Field<TMP_InputField>(form, "Node Title"),
            "ContentInput", Field<TMP_InputField>(form, "Node Content"), "ImageParent", imageFrame, "Image", Add<Image>(Go(imageFrame, "Image")),
            "OpenImageButton", Button(form, "Open Image"), "DeletImageButton", Button(form, "Remove Image"));
        Add<ProcedureFlowManager>(Go(root, "ProcedureFlowManager"), "webHostingSetting", Web, "AddNodePanel", nodePanel);
        Add<SaveProcedureFlow>(Go(root, "SaveProcedureFlow"), "SaveButton", Button(root, "Save Flow"), "InitProcedureFlow", flow);

        var connection = Go(root, "Connection", y: -400);
        Add<ConnectImages>(connection, "nodeA", Go(connection, "NodeA", x: -300), "nodeB", Go(connection, "NodeB", x: 300, y: 100),
            "test", Go(connection, "Midpoint"), "line", Add<LineRenderer>(connection));
    }

    static Transform Go(Transform parent, string name, bool active = true, float x = 0, float y = 0, float w = 100, float h = 100)
    {
        var go = new GameObject(name);
        // Unity gives a GameObject made with new a plain Transform, so this cast would throw
        // there; the stub's objects carry a RectTransform from the start.
        var rect = (RectTransform)go.transform;
        rect.SetParent(parent);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(w, h);
        if (!active) go.SetActive(false);
        return rect;
    }

    /// <summary>Adds the component and sets its serialized fields, given as name, value pairs.</summary>
    static T Add<T>(Transform on, params object[] fields) where T : Component, new() => Set(on.gameObject.AddComponent<T>(), fields);

    static T Set<T>(T component, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }

    static TextMeshProUGUI Text(Transform parent, string name) => Field<TextMeshProUGUI>(parent, name);
    static T Field<T>(Transform parent, string name) where T : Component, new() => Add<T>(Go(parent, name));

    static Button Button(Transform parent, string label, bool active = true)
    {
        var button = Go(parent, label, active);
        // TextMeshProUGUI.text is a property in TextMesh Pro, so Set's field lookup by the name
        // text would return null there; the stub declares text as a field.
        Add<TextMeshProUGUI>(button, "text", label);
        return Add<Button>(button);
    }

    /// <summary>An AlertPanel on an object that stays active, with its hidden panel, title and close button.</summary>
    static AlertPanel Alert(Transform parent, string name, out Transform panel)
    {
        var holder = Go(parent, name);
        panel = Go(holder, "Panel", active: false);
        return Add<AlertPanel>(holder, "Panel", panel.gameObject, "Text", Text(panel, "Title"), "CloseButton", Button(panel, "Close"));
    }
}
