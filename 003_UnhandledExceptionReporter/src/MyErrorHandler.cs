using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace UnhandledExceptionReporter
{
    /// <summary>
    /// Full-screen error display showing the innermost exception's message and its stack trace,
    /// which is wrapped once on the first update.
    /// </summary>
    public class MyErrorHandler : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont ErrorFont;
        SpriteFont stackFont;

        readonly Exception exception;
        public string ErrorText = "No Error Found";
        public StringBuilder StackTrace = new StringBuilder( "Stack" );
        
        bool firstRun = true;

        public MyErrorHandler( Exception e )
        {
            graphics = new GraphicsDeviceManager( this );
            // Text drawn at x = 100 and wrapped to 1100 pixels ends by x = 1200, inside this 1280
            // width.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // The field keeps the outermost exception; the loop below only reassigns the
            // parameter.
            exception = e;

            // Traipse to the bottom of the exception tree
            while ( e.InnerException != null )
            {
                e = e.InnerException;
            }
            Content.RootDirectory = "Content";

            this.ErrorText = e.Message;
            // An exception that was never thrown has a null StackTrace, and a StringBuilder built
            // from null starts empty.
            this.StackTrace = new StringBuilder( e.StackTrace );
        }

        protected override void Initialize()
        {
            // The dispatcher is initialized at most once per process, so check before initializing
            // it.
            if ( !GamerServicesDispatcher.IsInitialized )
            {
                GamerServicesDispatcher.Initialize( Services );
            }
            
            GamerServicesDispatcher.WindowHandle = Window.Handle;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch( GraphicsDevice );
            ErrorFont = Content.Load<SpriteFont>( "gamefont-md" );
            stackFont = Content.Load<SpriteFont>( "gamefont-tn" );
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update( GameTime gameTime )
        {
            // Check for exit
            if ( GamePad.GetState( PlayerIndex.One ).Buttons.Back == ButtonState.Pressed )
                this.Exit();

            // WrapText edits StackTrace in place, so it runs only once; stackFont is loaded by
            // LoadContent before the first Update.
            if ( firstRun )
            {
                WrapText( stackFont, this.StackTrace, 1100 );
                firstRun = false;
            }

            base.Update( gameTime );
        }

        protected override void Draw( GameTime gameTime )
        {
            GraphicsDevice.Clear( Color.ForestGreen );
            spriteBatch.Begin();
            spriteBatch.DrawString( ErrorFont, 
                "Press Back to Exit.  An Error occured in Norrira, the error is as follows",
                new Vector2(100,100),  Color.White );
            
            spriteBatch.DrawString( ErrorFont, this.ErrorText, new Vector2( 100, 140 ), Color.White );

            spriteBatch.DrawString( stackFont, this.StackTrace, new Vector2(100,180), Color.White );
            spriteBatch.End();

            base.Draw( gameTime );
        }

        /// <summary>
        /// Turns spaces in text into '\n' in place, so drawn lines stay within maxLineWidth pixels
        /// in spriteFont.
        /// </summary>
        public static void WrapText( SpriteFont spriteFont, StringBuilder text, float maxLineWidth )
        {
            // Cache a copy of the original string
            string Origtext = text.ToString();
            // Track the last whitespace incase we need to insert a new line
            int lastwhitespace = 0;
            // Iterate the entire string looking for whitespaces
            for ( int i = 0; i < text.Length; i++ )
            {
                // We found a whitespace
                if ( text[i] == ' ' )
                {
                    // Start measuring the string from the begining of the string
                    // to the location of the whitespace
                    text.Length = i;

                    // First check to see if the length of the unmodified text is longer than the max width
                    bool isSizebigger = spriteFont.MeasureString( text ).X > maxLineWidth;

                    // Restores the full text after it was cut short for measuring.
                    text.Length = 0;
                    text.Append( Origtext );

                    // If the string up to here is too long to fit, insert a new line
                    if ( isSizebigger )
                    {
                        // Replace the previous whitespace with a newline
                        text[lastwhitespace] = '\n';

                        // Update the cache string
                        Origtext = text.ToString();
                    }

                    // The next prefix that is too wide breaks at this space.
                    lastwhitespace = i;
                }
            }

            // The remaining text after the last whitespace is still too long
            if ( lastwhitespace > 0 && spriteFont.MeasureString( text ).X > maxLineWidth )
                text[lastwhitespace] = '\n';
        }
    }
}
