using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens {
	/// <summary>
	/// The shared fonts. A game derives from it to load its own set: Initialize&lt;T&gt; makes a T,
	/// loads its fonts and checks that none is missing.
	/// </summary>
	public class GameFonts {
		public static SpriteFont TinyFont { get; protected set; }
		public static SpriteFont SmallFont { get; protected set; }
		public static SpriteFont MediumFont { get; protected set; }
		public static SpriteFont LargeFont { get; protected set; }

		public static void Initialize<T>(ContentManager content) where T : GameFonts, new() {
			var fonts = new T();
			fonts.LoadFonts(content);
			fonts.VerifyFonts();
		}

		protected virtual void LoadFonts(ContentManager contentManager) {
			TinyFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-tn");
			SmallFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-sm");
			MediumFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-md");
			LargeFont = contentManager.Load<SpriteFont>(@"Fonts\gamefont-lg");
		}

		protected virtual void VerifyFonts() {
			VerifyFonts(new[] { TinyFont, SmallFont, MediumFont, LargeFont });
		}

		/// <summary>
		/// Throws when a font did not load.
		/// </summary>
		protected void VerifyFonts(SpriteFont[] fonts) {
			for (var i = 0; i < fonts.Length; i++)
				if (fonts[i] == null)
					throw new InvalidOperationException("Font " + i + " of " + GetType().Name + " is not loaded.");
		}
	}
}
