/*
 * Checks the lab scene's item tools: category buttons that list their items, hover details, adding
 * items with images, and editing and deleting them. AddBeaker seeds one item with a 120 by 80
 * image through direct posts, and the tests read back sprite sizes, panel texts and
 * Select_Item_From_Categories replies.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LabItemTests
{
    static void AddBeaker(Session s, int category)
    {
        // The image is posted with a fixed item_id of 1, so it matches the item only when this is
        // the first one added in the session.
        s.Post("LabItem.php", "query=Add_Item", "name=Beaker", "description=A glass cup", "dimensions=10cm", $"categories_id={category}");
        s.Post("LabItem.php", "query=Add_Image", "item_id=1", "image_order=1", "file=@" + Session.Image("beaker.png", 120, 80));
    }

    [Fact]
    public void CategoriesListTheirItemsAndHoverShowsDetails()
    {
        using var s = new Session();
        AddBeaker(s, 3);
        s.Open("lab");
        Assert.Equal("Elements|Compounds|Glassware|Tools|Apparatus|Organic Compounds", s.Texts("Categories"));
        // The Items list stays hidden until a category is picked.
        Assert.False(s.Find("Items").activeSelf);

        // Glassware is the third category, matching the categories_id of 3 that AddBeaker is given
        // here.
        Player.Click(s.ByText("Glassware"));
        var button = s.Find("Items/ItemButton(Clone)/Button");
        Assert.Equal(120, button.GetComponent<Image>().sprite.rect.width);
        var hover = s.Find("HoverMenu").GetComponent<CanvasGroup>();
        Player.Enter(button);
        Assert.Equal((1f, "Beaker|A glass cup"), (hover.alpha, s.Texts("HoverMenu")));
        Player.Leave(button);
        Assert.Equal(0, hover.alpha);
    }

    [Fact]
    public void AddItemUploadsOneToThreeImagesInOrderOnlyWithAName()
    {
        using var s = new Session();
        s.Open("lab");
        var images = s.Find("AddItemPanel/Panel/Images").transform;
        Player.Click(s.ByText("Add Item"));
        Session.Choose(Session.Image("a.png", 1, 1), Session.Image("b.png", 1, 1), Session.Image("c.png", 1, 1), Session.Image("d.png", 1, 1));
        Player.Click(s.ByText("Select Images"));
        // Four images are more than the three allowed, so none is previewed.
        Assert.Equal(0, images.childCount);
        Session.Choose(Session.Image("flask.jpg", 200, 150), Session.Image("beaker.png", 120, 80));
        Player.Click(s.ByText("Select Images"));
        Assert.Equal(150, images.Find("flask.jpg/Frame/Image").GetComponent<Image>().sprite.rect.height);
        Player.Click(s.ByText("Save"));
        // With no name typed, Save stores nothing.
        Assert.Equal("{\"QueryResult\":[]}", s.Post("LabItem.php", "query=Select_Item_From_Categories", "categories_id=3"));

        Player.Type(s.Find("AddItemPanel/Panel/Name"), "Flask");
        // Dropdown index 2 is Glassware (Elements 0, Compounds 1), stored as category_id 3.
        Player.Choose(s.Find("AddItemPanel/Panel/Category"), 2);
        Player.Click(s.ByText("Save"));
        Assert.Equal("Item successfully added", s.Find("Alert/Panel/Title").GetComponent<TextMeshProUGUI>().text);
        // The two uploads are sent at once, so either may be stored first.
        Assert.Matches("\"name\":\"Flask\",\"description\":\"\",\"dimensions\":\"\",\"category_id\":3,\"image_id\":[12],\"image_url\":\"uploads/[12]-flask.jpg\",\"image_order\":1",
            s.Post("LabItem.php", "query=Select_Item_From_Categories", "categories_id=3"));
        // The item button shows the first image in order, flask.jpg at 200 wide.
        Assert.Equal(200, s.Find("Items/ItemButton(Clone)/Button").GetComponent<Image>().sprite.rect.width);
    }

    [Fact]
    public void EditItemsUpdatesFieldsAndImageThenDeletes()
    {
        using var s = new Session();
        AddBeaker(s, 3);
        s.Post("LabItem.php", "query=Add_Item", "name=Flask", "description=", "dimensions=", "categories_id=3");
        s.Post("LabItem.php", "query=Add_Image", "item_id=2", "image_order=1", "file=@" + Session.Image("flask.jpg", 200, 150));
        s.Open("lab");
        Player.Click(s.ByText("Glassware"));
        Player.Click(s.ByText("Edit Items"));
        Player.Click(s.Find("Items/ItemButton(Clone)/Button/Edit"));
        var name = s.Find("EditItemPanel/Panel/Name");
        Assert.Equal("Beaker", name.GetComponent<InputField>().text);
        Player.Type(name, "Tall beaker");
        Session.Choose(Session.Image("tall.jpg", 90, 160));
        Player.Click(s.ByText("Select Image"));
        Player.Click(s.ByText("Save"));
        Assert.Contains("\"name\":\"Tall beaker\"", s.Post("LabItem.php", "query=Select_Item_From_Categories", "categories_id=3"));
        // The 90 by 160 image has replaced the 120 by 80 one on the button.
        Assert.Equal(90, s.Find("Items/ItemButton(Clone)/Button").GetComponent<Image>().sprite.rect.width);

        Player.Click(s.ByText("Edit Items"));
        Player.Click(s.Find("Items/ItemButton(Clone)/Button/Edit"));
        Session.Choose(Session.Image("wide.png", 300, 100));
        Player.Click(s.ByText("Select Image"));
        // Delete removes Beaker while wide.png is still pending, leaving Flask, item 2, as the
        // only item.
        Player.Click(s.ByText("Delete"));

        // The image picked for the deleted item is not uploaded over the next one's.
        Player.Click(s.ByText("Edit Items"));
        Player.Click(s.Find("Items/ItemButton(Clone)/Button/Edit"));
        // No new image is chosen for Flask before this save.
        Player.Click(s.ByText("Save"));
        Assert.Equal("{\"QueryResult\":[{\"item_id\":2,\"name\":\"Flask\",\"description\":\"\",\"dimensions\":\"\",\"category_id\":3,\"image_id\":2,\"image_url\":\"uploads/2-flask.jpg\",\"image_order\":1}]}",
            s.Post("LabItem.php", "query=Select_Item_From_Categories", "categories_id=3"));
    }
}
