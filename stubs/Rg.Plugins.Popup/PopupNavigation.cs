// Stand-in for Rg.Plugins.Popup (not served here): the popup stack. Push shows a page (SendAppearing); pop, remove
// and pop-all take pages off and raise their Disappearing (SendDisappearing), which three app flows wait on.
// Popping an empty stack throws, as the app's guard in ExtMvxNavigationViewModel expects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Contracts;

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private class PopupStackNavigation : IPopupNavigation
        {
            private readonly object sync = new object();
            private readonly List<PopupPage> stack = new List<PopupPage>();

            /// <summary>The pages shown now, bottom first (a copy).</summary>
            public IReadOnlyList<PopupPage> PopupStack
            {
                get
                {
                    lock (sync)
                    {
                        return stack.ToList();
                    }
                }
            }

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (page == null)
                {
                    throw new ArgumentNullException(nameof(page));
                }

                lock (sync)
                {
                    if (stack.Contains(page))
                    {
                        throw new InvalidOperationException("The page is already in the popup stack.");
                    }

                    stack.Add(page);
                }

                Console.WriteLine($"[PopupNavigation] Push {page.GetType().Name}");
                page.SendAppearing();
                return Task.CompletedTask;
            }

            public Task PopAsync(bool animate = true)
            {
                PopupPage page;
                lock (sync)
                {
                    if (stack.Count == 0)
                    {
                        throw new InvalidOperationException("No page in the popup stack.");
                    }

                    page = stack[stack.Count - 1];
                    stack.RemoveAt(stack.Count - 1);
                }

                Hide(page);
                return Task.CompletedTask;
            }

            public Task PopAllAsync(bool animate = true)
            {
                List<PopupPage> pages;
                lock (sync)
                {
                    if (stack.Count == 0)
                    {
                        throw new InvalidOperationException("No page in the popup stack.");
                    }

                    pages = stack.ToList();
                    stack.Clear();
                }

                for (int i = pages.Count - 1; i >= 0; i--)
                {
                    Hide(pages[i]);
                }

                return Task.CompletedTask;
            }

            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                lock (sync)
                {
                    if (!stack.Remove(page))
                    {
                        throw new InvalidOperationException("The page is not in the popup stack.");
                    }
                }

                Hide(page);
                return Task.CompletedTask;
            }

            private static void Hide(PopupPage page)
            {
                Console.WriteLine($"[PopupNavigation] Pop {page.GetType().Name}");
                page.SendDisappearing();
            }
        }
    }
}
