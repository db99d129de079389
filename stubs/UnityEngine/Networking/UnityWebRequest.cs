// Stand-in for UnityEngine.Networking.UnityWebRequest: a GET answered by the stand-in score server (no network).
namespace UnityEngine.Networking;

public class UnityWebRequest
{
    string url;

    public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

    public bool isNetworkError { get; private set; }
    public bool isHttpError { get; private set; }
    public string error { get; private set; }
    public DownloadHandler downloadHandler { get; private set; }

    /// <summary>
    /// The answer is ready at once and is never an HTTP error, unlike Unity's asynchronous request.
    /// </summary>
    public AsyncOperation Send() {
        byte[] answer = ScoreServer.Answer(url, null);
        if (answer == null) {
            isNetworkError = true;
            error = "Cannot resolve destination host";
        }
        downloadHandler = new DownloadHandler(answer ?? new byte[0]);
        return new AsyncOperation { done = true, progressValue = 1f };
    }
}
