/*
 * Loads the up, down and over textures for the standard, macro and material bot-screen buttons,
 * keyed by ButtonType. GetButton then builds a Button from the stored set. LoadContent must run
 * before GetButton.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class BotButtons
    {
        private readonly Dictionary<ButtonType, List<Texture2D>> _buttons = new Dictionary<ButtonType, List<Texture2D>>();

        public void LoadContent(ContentManager content)
        {
            List<Texture2D> list = new List<Texture2D>(4);

            Texture2D texture = content.Load<Texture2D>("BotScreen\\buttonUp");
            list.Add(texture);
            list.Add(content.Load<Texture2D>("BotScreen\\buttonDown"));
            list.Add(content.Load<Texture2D>("BotScreen\\buttonOver"));
            // The up texture is reused as the fourth texture for the Button.
            list.Add(texture);

            _buttons[ButtonType.Standard] = list;

            list = new List<Texture2D>(4);

            texture = content.Load<Texture2D>("BotScreen\\macroUp");
            list.Add(texture);
            list.Add(content.Load<Texture2D>("BotScreen\\macroDown"));
            list.Add(content.Load<Texture2D>("BotScreen\\macroOver"));
            list.Add(texture);

            _buttons[ButtonType.Macro] = list;

            list = new List<Texture2D>(4);
            
            texture = content.Load<Texture2D>("BotScreen\\materialUp");
            list.Add(texture);
            list.Add(content.Load<Texture2D>("BotScreen\\materialDown"));
            list.Add(content.Load<Texture2D>("BotScreen\\materialOver"));
            list.Add(texture);

            _buttons[ButtonType.Material] = list;
        }

        public Button GetButton(ButtonType type, string text)
        {
            // This throws KeyNotFoundException if LoadContent has not run or the type was never
            // loaded.
            List<Texture2D> textures = _buttons[type];
            // The textures are passed in list order: up, down, over, then up again.
            return new Button(NorriRaFonts.AlienFontBmp, text, textures[0], textures[1], textures[2], textures[3]);
        }
    }
}
