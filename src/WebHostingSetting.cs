/*
 * Holds the server page locations as an editable asset, created from the Scriptable Objects menu,
 * with one string field for each page.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WebHostingSetting", menuName = "Scriptable Objects/WebHostingSetting")]
public class WebHostingSetting : ScriptableObject
{
    public string BaseUrl = "http://localhost/LabBuilder/";
    public string ProcedureFlowDataPhpPage = "http://localhost/LabBuilder/ProcedureFlowData.php";
    public string LabItemPhpPage = "http://localhost/LabBuilder/LabItem.php";
    public string CurriculumDataPhpPage = "http://localhost/LabBuilder/CurriculumData.php";
}
