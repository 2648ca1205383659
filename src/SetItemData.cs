using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One listed unit, lesson or experiment: shows its texts; its edit and delete buttons change it on the
/// server and reload the list it stands in.
/// </summary>
public class SetItemData : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI Description;
    [SerializeField] private TextMeshProUGUI Count;

    [Space]
    [SerializeField] private Button EditButton;
    [SerializeField] private Button DeleteButton;

    private string _title;
    private string _id;
    private string _editQuery;
    private string _deleteQuery;
    private string _unitId;
    private string _lessonId;
    private string _experimentId;

    void Start()
    {
        EditButton.onClick.AddListener(() =>
        {
            PopupMenu.instance.EditItem(this, _title, Name.text, Description.text);
        });
        DeleteButton.onClick.AddListener(() =>
        {
            WWWForm form = new WWWForm();
            form.AddField("query", _deleteQuery);
            form.AddField("id", _id);
            StartCoroutine(APIManager.instance.SendRequest(form, result => Reload()));
        });
    }

    public void SetItem(string title, string id, string name, string description, string count, string editQuery, string deleteQuery, string unitId, string lessonId, string experimentId)
    {
        _title = title;
        _id = id;
        Name.text = name;
        Description.text = description;
        Count.text = count;
        _editQuery = editQuery;
        _deleteQuery = deleteQuery;
        _unitId = unitId;
        _lessonId = lessonId;
        _experimentId = experimentId;
    }

    /// <summary>
    /// Sends the edit query with the new texts; called by the details panel's Save.
    /// </summary>
    public void Edit(string name, string description)
    {
        WWWForm form = new WWWForm();
        form.AddField("query", _editQuery);
        form.AddField("id", _id);
        form.AddField("name", name);
        form.AddField("description", description);
        StartCoroutine(APIManager.instance.SendRequest(form, result => Reload()));
    }

    /// <summary>
    /// A unit has no lesson id and a lesson no experiment id, so the ids tell which list to reload.
    /// </summary>
    private void Reload()
    {
        if (_lessonId == "")
            GameManager.instance.UnitsManager.GetUnitData();
        else if (_experimentId == "")
            GameManager.instance.LessonsManager.GetLessonData(int.Parse(_unitId));
        else
            GameManager.instance.ExperimentsManager.GetExperimentData(int.Parse(_lessonId));
    }
}
