/*
 * Lets a UI image be panned by dragging and zoomed with the scroll wheel while the pointer is over
 * it. Dragging moves the anchored position, then clamps it so the scaled image cannot leave its
 * parent's area. Update eases the scale toward a target set by the wheel. A reset button tweens
 * the position back to zero and the scale back to 1.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragGridImage : MonoBehaviour,IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float SpeedScale = 5f;
    [SerializeField] private float SpeedReturnInSeceond = .5f;
    [SerializeField] private Button ResetToOriginal;
    
    private RectTransform _rectTransform;
    private Vector2 _parentRectSize;
    private float _targetScale = 1f;
    private bool _isHover;
    
    void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
        // The parent size is read once here, so later resizes of the parent are not used by the
        // clamp.
        _parentRectSize = transform.parent.GetComponent<RectTransform>().rect.size;

        ResetToOriginal.onClick.AddListener((() =>
        {
            _rectTransform.DOAnchorPos(Vector2.zero, SpeedReturnInSeceond);
            _rectTransform.DOScale(Vector2.one, SpeedReturnInSeceond);
            _targetScale = 1;
        }));
    }

    public void OnDrag(PointerEventData eventData)
    {
        _rectTransform.anchoredPosition += eventData.delta;
        ClampToParent();
    }

    private void ClampToParent()
    {
        Vector2 elementPosition = _rectTransform.anchoredPosition;
        Vector2 elementSize = _rectTransform.rect.size;

        elementSize.x *= _rectTransform.transform.localScale.x;
        elementSize.y *= _rectTransform.transform.localScale.y;
        
        // The allowed offset is half of the overflow. For example, 800 wide at scale 1.5 is 1200,
        // so in a 1000-wide parent maxX = 100. An image no larger than its parent gets 0 and stays
        // centred.
        float maxX = Mathf.Max(0, (elementSize.x - _parentRectSize.x) / 2);
        float maxY = Mathf.Max(0, (elementSize.y - _parentRectSize.y) / 2);
        
        elementPosition.x = Mathf.Clamp(elementPosition.x, -maxX, maxX);
        elementPosition.y = Mathf.Clamp(elementPosition.y, -maxY, maxY);

        _rectTransform.anchoredPosition = elementPosition;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHover = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHover = false;
    }

    private void Update()
    {
        // Zoom only responds while the pointer is over the image.
        if (_isHover == false) return;
        
        if (Input.mouseScrollDelta.y != 0)
        {
            // Each scroll notch changes the target by 0.1, kept between 0.5 and 2.
            _targetScale += Input.mouseScrollDelta.y * 0.1f;
            _targetScale = Mathf.Clamp(_targetScale, 0.5f, 2f);
        }

        // Lerp moves the scale a fraction of the way to the target each frame, giving a smooth
        // approach; the position is only clamped again on the next drag.
        _rectTransform.localScale = Vector2.Lerp(_rectTransform.localScale, new Vector2(_targetScale, _targetScale),
            SpeedScale * Time.deltaTime);
    }
}
