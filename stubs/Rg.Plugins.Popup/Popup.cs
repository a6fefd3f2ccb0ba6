// Stand-in for the Rg.Plugins.Popup plug-in, which NuGet does not serve here: popup pages kept on a
// stack. Showing them over the app is the phone's part (stubs/Phone listens to Pushed and Popped).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page) { Page = page; }
        public PopupPage Page { get; }
    }

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack;

        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("No popup page to pop");
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            Popped?.Invoke(this, new PopupNavigationEventArgs(page));
            return Task.CompletedTask;
        }
    }
}

// Pages import these two namespaces without calling anything in them.
namespace Rg.Plugins.Popup.Extensions
{
    public static class PopupNavigationExtensions
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
    }
}
