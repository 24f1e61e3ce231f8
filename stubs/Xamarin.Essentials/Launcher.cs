// Stand-in for Xamarin.Essentials (the served 1.8.1 throws on this platform): Launcher and Browser. There is no
// other app or browser here: each URL is written to the console and added to a public list that tests read.
// Callers: CollectionPointViewModel.cs, TerminalViewModel.cs, HtmlViewerPage.xaml.cs (Launcher);
// RewardZViewModel.cs (Browser).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Every URL opened, as the app wrote it, oldest first. Lock the list when reading it while the app runs.
        /// </summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            lock (OpenedUrls)
            {
                OpenedUrls.Add(uri.OriginalString);
            }
            Console.WriteLine($"Launcher.OpenAsync: {uri.OriginalString}");
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        /// <summary>
        /// Every URL opened, oldest first. Lock the list when reading it while the app runs.
        /// </summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }
            var url = new Uri(uri).OriginalString;
            lock (OpenedUrls)
            {
                OpenedUrls.Add(url);
            }
            Console.WriteLine($"Browser.OpenAsync ({launchMode}): {url}");
            return Task.CompletedTask;
        }
    }
}
