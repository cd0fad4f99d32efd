/*
 * Checks that a started app shows its frame, registers the shared graphics device as a service and
 * draws its first frames over the black theme. It also checks that AppServiceProvider stores at
 * most one service for each type, refusing null arguments, mismatched instances and duplicates.
 * The first test needs the app started and two frames run; the second uses the provider on its
 * own.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace dropping.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsTheFrameAndDrawsThePageOverTheThemeBackground()
        {
            Phone.Start();
            Phone.Frames(2);

            Assert.Same(Phone.App.RootFrame, Application.Current.RootVisual);
            Assert.Same(SharedGraphicsDeviceManager.Current, Phone.App.Services.GetService(typeof(IGraphicsDeviceService)));
            Assert.Equal(new Color(0, 0, 0, 255), Phone.Device.ClearColor);
            // The last sprite of the frame is a screen-sized 480 × 800 texture drawn with a white
            // tint, so it is laid over everything drawn before it without a colour change.
            Sprite ui = Phone.Device.Sprites[^1];
            Assert.Equal((480, 800), (ui.Texture.Width, ui.Texture.Height));
            Assert.Equal(Color.White, ui.Color);
        }

        [Fact]
        public void AppServiceProviderKeepsOneServiceOfItsOwnTypePerType()
        {
            var services = new AppServiceProvider();
            var service = new List<int>();

            Assert.Throws<ArgumentNullException>(() => services.AddService(null, service));
            Assert.Throws<ArgumentNullException>(() => services.AddService(typeof(IList<int>), null));
            // A service that is not an instance of the type it is registered under is refused.
            Assert.Throws<ArgumentException>(() => services.AddService(typeof(string), service));
            services.AddService(typeof(IList<int>), service);
            Assert.Same(service, services.GetService(typeof(IList<int>)));
            Assert.Throws<ArgumentException>(() => services.AddService(typeof(IList<int>), new List<int>()));

            // Removing a type that was never added does not throw.
            services.RemoveService(typeof(string));
            services.RemoveService(typeof(IList<int>));
            Assert.Throws<KeyNotFoundException>(() => services.GetService(typeof(IList<int>)));
        }
    }
}
