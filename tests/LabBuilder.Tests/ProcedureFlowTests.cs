/*
 * Checks the procedure flow editor in the lab scene: nodes, types and sockets loaded from a JSON
 * file given to the Session, adding typed nodes through the add-node panel, moving and saving
 * nodes through ProcedureFlowData.php, and the connection line redrawn each frame. Saved positions
 * are "X:..,Y:.." text relative to the Nodes parent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProcedureFlowTests
{
    /// <summary>
    /// Experiment 5 has a Start node and an Outcome node joined by sockets 1 and 2, each naming the
    /// other in linked_sockets_id.
    /// </summary>
    const string Data = """
        {
          "node_types": [ { "type_id": 1, "name": "Start" }, { "type_id": 2, "name": "Step" }, { "type_id": 3, "name": "Decision" }, { "type_id": 4, "name": "Outcome" } ],
          "nodes": [
            { "node_id": 1, "experiment_id": 5, "type_id": 1, "title": "Begin", "content": "Put on goggles", "position": "X:-100,Y:40" },
            { "node_id": 2, "experiment_id": 5, "type_id": 4, "title": "Done", "content": "The ice melted", "position": "X:200,Y:40" }
          ],
          "sockets": [
            { "socket_id": 1, "node_id": 1, "direction": "Right", "linked_sockets_id": "2", "notes": "then" },
            { "socket_id": 2, "node_id": 2, "direction": "Left", "linked_sockets_id": "1", "notes": "" }
          ]
        }
        """;

    [Fact]
    public void FlowLoadsSavedNodesAndSavesAddedAndMovedOnes()
    {
        string file = Path.Combine(Path.GetTempPath(), "flow.json");
        File.WriteAllText(file, Data);
        using var s = new Session(file);
        PlayerPrefs.SetInt("ExperimentId", 5);
        s.Open("lab");
        var colors = Scenes.Colors;
        Assert.Equal(colors.DecisionNodeBackground, s.ByText("Decision").transform.parent.GetComponent<Image>().color);
        var begin = (RectTransform)s.ByText("Begin").transform.parent;
        Assert.Equal((new Vector2(-100, 40), colors.StartNodeOutline), (begin.anchoredPosition, begin.GetComponent<Outline>().effectColor));
        // Begin has no image, so its Image child is hidden.
        Assert.False(begin.Find("Image").gameObject.activeSelf);
        var right = begin.Find("RightSocket").GetComponent<SocketTarget>();
        Assert.Equal(("1", "2", "then"), (right.SelfId, right.LinkedTargetId, right.text));
        // Only sockets listed in the data get ids; Begin's top socket has none.
        Assert.Null(begin.Find("TopSocket").GetComponent<SocketTarget>().SelfId);

        Player.Click(s.ByText("Decision"));
        Assert.Equal("Decision Details", s.Find("AddNodePanel/Panel/Title").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(colors.DecisionNodeOutline, s.Find("AddNodePanel/Panel").GetComponent<Outline>().effectColor);
        Player.Click(s.ByText("Add"));
        // Add with the title still empty adds no node, leaving the two loaded ones.
        Assert.Equal(2, s.Find("Nodes").transform.childCount);
        Player.Type(s.Find("AddNodePanel/Panel/Node Title"), "Melted?");
        Player.Type(s.Find("AddNodePanel/Panel/Node Content"), "Check the ice");
        Session.Choose(Session.Image("ice.png", 40, 30));
        Player.Click(s.ByText("Open Image"));
        Player.Click(s.ByText("Add"));
        // Nodes sits at y −200 (Scenes.Lab), so a drop at pointer (50, −120) is stored as
        // X:50,Y:80.
        Player.Mouse(50, -120);
        Player.Click(s.ByText("Melted?"));

        // The image picked before is removed again: this node is stored without one.
        Player.Click(s.ByText("Step"));
        Player.Click(s.ByText("Remove Image"));
        // Only the title is retyped; the content "Check the ice" still in the panel is saved with
        // Heat, as the later assertions show.
        Player.Type(s.Find("AddNodePanel/Panel/Node Title"), "Heat");
        Player.Click(s.ByText("Add"));
        Player.Mouse(0, 0);
        Player.Click(s.ByText("Heat"));
        Player.Mouse(0, 0);

        // (−100, −160) is Begin's loaded spot (−100, 40) shifted by the Nodes parent's −200, so
        // the pointer is on it at pickup; the drop at (−50.5, −100) becomes X:-50.5,Y:100.
        Player.Mouse(-100, -160);
        Player.Click(begin.gameObject);
        Player.Mouse(-50.5f, -100);
        Player.Click(begin.gameObject);
        Player.Click(s.ByText("Save Flow"));

        string nodes = s.Post("ProcedureFlowData.php", "query=select_procedure_flow_nodes", "experiment_id=5");
        Assert.Contains("\"node_id\":1,\"experiment_id\":5,\"type_id\":1,\"title\":\"Begin\",\"content\":\"Put on goggles\",\"position\":\"X:-50.5,Y:100\"", nodes);
        Assert.Contains("\"type_id\":3,\"title\":\"Melted?\",\"content\":\"Check the ice\",\"position\":\"X:50,Y:80\",\"image_url\":\"uploads/1-ice.png\"", nodes);
        Assert.Contains("\"type_id\":2,\"title\":\"Heat\",\"content\":\"Check the ice\",\"position\":\"X:0,Y:200\",\"image_url\":\"\"", nodes);
        // The two loaded nodes plus Melted? and Heat make four.
        Assert.Equal(4, s.Find("Nodes").transform.childCount);
        Assert.Equal(new Vector2(-50.5f, 100), ((RectTransform)s.ByText("Begin").transform.parent).anchoredPosition);
        Assert.Equal(30, s.ByText("Melted?").transform.parent.Find("Image").GetComponent<Image>().sprite.rect.height);
    }

    [Fact]
    public void ConnectionArchesBetweenItsNodesEveryFrame()
    {
        using var s = new Session();
        s.Open("lab");
        var line = s.Find("Connection").GetComponent<LineRenderer>();
        var (a, b) = (s.Find("Connection/NodeA").transform, s.Find("Connection/NodeB").transform);
        a.position = new Vector3(-500, 0);
        // A single frame is enough for the line to follow NodeA's new position.
        Engine.Frame();
        // Point 0 must sit on NodeA and point 20 on NodeB, with point 10 lying 2 above the mean
        // height of the two ends.
        Assert.True((line.GetPosition(0) - a.position).magnitude < 0.01f);
        Assert.True((line.GetPosition(20) - b.position).magnitude < 0.01f);
        Assert.Equal((a.position.y + b.position.y) / 2 + 2, line.GetPosition(10).y, 3);
    }
}
