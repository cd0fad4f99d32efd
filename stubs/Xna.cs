// Stand-in for XNA Framework 4.0 on Windows Phone 7.1: no renderer, speaker or touch screen. The
// device keeps the clear colour and the sprites of the last frame, sounds keep each play, the
// host feeds the touches and runs the started timers one frame at a time. Vector2 is .NET's own.
global using Vector2 = System.Numerics.Vector2;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public record struct Color(byte R, byte G, byte B, byte A)
    {
        public static Color White => new Color(255, 255, 255, 255);
    }

    public struct Rectangle
    {
    }

    public class GameTimerEventArgs : EventArgs
    {
        public TimeSpan TotalTime { get; internal set; }
        public TimeSpan ElapsedTime { get; internal set; }
    }

    public class GameTimer
    {
        public static readonly List<GameTimer> Running = new List<GameTimer>();

        private TimeSpan totalTime;

        public TimeSpan UpdateInterval { get; set; } = TimeSpan.FromTicks(333333);
        public event EventHandler<GameTimerEventArgs> Update;
        public event EventHandler<GameTimerEventArgs> Draw;
        public event EventHandler FrameAction;

        public void Start()
        {
            if (!Running.Contains(this))
                Running.Add(this);
        }

        public void Stop() => Running.Remove(this);

        // One frame of every started timer, each one update interval on.
        public static void RunFrame()
        {
            foreach (GameTimer timer in Running.ToArray())
            {
                timer.totalTime += timer.UpdateInterval;
                var e = new GameTimerEventArgs { TotalTime = timer.totalTime, ElapsedTime = timer.UpdateInterval };
                timer.FrameAction?.Invoke(timer, e);
                timer.Update?.Invoke(timer, e);
                timer.Draw?.Invoke(timer, e);
            }
        }
    }

    public static class FrameworkDispatcher
    {
        // No audio or media queue here to pump.
        public static void Update()
        {
        }
    }

    public class SharedGraphicsDeviceManager : IGraphicsDeviceService
    {
        public SharedGraphicsDeviceManager() => Current = this;

        public static SharedGraphicsDeviceManager Current { get; private set; }
        public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice();
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteEffects { None }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public record Sprite(Texture2D Texture, Vector2 Position, float Rotation, Vector2 Origin, Vector2 Scale, Color Color);

    public class GraphicsDevice
    {
        public Color ClearColor { get; private set; }
        public bool SharingMode { get; private set; }
        // What was drawn since the last Clear.
        public List<Sprite> Sprites { get; private set; } = new List<Sprite>();

        public void Clear(Color color)
        {
            ClearColor = color;
            Sprites = new List<Sprite>();
        }

        public void SetSharingMode(bool enabled) => SharingMode = enabled;
    }

    public class Texture2D
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
        }

        public string Name { get; set; }
        public int Width { get; }
        public int Height { get; }
    }

    public class SpriteBatch
    {
        private readonly GraphicsDevice device;

        public SpriteBatch(GraphicsDevice graphicsDevice) => device = graphicsDevice;

        public void Begin()
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            device.Sprites.Add(new Sprite(texture, position, 0, Vector2.Zero, Vector2.One, color));
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            device.Sprites.Add(new Sprite(texture, position, rotation, origin, scale, color));
        }

        public void End()
        {
        }
    }

    // Would draw the element's Silverlight UI into Texture; here the UI stays in its elements.
    public class UIElementRenderer
    {
        public UIElementRenderer(UIElement rootElement, int textureWidth, int textureHeight)
        {
            Texture = new Texture2D(SharedGraphicsDeviceManager.Current.GraphicsDevice, textureWidth, textureHeight);
        }

        public Texture2D Texture { get; }

        public void Render()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; }
        public string RootDirectory { get; set; }

        // Reads the asset's file under the root: a PNG for a texture, a WAV for a sound.
        public T Load<T>(string assetName)
        {
            var device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
            byte[] data = File.ReadAllBytes(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, RootDirectory), assetName + ".*")[0]);
            if (typeof(T) == typeof(Texture2D))
                return (T)(object)new Texture2D(device, BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)),
                    BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20))) { Name = assetName };
            return (T)(object)new Audio.SoundEffect();
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public record Play(float Pitch, float Volume);

    public class SoundEffect
    {
        public static float MasterVolume { get; set; } = 1;
        // Each play, with its pitch and the master volume of that moment.
        public static List<Play> Played { get; } = new List<Play>();

        public SoundEffectInstance CreateInstance() => new SoundEffectInstance();
    }

    public class SoundEffectInstance
    {
        public float Pitch { get; set; }

        public void Play() => SoundEffect.Played.Add(new Audio.Play(Pitch, SoundEffect.MasterVolume));
    }
}

namespace Microsoft.Xna.Framework.Input.Touch
{
    public enum TouchLocationState { Invalid, Released, Pressed, Moved }

    public record struct TouchLocation(int Id, TouchLocationState State, Vector2 Position);

    public class TouchCollection : List<TouchLocation>
    {
    }

    public static class TouchPanel
    {
        // The touches of the next frame, fed by the host; each is read once.
        public static TouchCollection Next { get; set; } = new TouchCollection();

        public static TouchCollection GetState()
        {
            TouchCollection state = Next;
            Next = new TouchCollection();
            return state;
        }
    }
}

// Named by the game's usings; it uses none of their types.
namespace Microsoft.Xna.Framework.Input { }
namespace Microsoft.Xna.Framework.Media { }
