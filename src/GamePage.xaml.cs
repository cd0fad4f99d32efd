using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using System.Windows.Resources;
using FarseerPhysics.Dynamics.Contacts;

namespace dropping
{
    public partial class GamePage : PhoneApplicationPage
    {
        // Content manager for loading and unloading content.
        private ContentManager contentManager;

        // Timer for managing the game loop.
        private GameTimer timer;

        // SpriteBatch and renderer for drawing the screen.
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Draws the page's Silverlight elements into a texture that OnDraw blends over the scene;
        /// it stays null until the first LayoutUpdated.
        /// </summary>
        private UIElementRenderer silverlightRenderer;

        // Textures for drawing a circle and square.
        private Texture2D circleTex, squareTex;

        // Colors for drawing the background and tinting the foreground.
        private Color backgroundColor, foregroundColor;

        // Sounds to be played at collisions.
        private SoundEffect pingSound;

        // World for physics calculations and the list of bodies it contains.
        private World world;
        /// <summary>
        /// Live dynamic balls, oldest first; createBall evicts index 0 once the list grows past 16.
        /// </summary>
        private List<Body> balls;
        /// <summary>
        /// Finished edges in drawing order, so undo removes the most recent; while a finger is down
        /// it also holds the edge being dragged.
        /// </summary>
        private List<Body> edges;
        /// <summary>
        /// Total game time of the last spawn, compared against ballSpawnTime each update.
        /// </summary>
        private TimeSpan lastBallSpawnTime = TimeSpan.Zero;
        /// <summary>
        /// Interval between spawns; the frequency slider maps 0..10 to 3.0..0.5 seconds.
        /// </summary>
        private TimeSpan ballSpawnTime;

        // Constructor.
        public GamePage()
        {
            // Load the XAML for this class.
            InitializeComponent();

            // Get the content manager from the application.
            contentManager = (Application.Current as App).Content;

            // Initialize lists.
            balls = new List<Body>();
            edges = new List<Body>();

            // Create initial time span for ball creation.
            ballSpawnTime = TimeSpan.FromSeconds(1);

            // Create the physics world with downward gravity.
            world = new World(12f * Vector2.UnitY);

            // Setup handler for LayoutUpdated event (used for obtaining the ActualHeight).
            LayoutUpdated += new EventHandler(GamePage_LayoutUpdated);

            // Create a timer for this page.
            timer = new GameTimer();
            // 333333 ticks is about 33.3 ms, roughly 30 updates per second, matching the 1/30 s
            // cap on the physics step.
            timer.UpdateInterval = TimeSpan.FromTicks(333333);
            timer.Update += OnUpdate;
            timer.Draw += OnDraw;
        }

        /// <summary>
        /// Runs on every layout pass, so the back buffer tracks the page size and the renderer is
        /// created once, on the first pass.
        /// </summary>
        private void GamePage_LayoutUpdated(object sender, EventArgs e)
        {
            // Init the preferred back buffer.
            if (ActualWidth > 0 && ActualHeight > 0)
            {
                // Skipped while the page reports zero size, before its first layout.
                SharedGraphicsDeviceManager.Current.PreferredBackBufferWidth = (int)ActualWidth;
                SharedGraphicsDeviceManager.Current.PreferredBackBufferHeight = (int)ActualHeight;
            }

            // This is needed because in the constructor the element will not have any sizes yet.
            if (silverlightRenderer == null)
            {
                // Fixed portrait size, not ActualWidth and ActualHeight, so later layout passes
                // never resize it.
                silverlightRenderer = new UIElementRenderer(this, 480, 800);
            }
        }

        // Run when the application is navigated to.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Enable sharing because the UIElementRenderer requires it.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(true);

            // Create the sprite batch.
            spriteBatch = new SpriteBatch(SharedGraphicsDeviceManager.Current.GraphicsDevice);

            // Load textures and sound effects.
            circleTex = contentManager.Load<Texture2D>("circle");
            // Used for edges, drawn with origin (2, 2) and an x scale based on length, so it is
            // assumed to be 4x4.
            squareTex = contentManager.Load<Texture2D>("square");
            // Every edge contact plays a new instance of this sound.
            pingSound = contentManager.Load<SoundEffect>("ping");

            // Create a background color from the phone theme.
            System.Windows.Media.Color themeColor = (System.Windows.Media.Color)(Application.Current.Resources["PhoneBackgroundColor"]);
            // Theme colors are Silverlight colors and must be converted to the XNA Color type
            // field by field.
            backgroundColor = new Color(themeColor.R, themeColor.G, themeColor.B, themeColor.A);

            // Create a foreground color from the phone theme.
            themeColor = (System.Windows.Media.Color)(Application.Current.Resources["PhoneForegroundColor"]);
            // Alpha is forced opaque so the tint never makes lines or balls see-through.
            foregroundColor = new Color(themeColor.R, themeColor.G, themeColor.B, 255);

            // Start the timer.
            timer.Start();

            // Continue processing the base class.
            base.OnNavigatedTo(e);
        }

        // Run when the application is navigated from.
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // Stop the timer.
            timer.Stop();

