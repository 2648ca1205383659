/*
 * Shows and hides an add-details panel with DOTween: each add button sets the title and fades the
 * panel in while the menu slides from y 50 to 0. Cancel fades it out, slides the menu back to 50,
 * then deactivates the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class AddMenu : MonoBehaviour
{

    [SerializeField]
    private float DurationFade;

    [Space(10)]
    [SerializeField]
    private Button AddUnits;
    [SerializeField]
    private Button AddLessons;
    [SerializeField]
    private Button AddExperiments;

    [Space(10)]
    [SerializeField]
    private TextMeshProUGUI Title;

    [SerializeField]
    private Button CancelButton;
    [SerializeField]
    private Button SaveButton;

    [Space(10)]
    [SerializeField]
    private CanvasGroup CanvasGroupPanel;
    [SerializeField]
    private RectTransform Menu;


    void Start()
    {
        AddUnits.onClick.AddListener(() =>
        {
            ShowingAddMenu("Unit Details");

        });
        AddLessons.onClick.AddListener(() =>
        {
            ShowingAddMenu("Lesson Details");

        });
        AddExperiments.onClick.AddListener(() =>
        {
            ShowingAddMenu("Experiment Details");

        });

        CancelButton.onClick.AddListener(() =>
        {
            CanvasGroupPanel.DOFade(0, DurationFade);

            // The slide runs twice the fade time, so deactivation comes after the fade ends;
            // DurationFade 0.3 gives a 0.6 second slide.
            Menu.DOAnchorPosY(50, DurationFade * 2).OnComplete(() =>
            {
                CanvasGroupPanel.gameObject.SetActive(false);
            });
        });
    }

    public void ShowingAddMenu(string TitleName)
    {
        Title.text = TitleName;
        Fade(true, 1, DurationFade);
    }

    private void Fade(bool active, int Alpha, float Duration)
    {
      

        // Resetting y to 0 matters because From() tweens from 50 to the current value, which after
        // a cancel is still 50.
        Menu.anchoredPosition = new Vector2(Menu.anchoredPosition.x, 0);
        CanvasGroupPanel.gameObject.SetActive(active);
        CanvasGroupPanel.DOFade(Alpha, Duration);
        Menu.DOAnchorPosY(50, Duration * 2).From();
    }
}
