/*
 * Checks the curriculum scene: units, lessons and experiments listed in three columns, the add
 * menu's details panel for adding, editing and deleting, and the exit button. Data is seeded by
 * direct posts to CurriculumData.php, and results are read from the column texts, PlayerPrefs and
 * further posts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CurriculumTests
{
    [Fact]
    public void BrowsingUnitsLessonsAndExperimentsStoresTheChosenExperiment()
    {
        using var s = new Session();
        s.Post("CurriculumData.php", "query=insert_unit", "name=Matter", "description=States");
        s.Post("CurriculumData.php", "query=insert_lesson", "unit_id=1", "name=Solids", "description=Shapes");
        s.Post("CurriculumData.php", "query=insert_experiment", "lesson_id=1", "name=Melting", "description=Heat ice");
        s.Post("CurriculumData.php", "query=insert_unit", "name=Energy", "description=Forms");
        foreach (var lesson in new[] { "Heat", "Light", "Sound" })
            s.Post("CurriculumData.php", "query=insert_lesson", "unit_id=2", "name=" + lesson, "description=");
        PlayerPrefs.SetInt("ExperimentId", 0);
        s.Open("curriculum");
        // Each row gives its Name, Description, Count, Edit and Delete labels joined by |, in the
        // order of the Item prefab's children; Matter has one lesson and Energy three.
        Assert.Equal("Matter|States|1 Lesson|Edit|Delete|Energy|Forms|3 Lesson|Edit|Delete", s.Texts("Units"));

        // Matter chosen while Energy's lessons are still coming in one by one lists only its own.
        s.ByText("Energy").transform.parent.GetComponent<Button>().onClick.Invoke();
        Engine.RunUntilIdle(0, 0.15f);
        Player.Click(s.ByText("Matter"));
        Assert.Equal("Solids|Shapes|1 experiments|Edit|Delete", s.Texts("Lessons"));
        Player.Click(s.ByText("Solids"));
        // The experiment row has an empty count, giving two bars in a row.
        Assert.Equal("Melting|Heat ice||Edit|Delete", s.Texts("Experiments"));
        Player.Click(s.ByText("Melting"));
        // Choosing Melting stores its id, 1, under ExperimentId, which was set to 0 first so the
        // change shows.
        Assert.Equal(1, PlayerPrefs.GetInt("ExperimentId"));
    }

    [Fact]
    public void DetailsPanelAddsUnderTheClickedUnitEditsAndDeletes()
    {
        using var s = new Session();
        s.Open("curriculum");
        var name = s.Find("AddMenu/Details/Menu/Name");
        Player.Click(s.ByText("Add Units"));
        Player.Type(name, "Matter");
        Player.Click(s.ByText("Save"));
        Assert.False(s.Find("AddMenu/Details").activeSelf);
        Player.Click(s.ByText("Matter"));
        // Add Lessons files the new lesson under the unit clicked just before, Matter with unit_id
        // 1.
        Player.Click(s.ByText("Add Lessons"));
        Player.Type(name, "Solids");
        Player.Click(s.ByText("Save"));
        Assert.Contains("\"unit_id\":\"1\",\"lesson_id\":\"1\",\"name\":\"Solids\"", s.Post("CurriculumData.php", "query=select_lessons", "unit_id=1"));

        // The edit opens the panel filled in; Cancel drops it, so the next Save adds instead.
        Player.Click(s.Find("Lessons/Item(Clone)/Edit"));
        Assert.Equal("Solids", name.GetComponent<TMP_InputField>().text);
        Player.Click(s.ByText("Cancel"));
        Player.Click(s.ByText("Add Units"));
        Player.Type(name, "Energy");
        Player.Click(s.ByText("Save"));
        // The cancelled lesson edit means Energy is added as a second unit rather than saved over
        // Solids.
        Assert.Equal("Matter|Energy", string.Join("|", s.Find("Units").GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == "Name").Select(t => t.text)));

        Player.Click(s.Find("Lessons/Item(Clone)/Edit"));
        Player.Type(name, "Crystals");
        Player.Click(s.ByText("Save"));
        Assert.StartsWith("Crystals|", s.Texts("Lessons"));

        // GetChild(1) is the second unit row, Energy.
        Player.Click(s.Find("Units").transform.GetChild(1).Find("Delete").gameObject);
        Assert.StartsWith("Matter|", s.Texts("Units"));
        Assert.DoesNotContain("Energy", s.Post("CurriculumData.php", "query=select_units"));
    }

    [Fact]
    public void ExitButtonEndsThePlayer()
    {
        using var s = new Session();
        s.Open("curriculum");
        Player.Click(s.ByText("Exit"));
        Assert.True(Application.quitRequested);
    }
}
