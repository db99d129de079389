namespace WelneTro.Events {
    /// <summary>
    /// Five ability files import this namespace; nothing in it is called.
    /// </summary>
    internal static class Placeholder {
    }
}
