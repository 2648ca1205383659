using System.Globalization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using TMPro;
using UnityEngine;
using Xunit;

// The engine's frame loop and the scripts' singletons are static: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The server replacement on a free port, and a scene as the player builds it, pointed at that server.
/// Disposing it fails the test when a script threw.
/// </summary>
public sealed class Session : IDisposable
{
    static readonly HttpClient http = new();
    readonly WebApplication server;
    public readonly string BaseUrl;
    /// <summary>Queries the server answers a second late, as a slow host does.</summary>
    public string[] Slow = [];
    readonly CultureInfo culture = CultureInfo.CurrentCulture;
    GameObject root;

    public Session(string dataFile = null)
    {
        server = LabServer.Build(dataFile == null ? ["--urls", "http://127.0.0.1:0"] : ["--urls", "http://127.0.0.1:0", dataFile]);
        server.Use(async (context, next) =>
        {
            string query = context.Request.HasFormContentType ? (await context.Request.ReadFormAsync())["query"] : "";
            if (Slow.Contains(query)) await Task.Delay(1000);
            await next();
        });
        server.StartAsync().Wait();
        BaseUrl = server.Urls.First() + "/LabBuilder/";
        Engine.Errors.Clear();
        // The scripts run as on a machine whose decimal separator is a comma.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
    }

    /// <summary>Starts the scene, or starts it again, as the player does.</summary>
    public void Open(string scene)
    {
        Close();
        root = Scenes.Build(scene);
        foreach (var field in typeof(WebHostingSetting).GetFields())
            field.SetValue(Scenes.Web, ((string)field.GetValue(Scenes.Web)).Replace("http://localhost/LabBuilder/", BaseUrl));
        root.SetActive(true);
        Engine.RunUntilIdle();
    }

    public GameObject Find(string path) => root.transform.Find(path).gameObject;

    /// <summary>The first active object showing this text; a click on it reaches the button it stands in.</summary>
    public GameObject ByText(string text) =>
        root.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.text == text).gameObject;

    public string Texts(string path) => string.Join("|", Find(path).GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

    /// <summary>Posts a query straight to the server: fields as "name=value", a file as "file=@path".</summary>
    public string Post(string page, params string[] fields)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in fields.Select(f => f.Split('=', 2)).Select(p => (p[0], p[1])))
            if (value.StartsWith('@')) form.Add(new ByteArrayContent(File.ReadAllBytes(value[1..])), name, Path.GetFileName(value[1..]));
            else form.Add(new StringContent(value), name);
        return http.PostAsync(BaseUrl + page, form).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Answers the file dialog the next click opens.</summary>
    public static void Choose(params string[] paths) => Console.SetIn(new StringReader(string.Join("|", paths) + "\n"));

    /// <summary>A PNG or JPEG file whose header gives this size; the engine reads no further.</summary>
    public static string Image(string name, int width, int height)
    {
        byte[] size = [(byte)(width >> 8), (byte)width, (byte)(height >> 8), (byte)height];
        byte[] data = name.EndsWith(".png")
            ? [0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, .. size[..2], 0, 0, .. size[2..], 8, 2, 0, 0, 0]
            : [0xFF, 0xD8, 0xFF, 0xC0, 0, 17, 8, .. size[2..], .. size[..2], 3, 0, 0, 0, 0, 0, 0, 0, 0];
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllBytes(path, data);
        return path;
    }

    void Close()
    {
        if (root == null) return;
        UnityEngine.Object.Destroy(root);
        Engine.RunUntilIdle();
    }

    public void Dispose()
    {
        Close();
        server.StopAsync().Wait();
        CultureInfo.CurrentCulture = culture;
        Assert.Empty(Engine.Errors);
    }
}
