// This class is used on iOS to annotate static functions that will
// be called back from native code.
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    /// <summary>
    /// The type argument is not stored; only the annotation itself matters.
    /// </summary>
    public MonoPInvokeCallbackAttribute(System.Type type)
    {
    }
}
