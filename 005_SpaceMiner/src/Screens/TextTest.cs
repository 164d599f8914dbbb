/*
 * Shows a dialog that holds a single bordered text box and an Exit button, placed at fixed
 * heights.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class TextTest : BaseDialog
    {

        Textbox _textBox;

        public TextTest() : base("Textbox test")
        {
            YPosition = TitleYPos;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Runs after base.LoadContent so that InnerBounds and Font can be used to size the
            // text box 20 narrower than the inner area.
            _textBox = new Textbox(Font, InnerBounds.Width - 20);
            _textBox.BackgroundColor = Color.Black;
            _textBox.BorderColor = Color.White;
            _textBox.Position = new Vector2(CenterHorizontal(_textBox), 320);
            // The text box goes straight into MenuEntries, so the menu treats it as a normal
            // entry.
            MenuEntries.Add(_textBox);

            Button button = AddButton("Exit");
            button.Position = new Vector2(CenterHorizontal(button), 350);
            
        }

    }
}