            // De-enable sharing because we don't need it anymore.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.SetSharingMode(false);

            // Continue processing the base class.
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Where the current stroke began; each drag move rebuilds the edge from here to the
        /// finger.
        /// </summary>
        private TouchLocation firstTouch;
        /// <summary>
        /// The edge being dragged; null when no stroke is in progress or the stroke began on the
        /// button row.
        /// </summary>
        private Body tempEdge;

        // Update routine for this page (~30 frames per second).
        private void OnUpdate(object sender, GameTimerEventArgs e)
        {
            // Get the current finger positions.
            TouchCollection tc = TouchPanel.GetState();

            // If the user is touching the screen...
            if (tc.Count > 0)
            {
                // Only the first finger draws; additional touches are ignored.
                TouchLocation tl = tc[0];

                if (tl.State == TouchLocationState.Pressed)
                {
                    // A press on the button row starts no stroke, so tapping buttons draws no
                    // lines. The placeholder body only marks a stroke as active and is disposed on
                    // the first move.
                    if (tl.Position.Y < 800 - buttonRow.ActualHeight)
                        tempEdge = new Body(world);
                    // Recorded even for presses on the button row, but unused there because
                    // tempEdge stays null.
                    firstTouch = tl;
                }
                else if (tl.State == TouchLocationState.Moved)
                {
                    if (tempEdge != null)
                    {
                        // Each move replaces the edge, so exactly one preview edge exists at a
                        // time and it is always the last entry in edges.
                        edges.Remove(tempEdge);
                        tempEdge.Dispose();
                        tempEdge = createEdge(firstTouch.Position, tl.Position);
                        edges.Add(tempEdge);
                    }
                }
                else if (tl.State == TouchLocationState.Released)
                {
                    if (tempEdge != null)
                    {
                        // The preview is always thrown away; a permanent copy is added only if the
                        // stroke is longer than 16 pixels, so taps leave no tiny edges.
                        edges.Remove(tempEdge);
                        tempEdge.Dispose();
                        if (Vector2.Distance(tl.Position, firstTouch.Position) > 16)
                            edges.Add(createEdge(firstTouch.Position, tl.Position));
                    }
                    // Ends the stroke whether or not an edge was kept.
                    tempEdge = null;
                }
            }

            // Go through the body list and remove any that are off screen.
            for (int i = 0; i < balls.Count; i++)
            {
                // The bounds are in physics units (screen pixels / 100): 4.8 x 8 for 480 x 800,
                // with 0.1 slack so a ball leaves the view before removal.
                Body b = balls[i];
                // There is no check against the top, so balls thrown upward stay alive.
                if (b.Position.Y > 8f + 0.1f || b.Position.X < 0 - 0.1f || b.Position.X > 4.8f + 0.1f)
                {
                    // Disposing removes the body from the world; i-- keeps the loop from skipping
                    // the next element after removal.
                    b.Dispose();
                    balls.Remove(b);
                    i--;
                }
            }

            // Spawn a new ball when needed.
            if (e.TotalTime - lastBallSpawnTime > ballSpawnTime)
            {
                // Pixel coordinates; createBall divides by 100, so this spawns at (0.48, 0.1) in
                // world units.
                createBall(new Vector2(48f, 10f));
                // Spawns at most one ball per update, even if several intervals passed during a
                // stall.
                lastBallSpawnTime = e.TotalTime;
            }

            // Step the physics engine.
            world.Step(Math.Min((float)e.ElapsedTime.TotalMilliseconds * 0.001f, 1f / 30f));
        }

        // Draw routine for this page (~30 frames per second).
        private void OnDraw(object sender, GameTimerEventArgs e)
        {
            // Clear the screen.
            SharedGraphicsDeviceManager.Current.GraphicsDevice.Clear(backgroundColor);

            // Render the UI with the UIElementRenderer.
            // Very important to call this, as it performs a render pass to the renderer's target.
            silverlightRenderer.Render();

            // Begin drawing with the sprite batch.
            spriteBatch.Begin();

            // Draw all edge objects.
            // Remember farseer drawing is done with the center of square at (0, 0).
            // The position vector refers to the shapes center world position.
            // So we are sending in the position vector directly, but the texture will need
            // offsetting so its center lands at the position vector.
            // We will do this by sending in the texture dimensions but halfed as the texture
            // origin, thusly moving it by 50% of its dimensions.
            // The rotation will be in radians and done about that texture origin.
            // 
            // Other options are possible if we have a convention for which to draw with.
            // For example if you use the top left corner of the square texture then
            // remove the texture origin and send position as the Body.Position subtracted
            // by HALF the texture dimensions. Same end result, two ways to look at it.

            foreach (Body b in edges)
                spriteBatch.Draw(squareTex, b.Position * 100f, null, foregroundColor,
                    b.Rotation, new Vector2(2f, 2f), new Vector2((float)b.UserData * 25f, 1f),
                    SpriteEffects.None, 0);

            // Draw all balls.
            foreach (Body b in balls)
                spriteBatch.Draw(circleTex, b.Position * 100f - new Vector2(circleTex.Width / 2, circleTex.Height / 2), foregroundColor);

            // (Possibly) draw the menu area.
            spriteBatch.Draw(silverlightRenderer.Texture, Vector2.Zero, Color.White);

            // End drawing.
            spriteBatch.End();
        }

