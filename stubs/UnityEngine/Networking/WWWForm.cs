// Stand-in for UnityEngine.WWWForm: the fields of a form posted with WWW.
using System.Collections.Generic;

namespace UnityEngine;

public class WWWForm
{
    internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

    public void AddField(string fieldName, string value) => fields[fieldName] = value;
}
