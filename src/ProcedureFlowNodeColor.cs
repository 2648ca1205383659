/*
 * Holds a background and an outline colour for each of the four node kinds (start, step, decision
 * and outcome) as an asset made from the Create menu. The values here are what a new asset starts
 * with.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ProcedureFlowNodeColor", menuName = "Scriptable Objects/ProcedureFlowNodeColor")]
public class ProcedureFlowNodeColor : ScriptableObject
{
    public Color StartNodeBackground = new Color(0.8f, 0.95f, 0.8f);
    public Color StartNodeOutline = new Color(0.2f, 0.6f, 0.2f);
    public Color StepNodeBackground = new Color(0.8f, 0.9f, 1f);
    public Color StepNodeOutline = new Color(0.2f, 0.4f, 0.8f);
    public Color DecisionNodeBackground = new Color(1f, 0.95f, 0.75f);
    public Color DecisionNodeOutline = new Color(0.8f, 0.6f, 0f);
    public Color OutcomeNodeBackground = new Color(0.95f, 0.8f, 0.9f);
    public Color OutcomeNodeOutline = new Color(0.6f, 0.2f, 0.5f);
}
