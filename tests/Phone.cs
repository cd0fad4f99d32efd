/*
 * Drives the game in tests as a phone would. Start builds the app and shows the game page, and it
 * must run before Find, because Page is set there. Touch and Frames then feed input and step the
 * game timer one frame at a time. The sprite lists read back what the device drew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using dropping;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

// The stand-ins hold static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dropping.Tests
{
    // Plays the phone's part, as the host example does.
    static class Phone
    {
        public static App App;
        public static GamePage Page;

        public static void Start()
        {
            SoundEffect.MasterVolume = 1;
            // Empties the records left by an earlier test, so each test starts with no sounds and
            // no queued touches.
            SoundEffect.Played.Clear();
            TouchPanel.Next.Clear();
            App = new App();
            App.RootFrame.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
            Page = (GamePage)App.RootFrame.Content;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                GameTimer.RunFrame();
        }

        public static void Touch(TouchLocationState state, float x, float y)
        {
            // Every touch uses id 0, so only one finger is ever down. It is queued for the frame
            // run next.
            TouchPanel.Next.Add(new TouchLocation(0, state, new Vector2(x, y)));
            GameTimer.RunFrame();
        }

        public static void DrawLine(float x1, float y1, float x2, float y2)
        {
            // A line is a press, a move and a release, so it takes three frames.
            Touch(TouchLocationState.Pressed, x1, y1);
            Touch(TouchLocationState.Moved, x2, y2);
            Touch(TouchLocationState.Released, x2, y2);
        }

        public static T Find<T>(string name) => (T)Page.FindName(name);

        public static GraphicsDevice Device => SharedGraphicsDeviceManager.Current.GraphicsDevice;

        /// <summary>
        /// Lines are the drawn sprites whose texture is named "square".
        /// </summary>
        public static List<Sprite> Lines => Device.Sprites.Where(s => s.Texture.Name == "square").ToList();

        // Each ball's centre on the screen.
        public static List<Vector2> Balls => Device.Sprites.Where(s => s.Texture.Name == "circle")
            .Select(s => s.Position + new Vector2(s.Texture.Width, s.Texture.Height) / 2).ToList();
    }
}
