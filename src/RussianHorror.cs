/// <summary>
/// Russian word forms kept in one localized string, split by '|'. A noun is "stem|ending1|ending2|…",
/// where ending k belongs to case k (1 nominative, 2 genitive, 3 dative, 4 accusative,
/// 5 instrumental, 6 prepositional). A plural label is "one|few|many". Strings without '|'
/// (English, Japanese) come back unchanged.
/// </summary>
public static class RussianHorror {

    public static string GetCase(string name) {
        return GetCase(name, 1);
    }

    /// <summary>
    /// A case with no ending listed falls back to the nominative.
    /// </summary>
    public static string GetCase(string name, int grammaticalCase) {
        string[] parts = name.Split('|');
        if (parts.Length < 2) {
            return name;
        }
        if (grammaticalCase < 1 || grammaticalCase >= parts.Length) {
            grammaticalCase = 1;
        }
        return parts[0] + parts[grammaticalCase];
    }

    /// <summary>
    /// For example 1, 21 and 101 take "one", 2 to 4 and 22 take "few", 5, 11 to 14 and 25 take
    /// "many".
    /// </summary>
    public static string GetPlural(int n, string forms) {
        string[] parts = forms.Split('|');
        if (parts.Length < 3) {
            return forms;
        }
        int lastDigit = n % 10;
        int lastTwoDigits = n % 100;
        if (lastDigit == 1 && lastTwoDigits != 11) {
            return parts[0];
        }
        if (lastDigit >= 2 && lastDigit <= 4 && (lastTwoDigits < 12 || lastTwoDigits > 14)) {
            return parts[1];
        }
        return parts[2];
    }
}
