/*
 * Video ads from one ad network: caching, showing, a priority, and start, finish and result
 * events.
 */
using System;

public interface IVideoProvider
{
	event EventHandler<EventArgs> VideoStarted;

	event EventHandler<EventArgs> VideoFinished;

	/// <summary>
	/// Raised with AdsMediator.VideoResultEventArgs.
	/// </summary>
	event EventHandler<EventArgs> VideoResult;

	bool IsVideoCached();

	void CacheVideo();

	void ShowVideo();

	int GetVideoPriority();
}
