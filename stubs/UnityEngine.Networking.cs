// Stand-in for UnityEngine.Networking: a real HTTP GET in the background, and the decoding of a
// downloaded image (StbImageSharp).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine.Networking;

public class UnityWebRequest
{
    private static readonly HttpClient Client = new HttpClient();
    private readonly string _url;
    private Task _task;

    private UnityWebRequest(string url) => _url = url;

    public DownloadHandler downloadHandler { get; } = new DownloadHandler();
    public bool isDone => _task != null && _task.IsCompleted;
    public long responseCode { get; private set; }
    public string error { get; private set; }

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        _task = Task.Run(async () =>
        {
            try
            {
                using HttpResponseMessage response = await Client.GetAsync(_url);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                error = response.IsSuccessStatusCode ? null : "HTTP " + (int)response.StatusCode;
                responseCode = (long)response.StatusCode;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        });
        return new UnityWebRequestAsyncOperation();
    }

    public void Dispose()
    {
    }
}

public class UnityWebRequestAsyncOperation
{
}

public class DownloadHandler
{
    internal byte[] data;

    public string text => Encoding.UTF8.GetString(data);
}

public static class UnityWebRequestTexture
{
    public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Get(uri);
}

public static class DownloadHandlerTexture
{
    public static Texture2D GetContent(UnityWebRequest www)
    {
        // Only the decoded width and height reach the texture; the pixels are not copied in.
        // Unity's DownloadHandlerTexture returns a texture that holds the downloaded image.
        ImageResult image = ImageResult.FromMemory(www.downloadHandler.data, ColorComponents.RedGreenBlueAlpha);
        return new Texture2D(image.Width, image.Height);
    }
}
