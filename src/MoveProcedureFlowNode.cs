using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Moves its procedure node with the pointer while dragging; each click drops it or picks it up again.
/// </summary>
public class MoveProcedureFlowNode : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private Transform Node;

    public bool isDragging;

    private Vector2 _offsetFromMouse;

    public void OnPointerClick(PointerEventData eventData)
    {
        isDragging = !isDragging;

        // Offset is kept so the node does not jump to centre on the cursor while following it.
        _offsetFromMouse = Input.mousePosition - Node.position;
        Node.SetAsLastSibling();
    }

    void Update()
    {
        if (isDragging)
        {
            Node.position = Input.mousePosition - (Vector3)_offsetFromMouse;
        }
    }
}
