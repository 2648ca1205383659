using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the nodes added since the last load and the loaded ones, and stores them on the server when
/// Save is pressed.
/// </summary>
public class SaveProcedureFlow : MonoBehaviour
{
    public static SaveProcedureFlow Instance;

    [HideInInspector] public List<InitProcedureFlowNode> NodesToInsert = new List<InitProcedureFlowNode>();
    [HideInInspector] public List<InitProcedureFlowNode> CurrentNodes = new List<InitProcedureFlowNode>();

    [SerializeField] private Button SaveButton;
    [SerializeField] private InitProcedureFlow InitProcedureFlow;

    void Awake()
    {
        if (Instance == null) Instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        SaveButton.onClick.AddListener(() => StartCoroutine(SaveNodes()));
    }

    /// <summary>
    /// New nodes are inserted and loaded ones get their current position, one request at a time; the
    /// flow reloads from the server once all have answered.
    /// </summary>
    private IEnumerator SaveNodes()
    {
        foreach (var Node in NodesToInsert)
        {
            WWWForm form = new WWWForm();
            form.AddField("query", "insert_procedure_flow_node");
            form.AddField("experiment_id", Node.ExperimentId);
            form.AddField("type_id", Node._typeId);
            form.AddField("title", Node.Title.text);
            form.AddField("content", Node.Description.text);
            form.AddField("position", FormatPosition(Node));
            // A hidden image means the node has none, even when bytes were picked before.
            if (Node.Image.isActiveAndEnabled)
            {
                form.AddBinaryData("file", Node.ImageByte, Node.ImageName);
            }
            yield return ProcedureFlowManager.instance.SendRequest(form, result => { });
        }

        foreach (var Node in CurrentNodes)
        {
            WWWForm form = new WWWForm();
            form.AddField("query", "update_procedure_flow_node");
            form.AddField("node_id", Node._selfId);
            form.AddField("position", FormatPosition(Node));
            yield return ProcedureFlowManager.instance.SendRequest(form, result => { });
        }

        NodesToInsert.Clear();
        CurrentNodes.Clear();
        InitProcedureFlow.GetProcedureFlowNodes();
    }

    private string FormatPosition(InitProcedureFlowNode Node)
    {
        // The "X:..,Y:.." text InitProcedureFlowNode reads back.
        Vector2 Pos = Node.GetComponent<RectTransform>().anchoredPosition;
        return System.FormattableString.Invariant($"X:{Pos.x},Y:{Pos.y}");
    }
}
