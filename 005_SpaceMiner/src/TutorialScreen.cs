/*
 * Tutorial page in a blue popup that types out its word-wrapped message at one letter per 30 ms,
 * with a random lowercase letter at the typing point and a typing sound until the text is
 * complete. Paging is left to the owning TutorialSet: the first select finishes the text at once,
 * the next plays a click and asks the set for the next screen, and cancel ends the whole show.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class TutorialScreen : BlueDialog
    {
        private const double LetterDelay = 30;
        private string _message;
        private readonly StringBuilder _messageBuilder;
        private int _messageIndex;
        private Vector2 _messagePosition;
        private float _timeOnScreen;
        private bool _screenComplete;

        /// <summary>
        /// Starts one letter-delay negative, so the first letter appears only after 30 ms of
        /// accumulated time.
        /// </summary>
        private double _delay = -LetterDelay;
        private readonly TutorialSet _ownerSet;


        public TutorialScreen(string title, string message, TutorialSet owner)
            : base(title)
        {
            FadeBackground = 0.75f;
            _message = message;
            _messageBuilder = new StringBuilder(message.Length + 1);
            _ownerSet = owner;

            // Near-instant transitions by default; SetTransitionOn and SetTransitionOff stretch
            // them to half a second.
            TransitionOnTime = TimeSpan.Zero;
            TransitionOffTime = TimeSpan.FromMilliseconds(10);
        }

        public void SetTransitionOn()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public void SetTransitionOff()
        {
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-next");
            AddDisplayButton("B", "b-exit");
            base.LoadContent();

			// Leaves a 20 pixel margin on each side, matching the 20 pixel inset of the text
			// position.
			int width = InnerBounds.Width - 40;
            _message = WordWrapper.WrapText(Font, _message, width, Scale);
            _messagePosition = new Vector2(InnerBounds.X + 20, InnerBounds.Y + 20);
        }

        protected override void Update(GameTime gameTime)
        {
            if (ScreenState != ScreenState.Active)
                return;
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            _timeOnScreen += deltaTime;
            if (_messageIndex == _message.Length)
                return;
            // After a skip, the full text is shown in one step.
            if (_screenComplete && _messageIndex < _message.Length)
            {
                _messageIndex = _message.Length;
                _messageBuilder.Set(_message);
                return;
            }

            _delay += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Each pass reveals one letter per 30 ms of budget; e.g. at -14 with a 16 ms frame the
            // budget reaches 2, one letter is revealed and it drops back to -28.
            while (_delay > 0)
            {
                _delay -= LetterDelay;
                _messageIndex++;
            }
            _messageBuilder.Set(_message);
            if (_messageIndex < _messageBuilder.Length)
                _messageBuilder.Length = _messageIndex;
            if (_messageIndex < _message.Length)
            {
                // A random letter a to z stands at the typing point until the message is fully
                // revealed.
                _messageBuilder.Append((char)('a' + GlobalHelpers.GlobalRandom.Next(0, 26)));
            }
            else
            {
                _screenComplete = true;
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // Input is ignored for the first half second of active time, since _timeOnScreen only
            // grows while the screen is active.
            if (_timeOnScreen < 0.5f)
                return;
            base.HandleInput(gameTime, input);
            if (input.IsMouseButtonLeftClicked())
            {
                bool b;
                // A left click acts like select, on behalf of the controlling player or player one
                // if none is set.
                OnSelect(SMasterGame.Instance.ControllingPlayer ?? PlayerIndex.One, out b);
            }
        }


        protected override void OnCancel(PlayerIndex playerIndex)
        {
			_screenComplete = true;
        	AudioManager.PlaySound(SoundType.ButtonFilledItemClick_27Type);
            _ownerSet.FinishShow();
        }

        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            if (_screenComplete)
            {
            	AudioManager.PlaySound(SoundType.ButtonFilledItemClick_27Type);
                _ownerSet.NextScreen();
            }
            else
            {
                _screenComplete = true;
            }
            disabled = false;
            return true;
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(Font, _messageBuilder, _messagePosition, Scale, TextColor, TransitionAlpha);
            // No sound before any active time has passed.
            if (_timeOnScreen < 0.0001)
                return;
            if (_screenComplete)
            {
            	AudioManager.StopSound(SoundType.TerminalTyping_13Type);
            }
            else
            {
                AudioManager.PlaySound(SoundType.TerminalTyping_13Type);
            }
        }

    }
}
