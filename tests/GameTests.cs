/*
 * Drives the game through whole frames, touches, button taps and slider values, then reads back
 * ball and line positions, pings and panel visibility. It covers falling balls, drawn lines,
 * bounces, undo, the volume and frequency settings, the ball limit and closing. Each frame
 * advances the timers by 333333 ticks, so 30 frames are just under one second; the frame counts
 * below are chosen around that. Ball and line positions are screen pixels, with y growing
 * downwards.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace dropping.Tests
{
    public class GameTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts a fresh app, and the
        /// Application constructor drops the timers of the app before.
        /// </summary>
        public GameTests() => Phone.Start();

        [Fact]
        public void BallsDropEachIntervalFallAndLeaveAtTheBottom()
        {
            // 30 frames make 9999990 ticks, just short of a second, so no ball has dropped yet; it
            // appears on the 31st frame.
            Phone.Frames(30);
            Assert.Empty(Phone.Balls);

            Phone.Frames(1);
            Vector2 ball = Assert.Single(Phone.Balls);
            Assert.Equal(48, ball.X, 0.01);
            Assert.InRange(ball.Y, 10, 12);
            Assert.Equal(new Microsoft.Xna.Framework.Color(255, 255, 255, 255), Phone.Device.Sprites[0].Color);

            // Half a second later it has fallen about 12 m/s² × (0.5 s)² / 2 = 1.5 m.
            Phone.Frames(15);
            Assert.InRange(Assert.Single(Phone.Balls).Y, 150, 200);

            // By frame 62 the second ball has dropped while the first is still falling.
            Phone.Frames(16);
            Assert.Equal(2, Phone.Balls.Count);

            // After 13 more frames (75 in all) the first ball has left past the bottom, and only
            // the second remains, still high on the screen.
            Phone.Frames(13);
            Assert.InRange(Assert.Single(Phone.Balls).Y, 10, 300);
        }

        [Fact]
        public void DragDrawsALineThatStaysWhenLifted()
        {
            Phone.Touch(TouchLocationState.Pressed, 100, 300);
            Phone.Touch(TouchLocationState.Moved, 300, 400);
            Assert.Single(Phone.Lines);

            Phone.Touch(TouchLocationState.Released, 300, 400);
            var line = Assert.Single(Phone.Lines);
            // The sprite is centred on the midpoint of (100, 300) and (300, 400), which is (200,
            // 350). It is turned by atan2(100, 200), about 0.464 rad, and stretched to
            // sqrt(50000), about 223.6 px.
            Assert.Equal(new Vector2(200, 350), line.Position);
            Assert.Equal(Math.Atan2(100, 200), line.Rotation, 0.001);
            Assert.Equal(Math.Sqrt(200 * 200 + 100 * 100), line.Scale.X * line.Texture.Width, 0.1);
        }

        [Fact]
        public void TapsShortStrokesAndPressesOnTheButtonRowLeaveNoLine()
        {
            Phone.Touch(TouchLocationState.Pressed, 100, 300);
            Phone.Touch(TouchLocationState.Released, 100, 300);
            // A 10 by 10 stroke is only about 14 px long, which is too short to leave a line.
            Phone.DrawLine(100, 300, 110, 310);
            Assert.Empty(Phone.Lines);

            // A press at y 750 starts on the button row, so neither the drag up to 600 nor the
            // release draws anything.
            Phone.Touch(TouchLocationState.Pressed, 100, 750);
            Phone.Touch(TouchLocationState.Moved, 300, 600);
            Assert.Empty(Phone.Lines);
            Phone.Touch(TouchLocationState.Released, 300, 600);
            Assert.Empty(Phone.Lines);
        }

        [Fact]
        public void BallBouncesOffALineAndPingsHigherWhenFaster()
        {
            Phone.DrawLine(0, 300, 200, 300);
            Phone.Frames(52);

            // It meets the line at about sqrt(2 × 12 m/s² × 2.8 m) = 8.2 m/s.
            Play ping = Assert.Single(SoundEffect.Played);
            Assert.InRange(ping.Pitch, 0.55, 0.75);
            float y = Assert.Single(Phone.Balls).Y;
            // Just after the ping the ball is above the line at 300, and one frame later it is
            // higher still, so it is moving up.
            Assert.True(y < 290);
            Phone.Frames(1);
            Assert.True(Assert.Single(Phone.Balls).Y < y);
        }

        [Fact]
        public void BallsPassThroughOneAnother()
        {
            // The first ball comes to rest on a line just below the spawn point; the second,
            // dropped onto it, falls through to the line too.
            Phone.DrawLine(0, 40, 100, 40);
            Phone.Frames(85);

            Assert.Equal(2, Phone.Balls.Count);
            Assert.All(Phone.Balls, ball => Assert.InRange(ball.Y, 25, 31));
        }

        [Fact]
        public void NoMoreThanSeventeenBallsStay()
        {
            // The highest frequency makes balls drop quickly. The line across the whole width
            // keeps them on screen for 300 frames (10 s), so only the limit keeps the count at 17.
            Phone.Find<Slider>("FrequencySlider").Value = 10;
            Phone.DrawLine(0, 400, 480, 400);
            Phone.Frames(20 * 15);

            Assert.Equal(17, Phone.Balls.Count);
        }

        [Fact]
        public void UndoRemovesTheLastLineAndBallsFallThroughIt()
        {
            Phone.DrawLine(0, 500, 200, 500);
            Phone.DrawLine(0, 300, 200, 300);
            // Undo takes away the later line at 300, so the ball falls past 300 without a ping and
            // is still above the line at 500.
            Phone.Find<Button>("UndoButton").Tap();
            Phone.Frames(50);

            Assert.Equal(500, Assert.Single(Phone.Lines).Position.Y);
            Assert.Empty(SoundEffect.Played);
            Assert.True(Assert.Single(Phone.Balls).Y > 300);
        }

        [Fact]
        public void UndoWithNoLineDoesNothing()
        {
            Phone.Find<Button>("UndoButton").Tap();
            Phone.DrawLine(0, 300, 200, 300);
            Assert.Single(Phone.Lines);
        }

        [Fact]
        public void VolumeSliderSetsThePingVolume()
        {
            Phone.Find<Button>("VolumeButton").Tap();
            Assert.Equal(Visibility.Collapsed, Phone.Find<Grid>("buttonGrid").Visibility);
            Assert.Equal(Visibility.Visible, Phone.Find<Grid>("volumeGrid").Visibility);

            // A slider value of 3 comes out as a ping volume of 0.3.
            Phone.Find<Slider>("VolumeSlider").Value = 3;
            Phone.Find<Button>("VolumeOkButton").Tap();
            Assert.Equal(Visibility.Visible, Phone.Find<Grid>("buttonGrid").Visibility);
            Assert.Equal(Visibility.Collapsed, Phone.Find<Grid>("volumeGrid").Visibility);

            Phone.DrawLine(0, 300, 200, 300);
            Phone.Frames(52);
            Assert.Equal(0.3f, Assert.Single(SoundEffect.Played).Volume, 0.001f);
        }

        [Fact]
        public void FrequencySliderSetsTheSpawnInterval()
        {
            Phone.Find<Button>("FrequencyButton").Tap();
            Assert.Equal(Visibility.Visible, Phone.Find<Grid>("frequencyGrid").Visibility);

            // 0 gives 3 s.
            Phone.Find<Slider>("FrequencySlider").Value = 0;
            Phone.Find<Button>("FrequencyOkButton").Tap();
            Assert.Equal(Visibility.Visible, Phone.Find<Grid>("buttonGrid").Visibility);
            Assert.Equal(Visibility.Collapsed, Phone.Find<Grid>("frequencyGrid").Visibility);

            // 90 frames are 29999970 ticks, just under 3 s, so the ball only comes on the 91st
            // frame.
            Phone.Frames(90);
            Assert.Empty(Phone.Balls);
            Phone.Frames(1);
            Assert.Single(Phone.Balls);
        }

        [Fact]
        public void BackStopsTheGameAndTurnsSharingOff()
        {
            Phone.Frames(10);
            // Going back leaves the page and closes the app. The 60 frames after it (2 s) draw no
            // balls, and the device has left sharing mode.
            Phone.App.RootFrame.GoBack();
            Phone.Frames(60);

            Assert.Empty(Phone.Balls);
            Assert.False(Phone.Device.SharingMode);
        }
    }
}
