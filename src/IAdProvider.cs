/// <summary>
/// Marker for the ad networks handed to AdsMediator.Init; each also implements the kinds of ad it
/// serves.
/// </summary>
public interface IAdProvider
{
}
