using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;


namespace dropping
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Provides easy access to the Content manager for the application.
        /// </summary>
        /// <returns>
        /// Instance of the <see cref="Microsoft.Xna.Framework.Content.ContentManager" />
        /// for the Phone application.
        /// </returns>
        public ContentManager Content { get; private set; }

        /// <summary>
        /// Provides easy access to the Framework dispatcher timer.
        /// </summary>
        /// <returns>
        /// Instance of the <see cref="Microsoft.Xna.Framework.GameTimer" /> for the Phone application.
        /// </returns>
        public GameTimer FrameworkDispatcherTimer { get; private set; }

        /// <summary>
        /// Provides easy access to the App Service Provider.
        /// </summary>
        /// <returns>
        /// The service provider for the application.
        /// </returns>
        public AppServiceProvider Services { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // XNA-specific initialization
            InitializeXnaApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Current.Host.Settings.EnableFrameRateCounter = true;

                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Failures are only surfaced when a debugger is attached; otherwise they pass
            // silently.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // The exception is not marked handled, so without a debugger the app still terminates.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against a second call building another frame and re-adding its handlers.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is assigned on the first navigation, so the splash screen stays until
            // then.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion

        #region XNA-specific code

        // Sets up the service provider, the content manager and the framework dispatcher timer
        private void InitializeXnaApplication()
        {
            // The content manager resolves the graphics device through this provider, so it must
            // be filled before Content is created.
            Services = new AppServiceProvider();

            // The SharedGraphicsDeviceManager is declared in App.xaml as a lifetime object. It is
            // found here by type and registered as IGraphicsDeviceService.
            foreach (object service in ApplicationLifetimeObjects)
            {
                // Registering a second graphics service would throw, since Dictionary.Add rejects
                // duplicate keys.
                if (service is IGraphicsDeviceService)
                    Services.AddService(typeof(IGraphicsDeviceService), service);
            }

            // Asset names such as "circle" resolve relative to the Content folder.
            Content = new ContentManager(Services, "Content");

            // The timer to raise events each frame
            FrameworkDispatcherTimer = new GameTimer();
            // XNA audio and other framework services need FrameworkDispatcher.Update every frame.
            // Without it, effects such as the ping do not play properly outside a Game loop.
            FrameworkDispatcherTimer.FrameAction += FrameworkDispatcherFrameAction;
            // Runs for the app's lifetime, separate from the page timer that stops on navigation.
            FrameworkDispatcherTimer.Start();
        }

        // Updates the FrameworkDispatcher in response to the timer
        // and raises events for application's XNA libraries
        private void FrameworkDispatcherFrameAction(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }
        #endregion
    }

    /// <summary>
    /// Minimal type-keyed service registry, with one instance per type.
    /// </summary>
    public class AppServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            if (service == null)
                throw new ArgumentNullException("service");

            // Rejects objects that cannot be cast to the key type, so callers can safely cast what
            // GetService returns.
            if (!serviceType.IsAssignableFrom(service.GetType()))
                throw new ArgumentException("service does not match the specified serviceType");

            // Throws if serviceType is already registered; remove it first to replace it.
            services.Add(serviceType, service);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            // Unknown types throw KeyNotFoundException rather than returning null, unlike the
            // usual IServiceProvider convention.
            return services[serviceType];
        }

        public void RemoveService(Type serviceType)
        {
            if (serviceType == null)
                throw new ArgumentNullException("serviceType");

            // Removing an unregistered type is a no-op.
            services.Remove(serviceType);
        }
    }
}
