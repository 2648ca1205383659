// Stand-in for the PHP web backend the scripts post to (CurriculumData.php, LabItem.php and
// ProcedureFlowData.php under /LabBuilder/): every request is a form whose field "query" names the
// action; lists reply {"QueryResult":[...]}, changes a short message, an unknown query or a missing
// field 400. The data live in memory, loaded at start from seed.json or from a data file of the same
// shape named on the command line; uploaded images are served back under /LabBuilder/.
using System.Text.Json;
using Microsoft.AspNetCore.StaticFiles;

public class Db
{
    public List<Category> categories = [];
    public List<NodeType> node_types = [];
    public List<Entry> units = [], lessons = [], experiments = [];
    public List<Item> items = [];
    public List<ItemImage> images = [];
    public List<Placement> experiment_items = [];
    public List<Node> nodes = [];
    public List<Socket> sockets = [];
}

public class Category { public int category_id; public string name = "", description = ""; }
public class NodeType { public int type_id; public string name = ""; }
/// <summary>A unit, lesson or experiment: each sets its own id and its parent's.</summary>
public class Entry { public int unit_id, lesson_id, experiment_id; public string name = "", description = ""; }
public class Item { public int item_id, category_id; public string name = "", description = "", dimensions = ""; }
public class ItemImage { public int image_id, item_id, image_order; public string image_url = ""; }
public class Placement { public int experiment_item_id, experiment_id, item_id; public string position = "", rotation = "", scale = ""; }
public class Node { public int node_id, experiment_id, type_id; public string title = "", content = "", position = "", image_url = ""; }
public class Socket { public int socket_id, node_id; public string direction = "", linked_sockets_id = "", notes = ""; }

/// <summary>The posted form; a missing or malformed field answers 400.</summary>
public class Form(IFormCollection form)
{
    public string Text(string key) => form.TryGetValue(key, out var value) ? value.ToString() : throw new BadHttpRequestException($"missing field {key}");
    public int Int(string key) => int.TryParse(Text(key), out var n) ? n : throw new BadHttpRequestException($"{key} is not a number");
    public IFormFile File(bool required = true) => form.Files["file"] ?? (required ? throw new BadHttpRequestException("missing file") : null);
}

