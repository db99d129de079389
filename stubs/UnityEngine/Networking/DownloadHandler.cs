// Stand-in for UnityEngine.Networking.DownloadHandler: the body of an answer.
using System.Text;

namespace UnityEngine.Networking;

public class DownloadHandler
{
    internal DownloadHandler(byte[] data) { this.data = data; }

    public byte[] data { get; }
    public string text => Encoding.UTF8.GetString(data);
}
