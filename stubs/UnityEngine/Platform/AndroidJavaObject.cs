// Stand-in for UnityEngine.AndroidJavaObject: the Java bridge answers as a desktop build, with defaults.
namespace UnityEngine;

public class AndroidJavaObject
{
    public AndroidJavaObject(string className, params object[] args) { }

    public T GetStatic<T>(string fieldName) => default;
    public T Call<T>(string methodName, params object[] args) => default;
    public void CallStatic(string methodName, params object[] args) { }
    public T CallStatic<T>(string methodName, params object[] args) => default;
}
