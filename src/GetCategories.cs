/*
 * Requests the item categories from the server and creates one category button per result.
 * Categorie and CategorieArray mirror the reply's JSON for JsonUtility. The array field's name
 * must match the reply's QueryResult key, or the array is left null. Start builds the form and
 * makes the request once.
 */
using System;
using UnityEngine;

[Serializable]
public class Categorie
{
    public int category_id;
    public string name;
    public string description;
}
[Serializable]
class CategorieArray
{
    /// <summary>
    /// JsonUtility cannot read a top-level JSON array, so the list is read through this wrapper
    /// field.
    /// </summary>
    public Categorie[] QueryResult;
}
public class GetCategories : MonoBehaviour
{
    [SerializeField] private GameObject CategoryButtonsPrefab;
    [SerializeField] private Transform CategoryButtonsParent;

    private WWWForm _form;
    
    void Start()
    {
        _form = new WWWForm();
        
        GetItemCategories();
    }
    public void GetItemCategories()
    {
        _form.AddField("query", "Select_Item_Categories");
        StartCoroutine(LabSetupManager.instance.SendRequest(_form, result =>
        {
            CategorieArray categories = JsonUtility.FromJson<CategorieArray>(result);
            
            // Throws if the response has no QueryResult array, since categories.QueryResult would
            // be null.
            foreach (Categorie categ in categories.QueryResult)
            {
                // Each button gets its label, tooltip text and click behaviour from its category
                // through init.
                GameObject categoryButton = Instantiate(CategoryButtonsPrefab, CategoryButtonsParent);
                categoryButton.GetComponent<CategoryButton>().init(categ);
            }
        }));
    }
}
