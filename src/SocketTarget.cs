using UnityEngine;

/// <summary>
/// One connection point of a procedure node; InitProcedureFlow fills it from the saved socket of the
/// same direction.
/// </summary>
public class SocketTarget : MonoBehaviour
{
    /// <summary>
    /// The names are the server's direction texts.
    /// </summary>
    public enum SocketDirection { Top, Right, Bottom, Left }

    public SocketDirection Direction;

    [HideInInspector] public string SelfId;
    [HideInInspector] public string LinkedTargetId;
    [HideInInspector] public string text;
}
