/*
 * Draws the HUD vitals panel, which owns a health, an oxygen and a battery meter and passes load,
 * update and draw calls to each. Each meter keeps a target Value and an eased displayed value, and
 * tints itself by how low the target is. The health meter also drives an animated trace that
 * triggers controller vibration and a warning cue. Textures shared by all meters are static and
 * must be loaded through VitalsMeter.Load before any meter's own LoadContent. The oxygen and
 * battery meters read the player's tanks and batteries on every draw and add a small gauge for
 * each extra item.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Items;
using static SpaceMiner.Screens.Hud.HudEffects;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;

namespace SpaceMiner
{
    public class VitalsItem : HudItem
	{
		protected Texture2D _background;

		protected VitalsMeter _healthMeter;
		protected VitalsMeter _oxygenMeter;
		protected VitalsMeter _batteryMeter;
		    
		private Texture2D _flashOn;
		private Texture2D _flashOff;

        private Texture2D _oxyText;

		public VitalsItem()
		{
			OffWhenFocusLost = true;
		}

		/// <summary>
		/// These pass through to the meters' target values, and the meters are null until
		/// LoadContent runs, so they must not be used before then.
		/// </summary>
		public float Health { get { return _healthMeter.Value; } set { _healthMeter.Value = value; } }
		public float Oxygen { get { return _oxygenMeter.Value; } set { _oxygenMeter.Value = value; } }
		public float Battery { get { return _batteryMeter.Value; } set { _batteryMeter.Value = value; } }

		public override void LoadContent(ContentManager contentManager, SpriteFont font)
		{
			//Load background images
			_background = contentManager.Load("Health_Battery_O2_Window");
            
		    // Must run before the meters' LoadContent, which reads the static background width
		    // loaded here.
		    VitalsMeter.Load(contentManager, font);

			//Load the vitals meters
			_healthMeter = new HealthMeter();
            _healthMeter.LoadContent(contentManager, font);

			_oxygenMeter = new OxygenMeter();
			_oxygenMeter.LoadContent(contentManager, font);

			_batteryMeter = new BatteryMeter();
			_batteryMeter.LoadContent(contentManager, font);

			//Load flashlight toggle images
			_flashOn = contentManager.Load("Flashlight_active");
			_flashOff = contentManager.Load("Flashlight_inactive");

		    _oxyText = contentManager.Load("Oxygen_Text");

            // The panel takes the size of its background texture, and the meters are then placed
            // at fixed pixel positions.
            Width = _background.Width;
            Height = _background.Height;

		    var totalHeight = _healthMeter.Height + _oxygenMeter.Height + _batteryMeter.Height;
		    var gap = (Height - totalHeight)/4f;

            _healthMeter.Position = new Vector2(540, 50);
            _oxygenMeter.Position = new Vector2(177, 30);
            _batteryMeter.Position = new Vector2(800, 30);
		}

		public override void Update(GameTime gameTime)
		{
            _healthMeter.Update(gameTime);
		    _batteryMeter.Update(gameTime);
		    _oxygenMeter.Update(gameTime);
		}

		/// <summary>
		/// Each meter gets the panel position before it draws. Only the health meter uses the base
		/// GetColor, so it alone sets the world's noise post-process flag during this pass.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
		{
            _healthMeter.ParentPosition = Position;
            _healthMeter.Draw(spriteBatch, gameTime);

            _oxygenMeter.ParentPosition = Position;
            _oxygenMeter.Draw(spriteBatch, gameTime);

            _batteryMeter.ParentPosition = Position;
            _batteryMeter.Draw(spriteBatch, gameTime);
		}
	}

    //This is used to display the vitals item
    public abstract class VitalsMeter : HudItem
    {
        //The speed at which the meter approaches its destination value
        private const int MeterSpeed = 300;

        //Texture to for the background of the health bar
        private static Texture2D _background;

        //Textures for the sides of the health bar
        private static Texture2D _left;
        private static Texture2D _middle;
        private static Texture2D _right;

        //Texture for the glow of the hte health bar
        private static Texture2D _glow;

        protected static Texture2D _meterBar;
        protected static Texture2D _meterGlow;
        protected static Texture2D _healthBar;
        protected static Texture2D _oxyText;
        protected static Texture2D _batText;
        protected static Texture2D _squareTex;

        //Text on the digital meter
        private SpriteFont _font;

        //The amount of text space the digital meter has
        private static float _textSpace;

        //The width of the middle of the vitals meter
        private static int _width;

        //The vertical offset of the vitals meter to align is vertically
        private static int _offset;

        private readonly string _iconFilename;
        protected Texture2D _icon;

        /// <summary>
        /// The displayed value, which eases toward Value in Update. GetColor compares the two to
        /// detect a drop.
        /// </summary>
        protected float _currentValue;

        //The color the meter was drawn with last
        protected Color _oldColor;

        /// <summary>
        /// Phase of the animated trace. Draw advances it and wraps it once it passes 3.
        /// </summary>
        protected float _tracePos = 0;

        /// <summary>
        /// Remaining weaker vibration pulses. GetColor sets it to 5 on a drop, and Draw spends one
        /// on each trace wrap.
        /// </summary>
        protected int vibrateCount = 0;

        public Vector2 ParentPosition { get; set; }
        /// <summary>
        /// Colour shown while the value is falling. Only HealthMeter sets it, and the base GetColor
        /// reads its Value directly, so any subclass that uses the base GetColor must assign it.
        /// </summary>
        protected Color? DecreaseColor { get; set; }

        public static void Load(ContentManager contentManager, SpriteFont font)
        {
            //Load sprite and font
            _background = contentManager.Load("HealthBarColor");
            _left = contentManager.Load("vitals-meter-level-left");
            _middle = contentManager.Load("vitals-meter-level-middle");
            _right = contentManager.Load("vitals-meter-level-right");
            _glow = contentManager.Load("vitals-meter-level-glow");
            _meterBar = contentManager.Load("Individual_Meter_Frame");
            _meterGlow = contentManager.Load("Individual_Meter_Fill");
            _healthBar = contentManager.Load("ekg");
            _oxyText = contentManager.Load("Oxygen_Text");
            _batText = contentManager.Load("Battery_Text");
            _squareTex = contentManager.Load("square");
            
            //Set the alignment variables
            _offset = (_background.Height - _left.Height) / 2;
            // Example: a 40-pixel-high background with a 30-pixel-high left cap gives an offset of
            // 5, and the middle width is what is left after both caps and that offset on each
            // side.
            _width = _background.Width - _left.Width - _right.Width - _offset * 2;
            _textSpace = font.MeasureString("100%").X;
        }

        protected StringBuilder Text = new StringBuilder();

        protected VitalsMeter(string icon)
        {
            _iconFilename = icon;
            // The target starts at 100 while the eased value starts at 0, so a new meter rises
            // from empty over its first updates.
            Value = 100;
            _oldColor = Color.White;
            OffWhenFocusLost = true;
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _icon = contentManager.Load(_iconFilename);

            _font = font;

            //Adjust to middle width
            Width = _background.Width;
            // Width comes from the shared background, so Load must have run first, while height
            // comes from this meter's own icon.
            Height = _icon.Height;
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The colour then moves 7% of the way from last frame's colour toward this target on
            // each frame, so a sudden change fades in over several frames.
            var color = GetColor(gameTime);

            //Set the color to a lerp between the two to create a smooth effect.
            color = Color.Lerp(_oldColor, color, ((float)0.07));

            //Store the last color in a variable
            _oldColor = color;

            //Advance the trace of the meter
            _tracePos += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.5f * ((float)(3 - 2 * Math.Pow(Value / 100,3)));
            // The trace speed is 0.5 * (3 - 2 * (Value/100)^3) units per second: 0.5 at Value 100
            // and 1.5 at Value 0, so the trace runs faster as the value falls.
            if (_tracePos > 3)
            {
                if (vibrateCount > 0)
                {
                    vibrateCount--;
                    // Strength is 1 - Value/30, clamped to 0..1: Value 15 gives 0.5, and any value
                    // of 30 or more gives 0.
                    Player.PlayerOne.vibrate.Enqueue(MathHelper.Clamp(1 - (Value / 30), 0, 1), .5f);
                }

                if (Value < 35)
                {
                    // Below 35 a warning cue plays once per wrap, with both pitch and volume set
                    // to the raw value.
                    var cue = AudioManager.PlayCue(SoundType.ScannerPositive, null, true);
                    cue.SetVariable("Pitch", Value);
                    cue.SetVariable("Volume", Value);
                }

                // Subtracting 1 instead of resetting keeps the leftover progress, so after the
                // first pass the trace cycles between 2 and 3.
                _tracePos--;
            }

            //Draw the icon next to the meter
            spriteBatch.Draw(_icon, Position + new Vector2(-3, -26), Color.Black);
            // The icon is drawn first in black one pixel down and right, then in colour, to give a
            // drop shadow, and the number below uses the same pairing.
            spriteBatch.Draw(_icon, Position + new Vector2(-4, -27), color);

            // The same builder is cleared and refilled on each frame with the value truncated to
            // an integer.
            Text.Length = 0;
            Text.AppendNumber((int)Value);

            spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(21, -32), Color.Black);
            spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(20, -33), color);

            Matrix matrix = Matrix.Identity;
            // Y is measured up from the bottom of the viewport, and the matrix scales by the trace
            // texture size, widened by 20, before translating.
            var yPos = new Vector3(Position.X-6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _healthBar.Height - Position.Y, 0);
            matrix = Matrix.CreateScale(_healthBar.Width + 20, _healthBar.Height, 1) * Matrix.CreateTranslation(yPos);

            EffectsHelper.RenderTrace(_healthBar, matrix, _tracePos, color, gameTime);
        }

        protected virtual Color GetColor(GameTime gameTime)
        {
            // A Value below the eased value means the target has just dropped and the display is
            // still catching up.
            if (Value < _currentValue)
            {
                GameWorld.GAMEWORLD.doNoisePostProcess = true;

                // Starts one full-strength half-second vibration and arms five weaker pulses for
                // Draw, unless pulses are still pending.
                if (vibrateCount <= 0)
                {
                    Player.PlayerOne.vibrate.Enqueue(1, .5f);
                    vibrateCount = 5;
                }

                return DecreaseColor.Value;
            }
            // Any frame without a drop turns the noise post-process off again.
            GameWorld.GAMEWORLD.doNoisePostProcess = false;

            //Return a lerped color from red to yellow to blue. Essentially how healthy something is.
            if (Value > 40)
                return Color.Lerp(GlobalHelpers.HudYellowColor, GlobalHelpers.HudBlueColor, (Value - 60) / 60);
            
            // Example: Value 90 lerps halfway from yellow to blue. At 40 or below, Value 20 gives
            // pure red and Value 35 goes a quarter of the way to yellow.
            return Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudYellowColor, (Value - 20) / 60);
        }

        public override void Update(GameTime gameTime)
        {
            //Interpolate the value to give the meter a smooth effect towards the destination
            if (Math.Abs(_currentValue - Value) < 0.0001d)
                return;

            // Each frame moves a fraction (elapsed ms / 300) of the remaining gap: a gap of 30
            // over a 16 ms frame moves 1.6, so the approach slows as it nears the target.
            _currentValue += (Value - _currentValue) * gameTime.ElapsedGameTime.Milliseconds / MeterSpeed;

            //Ensure the value is at most 100 to prevent the meter from shooting off the bounds of the graph
            _currentValue = Math.Min(_currentValue,100);

            //Ensure that it stops at the exact destination
            if (Math.Abs(_currentValue - Value) < 0.1)
                _currentValue = Value;
        }

        //Make the number an integer instead of a float
        protected Vector2 IntPosition(Vector2 vector)
        {
            // Casting truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            vector.X = (int)vector.X;
            vector.Y = (int)vector.Y;
            return vector;
        }
    }

    public class HealthMeter : VitalsMeter
    {
        //Health meter is fairly simple to display and does not require custom drawing
        public HealthMeter() : base("vitals-lifeicon")
        {
            DecreaseColor = GlobalHelpers.HudRedColor;
        }
    }

    public class OxygenMeter : VitalsMeter
    {
        public OxygenMeter() : base("vitals-o2icon")
        {
            
        }

        /// <summary>
        /// Replaces the base Draw, so there is no trace, vibration or noise flag, only a label, one
        /// gauge for Value and a small gauge for each other tank.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var color = GetColor(gameTime, Value);

            //Set the color to a lerp between the two to create a smooth effect.
            color = Color.Lerp(_oldColor, color, ((float)0.09));

            //Store the last color in a variable
            _oldColor = color;
            spriteBatch.Draw(_oxyText, Position, null, GlobalHelpers.HudBlueColor, 0, new Vector2(0, 3), 1, SpriteEffects.None, 1);
            
            // Tanks are fetched from the player on every draw, so the gauges follow equipment
            // changes.
            var items = Player.PlayerOne.GetTanks();

            Matrix matrix = Matrix.Identity;
            var yPos = new Vector3(Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - Position.Y, 0);
            yPos += new Vector3(100, 0, 0);
            matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1) * Matrix.CreateTranslation(yPos);
            
            EffectsHelper.RenderHudGlowImage(_meterBar,_meterGlow, Value, color, matrix);
            
            // i starts at 1, so the first extra tank gets i = 2 and an offset of (200, 0) beside
            // the main gauge at 100. Then i = 3, 4 and 5 give (0, -20), (100, -20) and (200, -20),
            // three per row.
            var i = 1;
            foreach(var item in items)
            {
                // Skips the equipped tank, which the main gauge already shows.
                if(!ReferenceEquals(item, Player.PlayerOne.Tank))
                {
                    i++;
                    matrix = Matrix.Identity;
                    yPos = new Vector3(Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - Position.Y, 0);
                    yPos += new Vector3(100 * (i % 3), -20 * (i / 3), 0);
                    matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1) * Matrix.CreateTranslation(yPos);

                    // Extra tanks are coloured from their own Amount, with no blending from the
                    // previous colour.
                    var color2 = GetColor(gameTime, item.Amount);

                    EffectsHelper.RenderHudGlowImage(_meterBar, _meterGlow, item.Amount, color2, matrix);
                }
            }
        }

        protected Color GetColor(GameTime gameTime, float ammount)
        {
            // Above 20 the gauge is steady blue. At 20 or below it is red, and its alpha follows
            // the millisecond part of total game time modulo 255, so it pulses within each second.
            if (ammount > 20)
                return GlobalHelpers.HudBlueColor;

            var color = Color.Red;
            color.A = (byte) (gameTime.TotalGameTime.Milliseconds % 255);
            return color*color.A;
        }
    }

    /// <summary>
    /// Uses the same layout as the oxygen meter, with the battery label, a green tint, and each
    /// extra battery's PercentPower.
    /// </summary>
    public class BatteryMeter : VitalsMeter
    {
        public BatteryMeter() : base("vitals-batteryicon") { }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            var color = GetColor(gameTime, Value);

            //Set the color to a lerp between the two to create a smooth effect.
            color = Color.Lerp(_oldColor, color, ((float)0.09));

            //Store the last color in a variable
            _oldColor = color;
            spriteBatch.Draw(_batText, Position, null, GlobalHelpers.HudGreenColor, 0, new Vector2(0, 3), 1, SpriteEffects.None, 1);

            var items = Player.PlayerOne.GetBatteries();
            int count = items.Count();

            Matrix matrix = Matrix.Identity;
            var yPos = new Vector3(Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - Position.Y, 0);
            yPos += new Vector3(100, 0, 0);
            matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1) * Matrix.CreateTranslation(yPos);

            EffectsHelper.RenderHudGlowImage(_meterBar, _meterGlow, Value, color, matrix);

            var i = 1;
            foreach (var item in items)
            {
                // Skips the equipped battery, whose charge the main gauge shows through Value.
                if (!ReferenceEquals(item, Player.PlayerOne.Battery))
                {
                    i++;
                    matrix = Matrix.Identity;
                    yPos = new Vector3(Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _meterBar.Height - Position.Y, 0);
                    yPos += new Vector3(100 * (i % 3), -20 * (i / 3), 0);
                    matrix = Matrix.CreateScale(_meterBar.Width, _meterBar.Height, 1) * Matrix.CreateTranslation(yPos);

                    var color2 = GetColor(gameTime, item.PercentPower);

                    EffectsHelper.RenderHudGlowImage(_meterBar, _meterGlow, item.PercentPower, color2, matrix);
                }
            }
        }

        protected Color GetColor(GameTime gameTime, float ammount)
        {
            if (ammount > 20)
                return GlobalHelpers.HudGreenColor;

            var color = Color.Red;
            color.A = (byte)(gameTime.TotalGameTime.Milliseconds % 255);
            return color * color.A;
        }
    }
}
