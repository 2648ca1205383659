using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns the shared details panel's inputs and Save: an entry opened for edit is changed, otherwise the
/// panel's title picks what is added.
/// </summary>
public class PopupMenu : MonoBehaviour
{
    public static PopupMenu instance;

    /// <summary>
    /// The last clicked unit and lesson; new lessons and experiments are added under them.
    /// </summary>
    [HideInInspector] public string _unitId;
    [HideInInspector] public string _lessonId;

    [SerializeField] private AddMenu AddMenu;
    [SerializeField] private TextMeshProUGUI Title;
    [SerializeField] private TMP_InputField NameInput;
    [SerializeField] private TMP_InputField DescriptionInput;

    [Space]
    [SerializeField] private Button SaveButton;
    [SerializeField] private Button CancelButton;

    private SetItemData _editItem;

    void Awake()
    {
        if (instance == null) instance = this;
        else Destroy(gameObject);
    }

    void Start()
    {
        SaveButton.onClick.AddListener(Save);
        // Cancel closes the panel through AddMenu; no edit stays pending.
        CancelButton.onClick.AddListener(() => _editItem = null);
    }

    public void EditItem(SetItemData item, string title, string name, string description)
    {
        _editItem = item;
        AddMenu.ShowingAddMenu(title);
        NameInput.text = name;
        DescriptionInput.text = description;
    }

    private void Save()
    {
        if (_editItem != null)
        {
            _editItem.Edit(NameInput.text, DescriptionInput.text);
        }
        else
        {
            Insert();
        }
        // Closes the panel as Cancel does, with its fade and slide.
        CancelButton.onClick.Invoke();
    }

    private void Insert()
    {
        WWWForm form = new WWWForm();
        Action reload = null;
        switch (Title.text)
        {
            case "Unit Details":
                form.AddField("query", "insert_unit");
                reload = () => GameManager.instance.UnitsManager.GetUnitData();
                break;
            case "Lesson Details":
                form.AddField("query", "insert_lesson");
                form.AddField("unit_id", _unitId);
                reload = () => GameManager.instance.LessonsManager.GetLessonData(int.Parse(_unitId));
                break;
            case "Experiment Details":
                form.AddField("query", "insert_experiment");
                form.AddField("lesson_id", _lessonId);
                reload = () => GameManager.instance.ExperimentsManager.GetExperimentData(int.Parse(_lessonId));
                break;
        }
        form.AddField("name", NameInput.text);
        form.AddField("description", DescriptionInput.text);

        StartCoroutine(APIManager.instance.SendRequest(form, result => reload?.Invoke()));
    }
}
