/*
 * Exercises the screen stack and keyboard input on their own, with no game running. A
 * ScreenManager is built over an InputState with no game, and `Frame` is fed to each update. One
 * test checks which screen gets input. One checks when an exiting screen is dropped. One drives a
 * dialog with key presses. One counts when a held key reads as new, held or repeated.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Xunit;

namespace SpaceMiner.Tests
{
    public class UiTests
    {
        /// <summary>
        /// Each update reports 50 ms elapsed. The transition and repeat timings below are counted
        /// in these 50 ms steps.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(50));

        /// <summary>
        /// Counts its HandleInput calls, so a test can see which screens the manager passed input
        /// to on each update.
        /// </summary>
        class CountingScreen : GameScreen
        {
            public int Inputs;
            public override void HandleInput(GameTime gameTime, InputState input) { Inputs++; }
        }

        /// <summary>
        /// Records the text of each clicked button in order, so the test can check both which
        /// button the keys selected and the order of the clicks.
        /// </summary>
        class TwoButtons : ButtonDialog
        {
            public readonly List<string> Clicked = new List<string>();
            public TwoButtons() : base("TEST") { AddButton("First"); AddButton("Second"); }
            public override void HandleClick(Button button) { Clicked.Add(button.Text); }
        }

        /// <summary>One frame with the keys down, then one with none, through the screen stack.</summary>
        static void Press(ScreenManager manager, InputState input, params Keys[] keys)
        {
            input.Update(Frame, new KeyboardState(keys), new MouseState());
            manager.Update(Frame, false);
            // The keys-up frame matters: without it, the next Press of the same key would read as
            // held rather than new.
            input.Update(Frame, new KeyboardState(), new MouseState());
            manager.Update(Frame, false);
        }

        [Fact]
        public void OnlyTheTopScreenGetsInputAndAnExitingScreenLeavesAfterItsTransition()
        {
            var manager = new ScreenManager(null, new InputState());
            var bottom = new CountingScreen();
            var top = new CountingScreen { TransitionOffTime = TimeSpan.FromMilliseconds(100) };
            manager.AddScreen(bottom, PlayerIndex.One);
            manager.AddScreen(top, PlayerIndex.One);
            manager.Update(Frame, false);
            Assert.Equal(0, bottom.Inputs);
            Assert.Equal(1, top.Inputs);

            top.ExitScreen();
            // The 100 ms off-transition outlasts one 50 ms frame, so the screen is still on the
            // stack after the first update and gone after the second.
            manager.Update(Frame, false);
            Assert.Contains(top, manager.GetScreens());
            manager.Update(Frame, false);
            Assert.DoesNotContain(top, manager.GetScreens());
            // The bottom screen got input on both later updates while the top one got none, so an
            // exiting screen no longer takes input.
            Assert.Equal(1, top.Inputs);
            Assert.Equal(2, bottom.Inputs);
        }

        [Fact]
        public void AButtonDialogMovesWithUpAndDownAndClicksOnSelect()
        {
            var input = new InputState();
            var manager = new ScreenManager(null, input);
            var dialog = new TwoButtons();
            manager.AddScreen(dialog, PlayerIndex.One);
            // Down moves the selection from "First" to "Second" and Enter clicks it; Up then moves
            // back to "First".
            Press(manager, input, Keys.Down);
            Press(manager, input, Keys.Enter);
            Press(manager, input, Keys.Up);
            Press(manager, input, Keys.Enter);
            Assert.Equal(new[] { "Second", "First" }, dialog.Clicked);
        }

        [Fact]
        public void AKeyIsNewOnceThenHeldAndMenuMovesRepeatAfterADelay()
        {
            var input = new InputState();
            var presses = 0;
            for (var i = 0; i < 10; i++)
            {
                input.Update(Frame, new KeyboardState(Keys.Down), new MouseState());
                // Only the first of the ten 50 ms frames with Down held counts as a new press;
                // every frame reports the key as down.
                Assert.Equal(i == 0, input.IsNewKeyPress(Keys.Down, PlayerIndex.One));
                Assert.True(input.IsKeyDown(Keys.Down, PlayerIndex.One));
                if (input.IsMenuDownHeld(null))
                    presses++;
            }
            // The press, then one repeat once 400 ms have passed (at 450 to 500 ms).
            Assert.Equal(2, presses);
        }
    }
}
