/*
 * Shows one item category as a button with a shared hover tooltip. init, called by the category
 * loader, sets the label and description and makes a click store the category id on GetLabItems.
 * Pointer events grow the button slightly, fade the shared hover menu in or out, and fill the
 * menu's description. Moving the pointer slides the menu along with the mouse.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CategoryButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerMoveHandler
{
    [SerializeField] private TextMeshProUGUI TextInButton;
    private string Description;

    private Transform _hoverMenu;
    private FadeAnimation _fadeAnimation;

    // Start is called before the first frame update
    void Start()
    {
        // Every category button points at the same hover menu from LabSetupManager, so whichever
        // button was entered last decides its text.
        _hoverMenu = LabSetupManager.instance.HoveMenu.transform;
        _fadeAnimation = _hoverMenu.gameObject.GetComponent<FadeAnimation>();
    }

    public void init(Categorie categorie)
    {
        TextInButton.text = categorie.name;
        Description = categorie.description;
        GetComponent<Button>().onClick.AddListener((() =>
        {
            GetLabItems.instance.CategoryId = categorie.category_id;
        }));
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.DOScale(1.05f, .1f);
        _fadeAnimation.FadeInNow();
        _hoverMenu.transform.Find("Text/Description").GetComponent<TextMeshProUGUI>().text = Description;
        // Categories have no separate title in the tooltip, so the name line is blanked.
        _hoverMenu.transform.Find("Text/Name").GetComponent<TextMeshProUGUI>().text = "";
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.DOScale(1, .1f);
        _fadeAnimation.FadeOutNow();
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        // The menu tracks the mouse horizontally but stays level with the button.
        _hoverMenu.position = new Vector2(Input.mousePosition.x, transform.position.y);
    }
}
