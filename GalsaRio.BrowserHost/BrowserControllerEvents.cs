/*
 * Gathers the browser's notifications into one object: a browser controller calls the On methods,
 * and each raises the matching event with the sender and arguments it was given, doing nothing
 * when no handler is attached. Most raisers are virtual so a subclass can intercept them, but the
 * reload, context-menu, exception and localization raisers are not. The localization raiser works
 * differently: it builds its own arguments, raises the event with this object as sender, and
 * returns the text a handler stored.
 */
using System;
using GalsaRio.BrowserHost.EventHandling;

namespace GalsaRio.BrowserHost
{
	public class BrowserControllerEvents
	{
		public event EventHandler<BeforePopupDisplayEventArgs> BeforePopupDisplay;
		public event EventHandler<BrowserLoadingStartedEventArgs> BrowserLoadingStarted;
		public event EventHandler<BrowserLoadingErrorEventArgs> BrowserLoadingError;
		public event EventHandler<BrowserLoadingEndEventArgs> BrowserLoadingEnd;
		public event EventHandler<BrowserStartDownloadingEventArgs> BrowserStartDownloading;
		public event EventHandler<BrowserTitleChangedEventArgs> BrowserTitleChanged;
		public event EventHandler<BrowserReloadedEventArgs> BrowserReloaded;
		public event EventHandler<BeforeBrowserContextMenuAddedEventArgs> BeforeBrowserContextMenuAdded;
		public event EventHandler<GetUITextLocalizationEventArgs> GetUITextLocalization;
		public event EventHandler<UnHandledExceptionOccuredEventArgs> InterProcessExecutionExceptionOccured;

		/// <summary>
		/// All handlers receive the same argument object, so a flag a handler sets on it, such as
		/// Handled, is visible to the caller after this returns.
		/// </summary>
		public virtual void OnBeforePopupDisplay(object sender, BeforePopupDisplayEventArgs e)
		{
			BeforePopupDisplay?.Invoke(sender, e);
		}

		public virtual void OnLoadStarted(object sender, BrowserLoadingStartedEventArgs e)
		{
			BrowserLoadingStarted?.Invoke(sender, e);
		}
		public virtual void OnLoadError(object sender, BrowserLoadingErrorEventArgs e)
		{
			BrowserLoadingError?.Invoke(sender, e);
		}
		public virtual void OnLoadEnd(object sender, BrowserLoadingEndEventArgs e)
		{
			BrowserLoadingEnd?.Invoke(sender, e);
		}

		public virtual void OnStartDownloading(object sender, BrowserStartDownloadingEventArgs e)
		{
			BrowserStartDownloading?.Invoke(sender, e);
		}

		public virtual void OnTitleChanged(object sender, BrowserTitleChangedEventArgs e)
		{
			BrowserTitleChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// Returns null when no handler is attached or none sets Localization; with several
		/// handlers, the last one to set it wins.
		/// </summary>
		public string OnGetUITextLocalization(string key)
		{
			var eventArgs = new GetUITextLocalizationEventArgs(key);
			GetUITextLocalization?.Invoke(this, eventArgs);
			return eventArgs.Localization;
		}

		public void OnBrowserReloaded(object sender, BrowserReloadedEventArgs e)
		{
			BrowserReloaded?.Invoke(sender, e);
		}

		public void OnBeforeContextMenuAdded(object sender, BeforeBrowserContextMenuAddedEventArgs e)
		{
			BeforeBrowserContextMenuAdded?.Invoke(sender, e);
		}

		public void OnInterProcessExecutionExceptionOccured(object sender, UnHandledExceptionOccuredEventArgs e)
		{
			InterProcessExecutionExceptionOccured?.Invoke(sender, e);
		}
	}
}
