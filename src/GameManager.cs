/*
 * Holds the scene's single GameManager with shared references to the unit, lesson and experiment
 * lists and their managers. It also wires the exit button. UpdateUi forces those three list
 * containers to recompute their layout at once, rather than waiting for Unity's next layout pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public GameObject ItemPrefab;
    [SerializeField] private Button ExitButton;
    
    [Header("References")]
    public RectTransform UnitsParent;
    public RectTransform LessonsParent;
    public RectTransform ExperimentsParent;

    [Header("References Script")]
    public UnitsManager UnitsManager;
    public LessonsManager LessonsManager;
    public ExperimentsManager ExperimentsManager;
    

    private void Awake()
    {
        // The first instance keeps the static slot; any later copy destroys its own GameObject.
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    private void Start()
    {
        ExitButton.onClick.AddListener(() =>
        {
            // Application.Quit closes a built player and has no effect in the Unity editor.
            Application.Quit();
        });
    }

    public void UpdateUi()
    {
        // Each container is rebuilt twice so the second pass can work from child sizes settled in
        // the first.
        LayoutRebuilder.ForceRebuildLayoutImmediate(UnitsParent);
        LayoutRebuilder.ForceRebuildLayoutImmediate(UnitsParent);
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(LessonsParent);
        LayoutRebuilder.ForceRebuildLayoutImmediate(LessonsParent);
        
        LayoutRebuilder.ForceRebuildLayoutImmediate(ExperimentsParent);
        LayoutRebuilder.ForceRebuildLayoutImmediate(ExperimentsParent);
    }
}
