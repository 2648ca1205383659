// Stand-in for Unity's WWWForm and UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture,
// DownloadHandlerTexture): real HTTP through HttpClient, a form with a file sent as multipart.
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<(string name, string value)> fields = new();
        internal readonly List<(string name, byte[] data, string fileName)> files = new();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => files.Add((fieldName, contents, fileName));

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields.Select(f => KeyValuePair.Create(f.name, f.value)));
            var multipart = new MultipartFormDataContent();
            foreach (var (name, value) in fields) multipart.Add(new StringContent(value), name);
            foreach (var (name, data, fileName) in files) multipart.Add(new ByteArrayContent(data), name, fileName);
            return multipart;
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Requests time out after 20 seconds and then report ConnectionError, while
        /// UnityWebRequest has no timeout unless one is set.
        /// </summary>
        static readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(20) };
        readonly Func<HttpRequestMessage> message;

        UnityWebRequest(Func<HttpRequestMessage> message) => this.message = message;

        public Result result { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new(() => new HttpRequestMessage(HttpMethod.Get, uri));
        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new(() => new HttpRequestMessage(HttpMethod.Post, uri) { Content = formData.Content() });

        public UnityWebRequestAsyncOperation SendWebRequest() => new() { task = Send() };
        /// <summary>Nothing native is held here; the reply is read before the request is disposed.</summary>
        public void Dispose() { }

        async Task Send()
        {
            try
            {
                using var reply = await http.SendAsync(message());
                downloadHandler.data = await reply.Content.ReadAsByteArrayAsync();
                result = reply.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (Exception)
            {
                result = Result.ConnectionError;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var texture = new Texture2D(2, 2);
            // Data that is neither PNG nor JPEG leaves the texture at 2 by 2 here, and no pixels
            // are decoded as Unity would.
            texture.LoadImage(www.downloadHandler.data);
            return texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Get(uri);
    }
}
