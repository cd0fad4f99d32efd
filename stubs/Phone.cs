// Stand-in for the Windows Phone 7.1 application model (Microsoft.Phone): the frame that shows the
// start page on a 480 x 800 screen, the page, and the application service with its events.
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
        public object Content { get; private set; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // Creates the page that the app's XAML at source names, shows it and lays it out.
        public bool Navigate(Uri source)
        {
            var assembly = Application.Current.GetType().Assembly;
            XElement xaml = Application.ReadXaml(assembly, source.OriginalString);
            if (xaml == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(
                assembly.GetType((string)xaml.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml")), true));
            Content = page;
            var e = new NavigationEventArgs();
            Navigated?.Invoke(this, e);
            page.NavigatedTo(e);
            page.Layout(480, 800);
            return true;
        }

        // The Back key at the start page: the page is left and the app closes.
        public void GoBack()
        {
            ((PhoneApplicationPage)Content).NavigatedFrom(new NavigationEventArgs());
            PhoneApplicationService.Current.Close();
        }
    }

    public class PhoneApplicationPage : FrameworkElement
    {
        public UIElement Content { get; set; }

        internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);

        internal void NavigatedFrom(NavigationEventArgs e) => OnNavigatedFrom(e);

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class PhoneApplicationService
    {
        public PhoneApplicationService() => Current = this;

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void Close() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
}
