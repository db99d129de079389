// Stand-in for UnityEngine.AndroidJavaClass: a Java class that is not there on a desktop build.
namespace UnityEngine;

public class AndroidJavaClass : AndroidJavaObject
{
    public AndroidJavaClass(string className) : base(className) { }
}
