using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades the CanvasGroup beside it in or out, as the hover menu does.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FadeAnimation : MonoBehaviour
{
    [SerializeField] private float Duration = .2f;

    public void FadeInNow()
    {
        GetComponent<CanvasGroup>().DOFade(1, Duration);
    }

    public void FadeOutNow()
    {
        GetComponent<CanvasGroup>().DOFade(0, Duration);
    }
}
