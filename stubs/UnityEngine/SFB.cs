// Stand-in for the StandaloneFileBrowser plug-in (SFB): in place of the native dialog it prints its
// title and extensions and reads one line of paths separated by '|' from standard input (empty: cancel).
namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Keeps the paths with a listed extension; one path unless multiselect.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var allowed = extensions.SelectMany(e => e.Extensions).ToArray();
            Console.WriteLine($"{title} ({string.Join(", ", allowed)}){(multiselect ? ", several separated by |" : "")}:");
            var paths = (Console.In.ReadLine() ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(p => allowed.Contains(Path.GetExtension(p).TrimStart('.').ToLowerInvariant()));
            return (multiselect ? paths : paths.Take(1)).ToArray();
        }
    }
}