        /// <summary>
        /// Points are in screen pixels. The result is a static, frictionless, bouncy segment
        /// centered on the midpoint and rotated to the stroke angle, with its length in UserData
        /// for drawing. Example: (100, 100) to (400, 500) gives length 5.0, center (2.5, 3.0) and
        /// angle atan2(400, 300) ≈ 0.927 rad.
        /// </summary>
        private Body createEdge(Vector2 p1, Vector2 p2)
        {
            // Determine edge physical properties in screen space.
            float length = Vector2.Distance(p1, p2) / 100f;
            Vector2 pos = Vector2.Lerp(p1, p2, 0.5f) / 100f;
            float angle = (float)Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);

            // Create edge in box2d world space.
            EdgeShape es = new EdgeShape(new Vector2(-length / 2f, 0), new Vector2(length / 2f, 0));
            Body edgeBody = BodyFactory.CreateBody(world);
            edgeBody.CreateFixture(es);
            edgeBody.Restitution = 0.9f;
            edgeBody.Friction = 0;
            edgeBody.IsStatic = true;
            edgeBody.Rotation = angle;
            edgeBody.Position = pos;
            // Stored as a boxed float; OnDraw unboxes it to scale the texture, so it must stay a
            // float.
            edgeBody.UserData = length;
            // Only edges raise the ping; balls hitting balls are handled separately.
            edgeBody.OnCollision += edgeBody_OnCollision;
            return edgeBody;
        }

        /// <summary>
        /// pos is in pixels. Radius 0.1 with density 0.1 gives a 20-pixel ball on screen.
        /// </summary>
        private void createBall(Vector2 pos)
        {
            // Create ball in box2d world space.
            Body ball = BodyFactory.CreateCircle(world, 0.1f, 0.1f);
            // Converts pixels to world units at 100 pixels per unit, the scale OnDraw reverses.
            ball.Position = new Vector2(pos.X / 100f, pos.Y / 100f);
            ball.BodyType = BodyType.Dynamic;
            ball.OnCollision += ballBody_OnCollision;
            ball.SleepingAllowed = true;

            // Only allow a certain amount of balls.
            if (balls.Count > 16)
            {
                // With 17 already present, the oldest is removed before adding, capping the list
                // at 17.
                balls[0].Dispose();
                balls.RemoveAt(0);
            }

            balls.Add(ball);
        }

        /// <summary>
        /// Returning false cancels the contact, so balls pass through one another and collide only
        /// with edges.
        /// </summary>
        private bool ballBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Contains is a linear search, acceptable at 17 balls or fewer.
            if (balls.Contains(fixtureB.Body))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Pitch tracks the speed of the other body: 0 m/s gives -1 (an octave down), 5 m/s gives
        /// 0, and 10 m/s or faster is clamped to +1.
        /// </summary>
        private bool edgeBody_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // A fresh instance per contact lets pings overlap; play fails once the platform's
            // voice limit is hit.
            SoundEffectInstance sei = pingSound.CreateInstance();

            // Only the upper end needs clamping, because a length is never negative, so pitch
            // never falls below -1.
            float pitch = (fixtureB.Body.LinearVelocity.Length() / 5f) - 1f;

            if (pitch > 1f)
                pitch = 1f;

            sei.Pitch = pitch;

            try
            {
                // Attempt to play the sound but don't crash the app if too many are playing.
                sei.Play();
            }
            catch (Exception) { }
            // Returning true keeps the contact, so the ball still bounces.
            return true;
        }

        /// <summary>
        /// Removes the most recently finished edge; with no edges it does nothing.
        /// </summary>
        private void UndoButton_Click(object sender, RoutedEventArgs e)
        {
            if (edges.Count > 0)
            {
                // Disposing takes the body out of the physics world as well as the list.
                edges.Last().Dispose();
                edges.RemoveAt(edges.Count - 1);
            }
        }

        private void VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            buttonGrid.Visibility = Visibility.Collapsed;
            volumeGrid.Visibility = Visibility.Visible;
        }

        private void FrequencyButton_Click(object sender, RoutedEventArgs e)
        {
            buttonGrid.Visibility = Visibility.Collapsed;
            frequencyGrid.Visibility = Visibility.Visible;
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider runs 0..10, mapped to MasterVolume's 0..1 range.
            SoundEffect.MasterVolume = (float)e.NewValue / 10;
        }

        private void FrequencySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Higher slider values spawn faster: 0 gives 3.0 s, 10 gives 0.5 s.
            ballSpawnTime = TimeSpan.FromSeconds((10 - e.NewValue) * 0.25 + 0.5);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            volumeGrid.Visibility = Visibility.Collapsed;
            frequencyGrid.Visibility = Visibility.Collapsed;
            buttonGrid.Visibility = Visibility.Visible;
        }
    }
}
