using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// The message log's lines, saved with the run. AddMessage turns a "log" event's dictionary into
/// text: "message" is the localized template; each _name token in it is replaced by the entry
/// "_name" (tokens without an entry stay as they are), in the case given by "case_name" when there
/// is one (see RussianHorror.GetCase); a pair "a|b" in the template or in "_verb" becomes a when
/// "isPlayer" is true and b otherwise. A line equal to the last one only raises its count.
/// </summary>
[Serializable]
public class Log {
    public const int MAX_MESSAGES = 100;

    private static readonly Regex placeholder = new Regex("_[A-Za-z]+");
    // "hit|hits" or "use|uses": a player form and a third-person form
    private static readonly Regex forms = new Regex(@"([\p{L}']*)\|([\p{L}']*)");

    public enum LogType {
        NORMAL = 0,
        FEELINGS = 1
    }

    [Serializable]
    public class Message {
        public string text;
        public int count;
        public LogType type;

        public Message(string text, LogType type) {
            this.text = text;
            this.count = 1;
            this.type = type;
        }
    }

    public List<Message> messages;

    public Log() {
        messages = new List<Message>();
    }

    public void AddMessage(Dictionary<string, object> dict) {
        string text = Format(dict);
        if (messages.Count > 0 && messages[messages.Count - 1].text == text) {
            messages[messages.Count - 1].count++;
            return;
        }
        LogType type = dict.ContainsKey("type") ? (LogType)dict["type"] : LogType.NORMAL;
        messages.Add(new Message(text, type));
        Trim();
    }

    /// <summary>
    /// Called after the log is loaded with a saved run.
    /// </summary>
    public void Restore() {
        if (messages == null) {
            messages = new List<Message>();
        }
        Trim();
    }

    private void Trim() {
        if (messages.Count > MAX_MESSAGES) {
            messages.RemoveRange(0, messages.Count - MAX_MESSAGES);
        }
    }

    private static string Format(Dictionary<string, object> dict) {
        bool isPlayer = dict.ContainsKey("isPlayer") && (bool)dict["isPlayer"];
        string text = PickForm((string)dict["message"], isPlayer);
        text = placeholder.Replace(text, match => {
            object value;
            if (!dict.TryGetValue(match.Value, out value)) {
                return match.Value;
            }
            string word = value.ToString();
            if (match.Value == "_verb") {
                return PickForm(word, isPlayer);
            }
            object grammaticalCase;
            if (dict.TryGetValue("case" + match.Value, out grammaticalCase)) {
                return RussianHorror.GetCase(word, (int)grammaticalCase);
            }
            return RussianHorror.GetCase(word);
        });
        if (text.Length > 0) {
            text = char.ToUpper(text[0]) + text.Substring(1);
        }
        return text;
    }

    private static string PickForm(string text, bool isPlayer) {
        return forms.Replace(text, match => match.Groups[isPlayer ? 1 : 2].Value);
    }
}
