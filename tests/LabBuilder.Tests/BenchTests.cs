/*
 * Drives the lab scene through Player's clicks, pointer moves, drags and scrolls to check items
 * placed on the bench, SaveLab's insert, update and delete queues, the save and reload, and the
 * bench's pan and zoom. Each test opens its own Session, seeds data with direct posts before
 * opening the scene, and checks scene objects, SaveLab's queues and later posts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BenchTests
{
    [Fact]
    public void PlacedItemIsQueuedAndItsDeleteButtonRemovesIt()
    {
        using var s = new Session();
        s.Post("LabItem.php", "query=Add_Item", "name=Beaker", "description=", "dimensions=", "categories_id=1");
        s.Open("lab");
        Player.Click(s.Find("Items/ItemButton(Clone)/Button"));
        // Clicking the item button spawns a BenchItem that follows the pointer; the click on it
        // drops it, so the later move to (300, 300) must leave it at (120, 40).
        Player.Mouse(120, 40);
        var item = s.Find("Viewport/Bench/BenchItem(Clone)");
        Player.Click(item);
        Player.Mouse(300, 300);
        Assert.Equal(new Vector2(120, 40), (Vector2)item.transform.position);
        Assert.Equal(item.GetComponent<DragAndDrop>(), Assert.Single(SaveLab.Instance.ItemToInsert));

        Player.Click(s.Find("Viewport/Bench/BenchItem(Clone)/Delete"));
        Assert.Empty(SaveLab.Instance.ItemToInsert);
        // item == null relies on Unity's overloaded equality, which is true once the object is
        // destroyed.
        Assert.True(item == null);
    }

    [Fact]
    public void SaveInsertsUpdatesAndDeletesAndTheBenchReloadsInPlace()
    {
        using var s = new Session();
        s.Post("LabItem.php", "query=Add_Item", "name=Beaker", "description=", "dimensions=", "categories_id=1");
        s.Post("LabItem.php", "query=Add_Image", "item_id=1", "image_order=1", "file=@" + Session.Image("beaker.png", 120, 80));
        PlayerPrefs.SetInt("ExperimentId", 7);
        s.Open("lab");
        var bench = s.Find("Viewport/Bench").transform;
        // The second spot has half a unit in x, so the reload shows that fractions survive the
        // save.
        foreach (var (x, y) in new[] { (100, 50), (-200.5f, -100) })
        {
            Player.Click(s.Find("Items/ItemButton(Clone)/Button"));
            Player.Mouse(x, y);
            Player.Click(bench.GetChild(bench.childCount - 1).gameObject);
            // One save each: the inserts of one save reach the server in no fixed order.
            Player.Click(s.ByText("Save Lab"));
        }
        Assert.Equal("Item placed", s.Find("Alert/Panel/Title").GetComponent<TextMeshProUGUI>().text);

        s.Open("lab");
        bench = s.Find("Viewport/Bench").transform;
        Assert.Equal([new Vector2(100, 50), new Vector2(-200.5f, -100)], bench.Cast<Transform>().Select(t => ((RectTransform)t).anchoredPosition));
        Assert.Equal(80, bench.GetChild(0).Find("Image").GetComponent<Image>().sprite.rect.height);

        // A saved item moved twice is queued for update once.
        var moved = bench.GetChild(0).gameObject;
        // The pointer is put on the item's saved spot before the item is picked up.
        Player.Mouse(100, 50);
        for (int i = 0; i < 2; i++)
        {
            Player.Click(moved);
            Player.Mouse(300, 150);
            Player.Click(moved);
        }
        Assert.Single(SaveLab.Instance.ItemToUpdate);
        Player.Click(bench.GetChild(0).Find("Delete").gameObject);
        // The bench reloads only once the slow replies are in.
        s.Slow = ["Update_Experiment_Items", "Delete_Experiment_Items"];
        Player.Click(s.ByText("Save Lab"));
        // Only the moved item remains stored for experiment 7, at its last drop point (300, 150).
        Assert.Equal("{\"QueryResult\":[{\"experiment_item_id\":1,\"experiment_id\":7,\"item_id\":1,\"position\":\"X:300,Y:150\",\"image_url\":\"uploads/1-beaker.png\"}]}",
            s.Post("LabItem.php", "query=Select_Item_From_Experiment", "experiment_id=7"));
        Assert.Equal("(300, 150)", ((RectTransform)Assert.Single(bench.Cast<Transform>())).anchoredPosition.ToString());
    }

    [Fact]
    public void BenchPansWithinItsClampAndZoomsOnlyWhileHovered()
    {
        using var s = new Session();
        s.Open("lab");
        var bench = s.Find("Viewport/Bench");
        var rect = (RectTransform)bench.transform;
        Player.Drag(bench, 500, -300);
        // The viewport is 1200 by 700 and the bench 1600 by 1000 (Scenes.Lab), so at scale 1 the
        // bench shifts at most (1600 − 1200) / 2 = 200 across and (1000 − 700) / 2 = 150 down; the
        // drag of (500, −300) stops at (200, −150).
        Assert.Equal(new Vector2(200, -150), rect.anchoredPosition);
        // Scrolling before the pointer has entered the bench leaves the scale at 1.
        Player.Scroll(5);
        Engine.RunUntilIdle(0.3f);
        Assert.Equal(1, rect.localScale.x);

        Player.Enter(bench);
        Player.Scroll(20);
        Engine.RunUntilIdle(2);
        Assert.Equal(2, rect.localScale.x, 2);
        Player.Drag(bench, 2000, -2000);
        // At scale 2 the bench spans 3200 by 2000, so the clamp widens to (3200 − 1200) / 2 = 1000
        // and (2000 − 700) / 2 = 650.
        Assert.Equal((1000, -650), (Math.Round(rect.anchoredPosition.x), Math.Round(rect.anchoredPosition.y)));
        Player.Click(s.ByText("Reset View"));
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        Assert.Equal(1, rect.localScale.x, 3);
    }
}
