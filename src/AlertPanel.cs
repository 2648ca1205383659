using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows its panel with a title or message; the close button or a script hides it again.
/// </summary>
public class AlertPanel : MonoBehaviour
{
    [SerializeField] private GameObject Panel;
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private Button CloseButton;

    void Start()
    {
        CloseButton.onClick.AddListener(DisablePanel);
    }

    public void EnablePanel(string text)
    {
        Text.text = text;
        Panel.SetActive(true);
    }

    public void DisablePanel()
    {
        Panel.SetActive(false);
    }
}
