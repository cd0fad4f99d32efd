// Plays the phone's part: creates the app, shows its start page, then turns each typed line into
// frames, touches, taps or slides and prints what the screen shows and the pings played.
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using dropping;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

// Makes float.Parse and the printed numbers use a dot as the decimal mark, whatever the machine's
// culture is.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
var app = new App();
app.RootFrame.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
// Navigate has created the page named by the XAML's Class attribute and made it the frame's
// content, so this cast gets the game page.
var page = (GamePage)app.RootFrame.Content;
string line;
while ((line = Console.ReadLine()) != null)
{
    // An empty or blank line gives no words, so word[0] throws IndexOutOfRangeException and the
    // usage text is printed.
    string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (word[0])
        {
            case "frames":
                // A count of zero or less runs no frames, but the screen is still printed.
                for (int i = int.Parse(word[1]); i > 0; i--)
                    GameTimer.RunFrame();
                break;
            case "down":
            case "move":
            case "up":
                // Each touch is queued for the next frame with id 0 and is followed by exactly one
                // frame, so the game reads it once through TouchPanel.GetState.
                var state = word[0] == "down" ? TouchLocationState.Pressed : word[0] == "move" ? TouchLocationState.Moved : TouchLocationState.Released;
                TouchPanel.Next.Add(new TouchLocation(0, state, new Vector2(float.Parse(word[1]), float.Parse(word[2]))));
                GameTimer.RunFrame();
                break;
            case "tap":
                (page.FindName(word[1]) as Button ?? throw new FormatException()).Tap();
                break;
            case "slide":
                (page.FindName(word[1]) as Slider ?? throw new FormatException()).Value = double.Parse(word[2]);
                break;
            case "back":
                app.RootFrame.GoBack();
                break;
            default:
                throw new FormatException();
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("usage: frames N | down X Y | move X Y | up X Y | tap NAME | slide NAME V | back");
        continue;
    }

    // This runs after every command, including tap and slide, which run no frame; those show the
    // sprites of the last frame drawn.
    GraphicsDevice device = SharedGraphicsDeviceManager.Current.GraphicsDevice;
    Color clear = device.ClearColor;
    Console.WriteLine($"clear {clear.R},{clear.G},{clear.B}, sharing {(device.SharingMode ? "on" : "off")}");
    foreach (Sprite s in device.Sprites)
    {
        // The texture's middle lies (size / 2 − Origin) × Scale from Position. For example, a 20 ×
        // 20 texture drawn at (40, 5) with origin (0, 0) and scale 1 is centred at (50, 15).
        Vector2 centre = s.Position + (new Vector2(s.Texture.Width, s.Texture.Height) / 2 - s.Origin) * s.Scale;
        if (s.Texture.Name == "circle")
            Console.WriteLine($"  ball at {centre.X:0},{centre.Y:0}");
        else if (s.Texture.Name == "square")
            Console.WriteLine($"  line at {centre.X:0},{centre.Y:0}, angle {s.Rotation * 180 / Math.PI:0} deg, length {s.Scale.X * s.Texture.Width:0}");
    }
    foreach (Play play in SoundEffect.Played)
        Console.WriteLine($"  ping, pitch {play.Pitch:0.00}, volume {play.Volume:0.0}");
    // Clearing the list prints each ping once, after the command whose frames played it.
    SoundEffect.Played.Clear();
    Console.WriteLine("  showing " + string.Join(", ", new[] { "buttonGrid", "volumeGrid", "frequencyGrid" }
        .Where(name => ((UIElement)page.FindName(name)).Visibility == Visibility.Visible)));
}
