using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// An image button for the mouse, attached to its screen when loaded. Its textures are the
	/// normal look, then optionally the look under the mouse and the active (Toggled) look. A
	/// click calls Selected and raises OnSelected.
	/// </summary>
	public class MouseButton : MenuEntry {
		private Rectangle? _bounds;
		private string _folder;
		private string[] _textureNames;
		protected Texture2D[] Textures;

		/// <summary>
		/// Set by the screen while the mouse is over the button.
		/// </summary>
		internal bool MouseOver;

		protected MouseButton(MenuScreen screen) : base(null, string.Empty) {
			Color = Color.White;
			screen.AddMouseButton(this);
		}

		protected MouseButton(MenuScreen screen, string folder, params string[] textureNames) : this(screen) {
			_folder = folder;
			_textureNames = textureNames;
		}

		public Action Selected { get; set; }
		public Color Color { get; set; }
		public bool Toggled { get; set; }

		/// <summary>
		/// Where it is drawn and clicked, in screen pixels; by default the first texture at Position.
		/// </summary>
		public Rectangle Bounds {
			get {
				if (_bounds.HasValue)
					return _bounds.Value;
				return new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale));
			}
			set { _bounds = value; }
		}

		public override float Width {
			get { return Textures == null ? 0 : Textures[0].Width; }
		}

		public override float Height {
			get { return Textures == null ? 0 : Textures[0].Height; }
		}

		public static MouseButton LoadButton(MenuScreen screen, ContentManager content, string folder, string textureName) {
			return LoadStateButton(screen, content, folder, textureName);
		}

		public static MouseButton LoadStateButton(MenuScreen screen, ContentManager content, string folder, params string[] stateTextureNames) {
			var button = new MouseButton(screen, folder, stateTextureNames);
			button.Load(content);
			return button;
		}

		internal void Load(ContentManager content) {
			Textures = new Texture2D[_textureNames.Length];
			for (var i = 0; i < Textures.Length; i++)
				Textures[i] = content.Load<Texture2D>(_folder + @"\" + _textureNames[i]);
		}

		internal bool IsLoaded {
			get { return Textures != null; }
		}

		protected internal override void Select(MenuScreen screen, PlayerIndex playerIndex) {
			if (Selected != null)
				Selected();
			base.Select(screen, playerIndex);
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			if (Textures == null)
				return;
			var texture = Textures[0];
			if (Toggled && Textures.Length > 2)
				texture = Textures[2];
			else if (MouseOver && IsEnabled && Textures.Length > 1)
				texture = Textures[1];
			var color = IsEnabled ? Color : Color * 0.4f;
			screen.SpriteBatch.Draw(texture, Bounds, color * screen.TransitionAlpha);
		}
	}
}
