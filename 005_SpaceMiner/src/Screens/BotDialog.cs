/*
 * A bot programming dialog. It shows the world's bot programs in a scroll list headed by a "Create
 * New" entry, beside grids of standard, material and macro buttons positioned in layout
 * coordinates scaled to the screen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects.BotScripts;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class BotDialog : BaseDialog
    {
        public  Dictionary<string, BotScript>    Scripts { get; private set; }
        private readonly ScrollList             _list    = new ScrollList(13);
        public const string CreateProgram = "Create New";

        public BotDialog()
            : base(string.Empty)
        {
            SetupScripts();
        }

        private void SetupScripts()
        {
            // Scripts holds a reference to the world's own dictionary, so the list reflects the
            // programs present when SetupList runs.
            Scripts = GameWorld.GAMEWORLD.botPrograms;
        }


        protected override BaseBackground GetBackground()
        {
            return new BotBackground();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            BotCloseButton.Load(this, Content, new Vector2(1050, 100));
            MenuEntries.Add(_list);
            // The list is placed at the top-left corner of the dialog's inner bounds.
            _list.Position = new Vector2(InnerBounds.X, InnerBounds.Y);

            // Button textures are loaded again on each LoadContent call through this dialog's
            // ContentManager.
            BotButtons botButtons = new BotButtons();
            botButtons.LoadContent(Content);

            // Standard buttons form two rows 75 units apart, with the second row shifted right by
            // 35.
            AddButton(botButtons, new Vector2(485, 360), "m", ButtonType.Standard);
            AddButton(botButtons, new Vector2(560, 360), "a", ButtonType.Standard);
            AddButton(botButtons, new Vector2(635, 360), "b", ButtonType.Standard);
            AddButton(botButtons, new Vector2(710, 360), "l", ButtonType.Standard);
            AddButton(botButtons, new Vector2(785, 360), "r", ButtonType.Standard);
            AddButton(botButtons, new Vector2(520, 425), "f", ButtonType.Standard);
            AddButton(botButtons, new Vector2(595, 425), "u", ButtonType.Standard);
            AddButton(botButtons, new Vector2(670, 425), "d", ButtonType.Standard);
            AddButton(botButtons, new Vector2(745, 425), "z", ButtonType.Standard);

            // Material buttons sit in one row spaced 51 units apart.
            AddButton(botButtons, new Vector2(485, 500), "2", ButtonType.Material);
            AddButton(botButtons, new Vector2(536, 500), "3", ButtonType.Material);
            AddButton(botButtons, new Vector2(587, 500), "4", ButtonType.Material);
            AddButton(botButtons, new Vector2(638, 500), "5", ButtonType.Material);
            AddButton(botButtons, new Vector2(689, 500), "6", ButtonType.Material);
            AddButton(botButtons, new Vector2(740, 500), "7", ButtonType.Material);
            AddButton(botButtons, new Vector2(791, 500), "8", ButtonType.Material);

            // Macro buttons form two columns at x 924 and 977 across four rows.
            AddButton(botButtons, new Vector2(924, 351), "A", ButtonType.Macro);
            AddButton(botButtons, new Vector2(977, 351), "B", ButtonType.Macro);
            AddButton(botButtons, new Vector2(924, 397), "C", ButtonType.Macro);
            AddButton(botButtons, new Vector2(977, 397), "D", ButtonType.Macro);
            AddButton(botButtons, new Vector2(924, 443), "E", ButtonType.Macro);
            AddButton(botButtons, new Vector2(977, 443), "F", ButtonType.Macro);
            AddButton(botButtons, new Vector2(924, 490), "G", ButtonType.Macro);
            AddButton(botButtons, new Vector2(977, 490), "H", ButtonType.Macro);

            SetupList();
        }

        private void AddButton(BotButtons botButtons, Vector2 position, string text, ButtonType buttonType)
        {
            Button button = botButtons.GetButton(buttonType, text);
            // Positions are in unscaled layout units. For example, (485, 360) at Scale 0.5 becomes
            // (242.5, 180).
            button.Position = position * GameScreen.Scale;
            AddButton(button);
        }

        private void SetupList()
        {
            // The capacity leaves room for the extra "Create New" entry.
            List<MenuEntry> items = new List<MenuEntry>(Scripts.Count + 1);
            // "Create New" is always at index 0, and script names follow in dictionary key order.
            items.Add(new Text(Font, CreateProgram));
            foreach( string item in Scripts.Keys )
            {
                items.Add(new Text(Font, item));
            }
            _list.Items = items;
        }
    }
}
