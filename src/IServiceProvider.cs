/// <summary>
/// Marker for what ServiceManager holds. Being in the global namespace, it is the one meant even in
/// files that import System.
/// </summary>
public interface IServiceProvider
{
}