public static class LabServer
{
    static readonly JsonSerializerOptions json = new() { IncludeFields = true };

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Listens on http://localhost:80 unless --urls says otherwise; a *.json argument names the data file.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://localhost:80");
        var app = builder.Build();
        string dataFile = args.FirstOrDefault(a => a.EndsWith(".json")) ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
        var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(dataFile), json);
        var files = new Dictionary<string, byte[]>();
        var handlers = Handlers(db, files);

        app.MapPost("/LabBuilder/{page}", async (string page, HttpRequest request) =>
        {
            if (!request.HasFormContentType) return Results.BadRequest("not a form");
            var form = new Form(await request.ReadFormAsync());
            try
            {
                lock (db)
                {
                    if (!handlers.TryGetValue(page + "/" + form.Text("query"), out var handler)) return Results.BadRequest("unknown query");
                    object reply = handler(form);
                    return reply is string message ? Results.Text(message) : Results.Json(new { QueryResult = ((IEnumerable<object>)reply).ToList() }, json);
                }
            }
            catch (BadHttpRequestException e)
            {
                return Results.BadRequest(e.Message);
            }
        });
        app.MapGet("/LabBuilder/{**path}", (string path) =>
        {
            lock (db)
                return files.TryGetValue(path, out var bytes)
                    ? Results.Bytes(bytes, new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream")
                    : Results.NotFound();
        });
        return app;
    }

    static T Find<T>(List<T> table, Func<T, bool> match) => table.FirstOrDefault(match) ?? throw new BadHttpRequestException("no such row");
    /// <summary>The rows whose key is the value; the value is read first, so a missing field answers 400 on an empty table too.</summary>
    static IEnumerable<T> Having<T>(List<T> table, Func<T, int> key, int value) => table.Where(row => key(row) == value);
    static int Next<T>(List<T> table, Func<T, int> id) => table.Count == 0 ? 1 : table.Max(id) + 1;

    static Dictionary<string, Func<Form, object>> Handlers(Db db, Dictionary<string, byte[]> files)
    {
        var handlers = new Dictionary<string, Func<Form, object>>();
        void On(string page, string query, Func<Form, object> handler) => handlers[page + ".php/" + query] = handler;

        int uploads = 0;
        string Store(IFormFile file)
        {
            string url = $"uploads/{++uploads}-{Path.GetFileName(file.FileName)}";
            using var copy = new MemoryStream();
            file.CopyTo(copy);
            files[url] = copy.ToArray();
            return url;
        }
        ItemImage FirstImage(int itemId) => db.images.Where(i => i.item_id == itemId).MinBy(i => i.image_order);

        // Curriculum: ids and counts go out as text, as the scripts' fields are strings.
        On("CurriculumData", "select_units", f => db.units.Select(u => new
        {
            unit_id = $"{u.unit_id}", u.name, u.description,
            LessonCount = $"{db.lessons.Count(l => l.unit_id == u.unit_id)}",
        }));
        On("CurriculumData", "select_lessons", f => Having(db.lessons, l => l.unit_id, f.Int("unit_id")).Select(l => new
        {
            unit_id = $"{l.unit_id}", lesson_id = $"{l.lesson_id}", l.name, l.description,
            experimentCount = $"{db.experiments.Count(e => e.lesson_id == l.lesson_id)}",
        }));
        On("CurriculumData", "select_experiments", f => Having(db.experiments, e => e.lesson_id, f.Int("lesson_id")).Select(e => new
        {
            lesson_id = $"{e.lesson_id}", experiment_id = $"{e.experiment_id}", e.name, e.description,
        }));
        On("CurriculumData", "insert_unit", f =>
        {
            db.units.Add(new Entry { unit_id = Next(db.units, u => u.unit_id), name = f.Text("name"), description = f.Text("description") });
            return "Unit added";
        });
        On("CurriculumData", "insert_lesson", f =>
        {
            db.lessons.Add(new Entry { unit_id = f.Int("unit_id"), lesson_id = Next(db.lessons, l => l.lesson_id), name = f.Text("name"), description = f.Text("description") });
            return "Lesson added";
        });
        On("CurriculumData", "insert_experiment", f =>
        {
            db.experiments.Add(new Entry { lesson_id = f.Int("lesson_id"), experiment_id = Next(db.experiments, e => e.experiment_id), name = f.Text("name"), description = f.Text("description") });
            return "Experiment added";
        });
        foreach (var (kind, table, id) in new (string, List<Entry>, Func<Entry, int>)[]
                 { ("unit", db.units, u => u.unit_id), ("lesson", db.lessons, l => l.lesson_id), ("experiment", db.experiments, e => e.experiment_id) })
        {
            On("CurriculumData", "edit_" + kind, f =>
            {
                var entry = Find(table, e => id(e) == f.Int("id"));
                (entry.name, entry.description) = (f.Text("name"), f.Text("description"));
                return $"The {kind} was saved";
            });
            On("CurriculumData", "delete_" + kind, f =>
            {
                table.Remove(Find(table, e => id(e) == f.Int("id")));
                return $"The {kind} was deleted";
            });
        }

        // Lab items and the bench.
        On("LabItem", "Select_Item_Categories", f => db.categories);
        On("LabItem", "Select_Item_From_Categories", f => Having(db.items, i => i.category_id, f.Int("categories_id")).Select(i =>
        {
            var image = FirstImage(i.item_id);
            return new
            {
                i.item_id, i.name, i.description, i.dimensions, i.category_id,
                image_id = image?.image_id ?? 0, image_url = image?.image_url ?? "", image_order = image?.image_order ?? 0,
            };
        }));
        On("LabItem", "Add_Item", f =>
        {
            var item = new Item { item_id = Next(db.items, i => i.item_id), name = f.Text("name"), description = f.Text("description"), dimensions = f.Text("dimensions"), category_id = f.Int("categories_id") };
            db.items.Add(item);
            return $"{item.item_id}";
        });
        On("LabItem", "Add_Image", f =>
        {
            Find(db.items, i => i.item_id == f.Int("item_id"));
            db.images.Add(new ItemImage { image_id = Next(db.images, i => i.image_id), item_id = f.Int("item_id"), image_order = f.Int("image_order"), image_url = Store(f.File()) });
            return "Image uploaded";
        });
        On("LabItem", "Update_Item", f =>
        {
            var item = Find(db.items, i => i.item_id == f.Int("item_id"));
            (item.name, item.description, item.dimensions, item.category_id) = (f.Text("name"), f.Text("description"), f.Text("dimensions"), f.Int("categories_id"));
            return "Item updated";
        });
        On("LabItem", "Update_Image", f =>
        {
            var image = Find(db.images, i => i.image_id == f.Int("image_id"));
            files.Remove(image.image_url);
            image.image_url = Store(f.File());
            return "Image updated";
        });
        On("LabItem", "Delete_Item", f =>
        {
            int itemId = f.Int("item_id");
            db.items.Remove(Find(db.items, i => i.item_id == itemId));
            foreach (var image in db.images.Where(i => i.item_id == itemId)) files.Remove(image.image_url);
            db.images.RemoveAll(i => i.item_id == itemId);
            db.experiment_items.RemoveAll(p => p.item_id == itemId);
            return "Item deleted";
        });
        On("LabItem", "Select_Item_From_Experiment", f => Having(db.experiment_items, p => p.experiment_id, f.Int("experiment_id")).Select(p => new
        {
            p.experiment_item_id, p.experiment_id, p.item_id, p.position, image_url = FirstImage(p.item_id)?.image_url ?? "",
        }));
        On("LabItem", "Insert_Experiment_Items", f =>
        {
            db.experiment_items.Add(new Placement
            {
                experiment_item_id = Next(db.experiment_items, p => p.experiment_item_id), experiment_id = f.Int("experiment_id"), item_id = f.Int("item_id"),
                position = f.Text("item_position"), rotation = f.Text("item_rotation"), scale = f.Text("item_scale"),
            });
            return "Item placed";
        });
        On("LabItem", "Update_Experiment_Items", f =>
        {
            Find(db.experiment_items, p => p.experiment_item_id == f.Int("experiment_item_id")).position = f.Text("item_position");
            return "Item moved";
        });
        On("LabItem", "Delete_Experiment_Items", f =>
        {
            db.experiment_items.Remove(Find(db.experiment_items, p => p.experiment_item_id == f.Int("experiment_item_id")));
            return "Item removed";
        });

        // Procedure flow.
        On("ProcedureFlowData", "select_node_types", f => db.node_types);
        On("ProcedureFlowData", "select_procedure_flow_nodes", f => Having(db.nodes, n => n.experiment_id, f.Int("experiment_id")).Select(n => new
        {
            n.node_id, n.experiment_id, n.type_id, n.title, n.content, n.position, n.image_url,
            type_name = db.node_types.FirstOrDefault(t => t.type_id == n.type_id)?.name ?? "",
            sockets = db.sockets.Where(s => s.node_id == n.node_id).Select(s => new { socket_id = $"{s.socket_id}", s.direction, s.linked_sockets_id, s.notes }).ToList(),
        }));
        On("ProcedureFlowData", "insert_procedure_flow_node", f =>
        {
            var file = f.File(required: false);
            db.nodes.Add(new Node
            {
                node_id = Next(db.nodes, n => n.node_id), experiment_id = f.Int("experiment_id"), type_id = f.Int("type_id"),
                title = f.Text("title"), content = f.Text("content"), position = f.Text("position"), image_url = file == null ? "" : Store(file),
            });
            return "Node added";
        });
        On("ProcedureFlowData", "update_procedure_flow_node", f =>
        {
            Find(db.nodes, n => n.node_id == f.Int("node_id")).position = f.Text("position");
            return "Node moved";
        });
        return handlers;
    }
}
