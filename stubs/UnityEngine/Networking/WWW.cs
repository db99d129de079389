// Stand-in for UnityEngine.WWW: a request answered at once by the stand-in score server (no network).
using System.Text;

namespace UnityEngine;

public class WWW : CustomYieldInstruction
{
    public WWW(string url, WWWForm form) {
        byte[] answer = ScoreServer.Answer(url, form.fields);
        if (answer == null) error = "Cannot resolve destination host";
        else text = Encoding.UTF8.GetString(answer);
    }

    public bool isDone => true;
    public string error { get; }
    public string text { get; } = "";
    public override bool keepWaiting => !isDone;
}
