/// <summary>
/// An ad network's banner: show, hide, query and a priority.
/// </summary>
public interface IBannerProvider
{
	void ShowBanner();

	bool IsBannerShown();

	void HideBanner();

	int GetBannerPriority();
}
