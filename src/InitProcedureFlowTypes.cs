/*
 * A button in the node-type palette. InitDetails colours it by type name and stores the type id. A
 * click broadcasts that id and the button's background and outline colours through the static
 * NodeDetails event, which AddNodePanel stores for the next node. It then opens the add-node
 * panel, titled with the type name.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class InitProcedureFlowTypes : MonoBehaviour
{
    [SerializeField] private ProcedureFlowNodeColor ProcedureFlowNodeColor;
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private Image Background;
    [SerializeField] private Outline Outline;

    private int SelfId;

    /// <summary>
    /// The event is static, so all palette buttons share it, and subscribers get the values of
    /// whichever button was clicked last.
    /// </summary>
    public static event Action<int, Color, Color> NodeDetails;
    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            // Raised before the panel opens, so the panel already holds the type and colours when
            // it appears.
            NodeDetails?.Invoke(SelfId, Background.color, Outline.effectColor);
            ProcedureFlowManager.instance.AddNodePanel.EnablePanel(Name.text + " Details");

        });
    }
    #region Init Details
    public void InitDetails(int id, string name)
    {
        // For an unknown name the prefab colours stay, and those are the colours a click
        // broadcasts.
        InitColor(name);
        Name.text = name;
        SelfId = id;
    }
    #endregion
    #region Init Color
    private void InitColor(string name)
    {
        switch (name)
        {
            case "Start":
                Background.color = ProcedureFlowNodeColor.StartNodeBackground;
                Outline.effectColor = ProcedureFlowNodeColor.StartNodeOutline;
                break;

            case "Step":
                Background.color = ProcedureFlowNodeColor.StepNodeBackground;
                Outline.effectColor = ProcedureFlowNodeColor.StepNodeOutline;
                break;

            case "Decision":

                Background.color = ProcedureFlowNodeColor.DecisionNodeBackground;
                Outline.effectColor = ProcedureFlowNodeColor.DecisionNodeOutline;
                break;

            case "Outcome":
                Background.color = ProcedureFlowNodeColor.OutcomeNodeBackground;
                Outline.effectColor = ProcedureFlowNodeColor.OutcomeNodeOutline;
                break;
        }
    }
    #endregion
}
