// Stand-in for the Unity player: builds the scene named on the command line (Scenes.cs), runs the frame
// loop and takes typed input a line at a time, sending pointer events as Unity's EventSystem does to
// the nearest object up the hierarchy that handles them; after each line frames run until nothing is
// pending. End of input, "quit" or Application.Quit ends it.
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity raises a click only after a press and release over the same object; here the click
/// handlers get one event at once, with no press, release or position.
/// </summary>
public static class Player
{
    const string Help = "show | click ID | type ID TEXT | choose ID N | enter ID | leave ID | mouse X Y | drag ID DX DY | scroll DY | wait SECONDS | quit";
    static GameObject hovered;

    public static void Main(string[] args)
    {
        var root = Scenes.Build(args.FirstOrDefault() ?? "curriculum");
        root.SetActive(true);
        Engine.RunUntilIdle();
        Console.WriteLine(Help);
        string line;
        while (!Application.quitRequested && (line = Console.In.ReadLine()) != null && line.Trim() != "quit")
        {
            try { Console.Write(Do(root, line)); }
            catch (Exception e) { Console.WriteLine($"? {e.Message}\n{Help}"); }
        }
    }

    /// <summary>Runs one typed command; "show" returns the listing, the others an empty text.</summary>
    public static string Do(GameObject root, string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject Target() => Active(root).FirstOrDefault(go => go.GetInstanceID() == int.Parse(words[1])) ?? throw new ArgumentException($"no active object {words[1]}");
        float Number(int i) => float.Parse(words[i]);
        switch (words.FirstOrDefault())
        {
            case "show": return Show(root);
            case "click": Click(Target()); break;
            case "type": Type(Target(), string.Join(" ", words.Skip(2))); break;
            case "choose": Choose(Target(), (int)Number(2)); break;
            case "enter": Enter(Target()); break;
            case "leave": Leave(Target()); break;
            case "mouse": Mouse(Number(1), Number(2)); break;
            case "drag": Drag(Target(), Number(2), Number(3)); break;
            case "scroll": Scroll(Number(1)); break;
            case "wait": Engine.RunUntilIdle(Number(1)); break;
            case null: break;
            default: throw new ArgumentException($"unknown command {words[0]}");
        }
        return "";
    }

    public static void Click(GameObject go) => Send<IPointerClickHandler>(go, h => h.OnPointerClick(new PointerEventData()));
    public static void Drag(GameObject go, float dx, float dy) => Send<IDragHandler>(go, h => h.OnDrag(new PointerEventData { delta = new Vector2(dx, dy) }));

    /// <summary>
    /// Unity sends pointer-enter to every object the pointer enters up to their shared parent; here
    /// Send stops at the nearest object that handles it.
    /// </summary>
    public static void Enter(GameObject go)
    {
        hovered = go;
        Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(new PointerEventData()));
    }

    public static void Leave(GameObject go)
    {
        hovered = null;
        Send<IPointerExitHandler>(go, h => h.OnPointerExit(new PointerEventData()));
    }

    /// <summary>Moves the pointer; the hovered object gets the move.</summary>
    public static void Mouse(float x, float y)
    {
        // Input.mousePosition is read-only in Unity; here the typed position is written into it
        // directly.
        Input.mousePosition = new Vector3(x, y);
        if (hovered != null) Send<IPointerMoveHandler>(hovered, h => h.OnPointerMove(new PointerEventData()));
        else Engine.RunUntilIdle();
    }

    public static void Scroll(float dy)
    {
        Input.mouseScrollDelta = new Vector2(0, dy);
        Engine.RunUntilIdle();
    }

    public static void Type(GameObject go, string text)
    {
        if (go.GetComponent<TMP_InputField>() is { } tmp) tmp.text = text;
        else go.GetComponent<InputField>().text = text;
        Engine.RunUntilIdle();
    }

    public static void Choose(GameObject go, int option)
    {
        go.GetComponent<TMP_Dropdown>().value = option;
        Engine.RunUntilIdle();
    }

    static void Send<T>(GameObject go, Action<T> call)
    {
        for (var at = go.transform; at != null; at = at.parent)
        {
            // Unity's event system skips behaviours that are not both active and enabled; here
            // only the enabled flag is checked.
            var handlers = at.gameObject.GetComponents<T>().Where(h => h is not Behaviour b || b.enabled).ToArray();
            if (handlers.Length == 0) continue;
            foreach (var handler in handlers)
            {
                try { call(handler); }
                catch (Exception e) { Engine.Report(e); }
            }
            break;
        }
        Engine.RunUntilIdle();
    }

    static IEnumerable<GameObject> Active(GameObject go) =>
        go.activeSelf ? go.transform.Cast<Transform>().SelectMany(c => Active(c.gameObject)).Prepend(go) : [];

    /// <summary>Every active object: its id, path, texts, image, colours, socket data and position.</summary>
    public static string Show(GameObject root)
    {
        var listing = new StringBuilder();
        foreach (var go in Active(root))
        {
            var path = go.name;
            for (var up = go.transform.parent; up != null; up = up.parent) path = up.name + "/" + path;
            listing.Append($"{go.GetInstanceID()} {path}");
            var text = go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TMP_InputField>()?.text ?? go.GetComponent<InputField>()?.text;
            if (text != null) listing.Append($" \"{text}\"");
            if (go.GetComponent<TMP_Dropdown>() is { } dropdown) listing.Append($" [{dropdown.options[dropdown.value].text}]");
            if (go.GetComponent<Image>() is { } image)
                listing.Append(image.sprite == null ? " no-sprite" : $" sprite {image.sprite.rect.width}x{image.sprite.rect.height}")
                    .Append(image.color.Equals(Color.white) ? "" : $" {image.color}");
            if (go.GetComponent<Outline>() is { } outline) listing.Append($" outline {outline.effectColor}");
            if (go.GetComponent<CanvasGroup>() is { } group) listing.Append($" alpha {group.alpha:0.##}");
            if (go.GetComponent<SocketTarget>() is { SelfId: not null } socket) listing.Append($" socket {socket.SelfId}->{socket.LinkedTargetId} \"{socket.text}\"");
            if (go.GetComponent<LineRenderer>() is { positionCount: > 0 } line)
                listing.Append($" line {line.positionCount} points {line.GetPosition(0)}..{line.GetPosition(line.positionCount / 2)}..{line.GetPosition(line.positionCount - 1)}");
            listing.Append($" at {(Vector2)go.transform.position}");
            if (go.transform.localScale.x != 1) listing.Append($" scale {go.transform.localScale.x:0.##}");
            listing.AppendLine();
        }
        return listing.ToString();
    }
}
