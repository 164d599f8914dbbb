/*
 * Edits a copy of a bot program in `_script`. `Edited` sends each change either to the main
 * program text or to the macro being edited. `LoadContent` builds a grid of `BotEditButton`s and
 * links their neighbours, so directional input moves the selection; Save and Deploy are ordinary
 * menu entries added beside the grid. `Press` turns a grid button into an edit, and `UpdateMarks`
 * keeps the repeat light and macro highlight in step with the script. `ShowProgram` rebuilds the
 * copy whenever the program index moves, saving stores the copy in the world's program table by
 * name, and `Deploy` hands the expanded commands and block slots to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.BotScripts;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Programs a bot before it is deployed. The buttons write the program: move, dig or build
    /// (m, a, b) with a direction (f, u, d, z), turns (l, r), a block slot (2 to 8) after a build,
    /// the macros A to H, and the repeat flag (1), which is the program's first character. A slot
    /// button that no build is waiting for picks that slot's block instead. Y on a macro edits the
    /// macro, B goes back to the program; X deletes the last character. LB/RB step through the
    /// saved programs, Y elsewhere saves under a name, Deploy (Start, F5) sends the bot out.
    /// </summary>
    public class BotScreen : MenuScreen
    {
        /// <summary>
        /// Entry 0 of `Programs` stands for a blank program, and `SaveProgram` refuses this name,
        /// so it never becomes a key in the saved table.
        /// </summary>
        private const string CreateNew = "Create New";
        private const string Hints = "Enter press   Del delete   F2 save / edit macro   PgUp PgDn program   F5 deploy   Esc back";

        private readonly BotItem _botItem;
        private readonly List<BotEditButton> _buttons = new List<BotEditButton>();
        private readonly StringBuilder _text = new StringBuilder();
        private BotScript _script = new BotScript();
        private BotEditButton _selected;
        private BotEditButton _repeat;
        /// <summary>
        /// Null while the main program is being edited; otherwise the letter of the macro that
        /// `Edited` reads and writes.
        /// </summary>
        private char? _macro;
        /// <summary>
        /// Index into `Programs`. The bumpers can push it one step past either end, and
        /// `ShowProgram` wraps it back into range.
        /// </summary>
        private int _program;
        /// <summary>
        /// Remembers which slot opened the block picker, so `SetVoxelType` knows where to store the
        /// result that comes back.
        /// </summary>
        private int _typeSlot;
        private Rectangle _bounds;

        public BotScreen(BotItem botItem)
        {
            _botItem = botItem;
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
            Font = GameFonts.SmallFont;
        }

        /// <summary>
        /// Every edit goes through here, so the same buttons serve the program and the macros; only
        /// the repeat toggle writes `botScript` directly.
        /// </summary>
        private string Edited
        {
            get { return _macro.HasValue ? _script.GetMacro(_macro.Value) : _script.botScript; }
            set
            {
                if (_macro.HasValue)
                    _script.SetMacro(_macro.Value, value);
                else
                    _script.botScript = value;
            }
        }

        public override void LoadContent()
        {
            var background = StaticResources.BotBackground;
            // The panel is centred in the 1280x720 layout; buttons are placed in that layout.
            _bounds = new Rectangle((1280 - background.Width) / 2, (720 - background.Height) / 2, background.Width, background.Height);

            // Row places buttons a fixed step apart: with a step of 75 the commands sit at x 485,
            // 560, 635, 710 and 785.
            var commands = Row(new Vector2(485, 360), 75, BotEditButton.BotMenuActions.AddChar, "m", "a", "b", "l", "r");
            var directions = Row(new Vector2(520, 425), 75, BotEditButton.BotMenuActions.AddChar, "f", "u", "d", "z");
            // Slots 2 to 8 sit 51 apart, from x 485 to 791. The repeat button at 836 is then
            // appended to this list, so `Link` and the macro wiring treat it as the row's last
            // cell.
            var types = Row(new Vector2(485, 500), 51, BotEditButton.BotMenuActions.ItemType, "2", "3", "4", "5", "6", "7", "8");
            var macrosLeft = Column(new Vector2(924, 351), "A", "C", "E", "G");
            var macrosRight = Column(new Vector2(977, 351), "B", "D", "F", "H");
            _repeat = new BotEditButton(new Vector2(836, 500), "1", true, BotEditButton.BotMenuActions.SetRepeat);
            _buttons.Add(_repeat);
            types.Add(_repeat);

            // Up and down links are matched by horizontal centre distance, so rows of different
            // lengths and offsets still connect.
            Link(commands, directions);
            Link(directions, types);
            for (int i = 0; i < macrosLeft.Count; i++)
            {
                macrosLeft[i].rightButton = macrosRight[i];
                macrosRight[i].leftButton = macrosLeft[i];
            }
            // The row ends lead into the left macro column: commands to A, directions to C, and
            // the slot row (ending in repeat) to G. Going left from E returns to the directions
            // row.
            commands.Last().rightButton = macrosLeft[0];
            directions.Last().rightButton = macrosLeft[1];
            types.Last().rightButton = macrosLeft[3];
            macrosLeft[0].leftButton = commands.Last();
            macrosLeft[1].leftButton = directions.Last();
            macrosLeft[2].leftButton = directions.Last();
            macrosLeft[3].leftButton = types.Last();
            // The selection starts on the move command; before this `_selected` is null, and
            // `HandleInput` and `DrawScreen` read it.
            Select(commands[0]);

            BotCloseButton.Load(this, Content, new Vector2(1050, 100));
            AddButton("Save", new Vector2(485, 560), SaveProgram);
            AddButton("Deploy", new Vector2(600, 560), Deploy);
            ShowProgram();
            base.LoadContent();
            // The grid holds the selection; Save and Deploy are only for the mouse.
            MenuIndex = -1;
        }

        /// <summary>
        /// Chains each new button to the previous one through left and right links. Every button
        /// also goes into `_buttons`, which drives drawing, mouse hit tests and `UpdateMarks`.
        /// </summary>
        private List<BotEditButton> Row(Vector2 start, float step, BotEditButton.BotMenuActions action, params string[] letters)
        {
            var row = new List<BotEditButton>();
            foreach (var letter in letters)
            {
                var button = new BotEditButton(start + new Vector2(step * row.Count, 0), letter, true, action);
                if (row.Any())
                {
                    row.Last().rightButton = button;
                    button.leftButton = row.Last();
                }
                row.Add(button);
                _buttons.Add(button);
            }
            return row;
        }

        private List<BotEditButton> Column(Vector2 start, params string[] letters)
        {
            var column = new List<BotEditButton>();
            foreach (var letter in letters)
            {
                // Rows are 46 apart, so A, C, E and G sit at y 351, 397, 443 and 489.
                var button = new BotEditButton(start + new Vector2(0, 46 * column.Count), letter, true, BotEditButton.BotMenuActions.Macro);
                if (column.Any())
                {
                    column.Last().downButton = button;
                    button.upButton = column.Last();
                }
                column.Add(button);
                _buttons.Add(button);
            }
            return column;
        }

        /// <summary>
        /// Links each button to the nearest one across in the row below, and back.
        /// </summary>
        private static void Link(List<BotEditButton> upper, List<BotEditButton> lower)
        {
            foreach (var button in upper)
                button.downButton = lower.OrderBy(x => Math.Abs(x.Bounds.Center.X - button.Bounds.Center.X)).First();
            foreach (var button in lower)
                button.upButton = upper.OrderBy(x => Math.Abs(x.Bounds.Center.X - button.Bounds.Center.X)).First();
        }

        private void AddButton(string text, Vector2 position, Action action)
        {
            // Menu entry positions are given in layout units and multiplied by `Scale` here.
            var button = new Button(Font, text) { Position = position * Scale };
            button.OnSelected += (sender, e) => action();
            MenuEntries.Add(button);
        }

        private void Select(BotEditButton button)
        {
            // A null neighbour, at the grid's edge, leaves the selection where it is.
            if (button == null)
                return;
            if (_selected != null)
                _selected.isSelected = false;
            _selected = button;
            _selected.isSelected = true;
            // Dropping the menu index gives the grid control back, so `OnSelect` presses the grid
            // button instead of Save or Deploy.
            MenuIndex = -1;
        }

        #region Programs

        private List<string> Programs
        {
            // Built anew on each read: `CreateNew` first, then the saved names in the dictionary's
            // key order. So index 0 is always the blank program, and positions can shift after a
            // save.
            get { return new[] { CreateNew }.Concat(GameWorld.GAMEWORLD.botPrograms.Keys).ToList(); }
        }

        /// <summary>
        /// Edits a copy of the chosen program, so nothing changes until it is saved.
        /// </summary>
        private void ShowProgram()
        {
            var programs = Programs;
            // Wraps one step past either end; with three entries, -1 gives (−1+3)%3 = 2 and 3
            // gives 6%3 = 0.
            _program = (_program + programs.Count) % programs.Count;
            _macro = null;
            // A fresh script is made even for a saved program, so edits and discarded changes
            // never touch the stored one.
            _script = new BotScript();
            BotScript saved;
            if (_program > 0 && GameWorld.GAMEWORLD.botPrograms.TryGetValue(programs[_program], out saved))
            {
                _script.Name = saved.Name;
                _script.botScript = saved.botScript;
                foreach (var macro in "ABCDEFGH")
                    _script.SetMacro(macro, saved.GetMacro(macro));
                // Copies the slot entries into the new script's own array, so picking a block does
                // not change the saved program's array.
                Array.Copy(saved.types, _script.types, _script.types.Length);
            }
            UpdateMarks();
        }

        private void SaveProgram()
        {
            KeyboardHelper.GetKeyboardInput(ScreenManager, ControllingPlayer ?? PlayerIndex.One, "Program Name",
                "Enter a name for the program", _script.Name, name =>
                {
                    // An empty name or the reserved entry name leaves everything unsaved.
                    if (string.IsNullOrEmpty(name) || name == CreateNew)
                        return;
                    _script.Name = name;
                    // Stores the working script itself; `ShowProgram` then replaces `_script` with
                    // a fresh copy, so later edits stay apart from the stored one.
                    GameWorld.GAMEWORLD.botPrograms[name] = _script;
                    // Finds the saved name's position in the rebuilt list, so the screen stays on
                    // the program just saved.
                    _program = Programs.IndexOf(name);
                    ShowProgram();
                });
        }

        /// <summary>
        /// Sends the bot out with the expanded program, unless it does not parse.
        /// </summary>
        private void Deploy()
        {
            var commands = _script.BotCommands();
            // At least two entries are needed, and validation starts at index 1, past the leading
            // repeat flag; any non-zero result rejects the program.
            if (commands.Length < 2 || BotScript.IsValidString(commands, 1) != 0)
            {
                AudioManager.PlaySound(SoundType.MenuReject);
                ScreenManager.AddScreen(Prilerel.Screens.Menu.MessageBox.CreateOk("BOT", "The program is not complete.", -1), ControllingPlayer);
                return;
            }
            // The bot receives the expanded commands, the script's slot array and the item that
            // opened this screen; the screen then closes.
            Player.PlayerOne.AddBot(commands, _script.types, _botItem);
            ExitScreen();
        }

        #endregion

        #region Editing

        private void Press(BotEditButton button)
        {
            // Set before the action, so the button shows as pressed even when the press is then
            // refused.
            button.PressedDelay = 0.2f;
            var letter = button.Choose();
            switch (button.buttonAction)
            {
                case BotEditButton.BotMenuActions.SetRepeat:
                    var script = _script.botScript;
                    // Toggles only the first character: "1mf" becomes "0mf", "0mf" becomes "1mf",
                    // and an empty text becomes "1" because `Substring(0)` of "" is "". This
                    // writes the main program even while a macro is being edited.
                    _script.botScript = (script.StartsWith("1") ? "0" : "1") + script.Substring(Math.Min(1, script.Length));
                    break;
                case BotEditButton.BotMenuActions.ItemType:
                    // Completes a pending build: "1bf" followed by slot 3 becomes "1bf3".
                    if (ExpectsType())
                        Edited += letter;
                    else
                    {
                        // "5" gives slot 5; the picker opens showing that slot's current block,
                        // and its choice returns through `SetVoxelType`.
                        _typeSlot = letter[0] - '0';
                        AddScreen(new VoxelSelectionScreen(this, _script.types[_typeSlot]));
                    }
                    break;
                case BotEditButton.BotMenuActions.Macro:
                    // A macro may not reach the macro being edited, or expanding it never ends.
                    if (_macro.HasValue && (letter[0] == _macro.Value || _script.HasRecurrence(_script.GetMacro(letter[0]), _macro.Value)))
                    {
                        AudioManager.PlaySound(SoundType.MenuReject);
                        // Returning here skips both the click sound and `UpdateMarks`.
                        return;
                    }
                    Edited += letter;
                    break;
                default:
                    Edited += letter;
                    break;
            }
            AudioManager.PlaySound(SoundType.UI_Button);
            UpdateMarks();
        }

        /// <summary>
        /// A build and its direction are waiting for the block slot.
        /// </summary>
        private bool ExpectsType()
        {
            var text = Edited;
            // Looks only at the last two characters: "1mfbu" ends in 'b','u' and waits for a slot,
            // while "1bf3" and "1b" do not.
            return text.Length >= 2 && text[text.Length - 2] == 'b' && "fudz".IndexOf(text[text.Length - 1]) >= 0;
        }

        private void DeleteLast()
        {
            var text = Edited;
            // The repeat flag is the program's first character and stays.
            if (text.Length > (_macro.HasValue ? 0 : 1))
                Edited = text.Substring(0, text.Length - 1);
            UpdateMarks();
        }

        public void SetVoxelType(VoxelTypeItem item)
        {
            // A null item leaves the slot as it was.
            if (item != null)
                _script.types[_typeSlot] = item;
        }

        private void UpdateMarks()
        {
            // The repeat light follows the first character, and only the macro being edited is
            // marked, so leaving macro mode clears every macro mark.
            _repeat.isOn = _script.botScript.StartsWith("1");
            foreach (var button in _buttons.Where(x => x.buttonAction == BotEditButton.BotMenuActions.Macro))
                button.passiveSelected = _macro.HasValue && button.Choose()[0] == _macro.Value;
        }

        #endregion

        #region Input

        /// <summary>
        /// Stays on while the block picker covers it, since the picker fades with this screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for `coveredByOtherScreen` keeps this screen running while the block
            // picker is open over it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            var playerIndex = ControllingPlayer ?? PlayerIndex.One;
            // Mouse input is checked first and ends this frame's handling when it acts.
            if (HandleMouse(gameTime, input))
                return;
            // Only one action runs per frame: movement comes first, then Deploy, then the base
            // menu handling (select, cancel, X, Y, bumpers).
            if (input.IsMenuUpHeld(ControllingPlayer))
                Select(_selected.upButton);
            else if (input.IsMenuDownHeld(ControllingPlayer))
                Select(_selected.downButton);
            else if (input.IsMenuLeftHeld(ControllingPlayer))
                Select(_selected.leftButton);
            else if (input.IsMenuRightHeld(ControllingPlayer))
                Select(_selected.rightButton);
            else if (input.IsNewButtonPress(Buttons.Start, playerIndex) || input.IsNewKeyPress(Keys.F5, playerIndex))
                Deploy();
            else
                base.HandleInput(gameTime, input);
        }

        protected override bool HandleMouseMenu(GameTime gameTime, bool clicked)
        {
            // The first grid button under the pointer wins; with none there, the base handles
            // Save, Deploy and the close button.
            var button = _buttons.FirstOrDefault(x => x.Contains(MousePos));
            if (button == null)
                return base.HandleMouseMenu(gameTime, clicked);
            if (MouseMoved)
                Select(button);
            if (clicked)
                Press(button);
            // Reports the input as used when the pointer moved over a grid button or clicked it.
            return clicked || MouseMoved;
        }

        /// <summary>
        /// Chooses Save or Deploy while the mouse has it, otherwise presses the grid button.
        /// </summary>
        protected override bool OnSelect(PlayerIndex playerIndex, out bool disabled)
        {
            // A non-null current entry means Save or Deploy holds the focus.
            if (CurrentEntry != null)
                return base.OnSelect(playerIndex, out disabled);
            disabled = false;
            Press(_selected);
            return true;
        }

        protected override void OnXPressed(PlayerIndex playerIndex)
        {
            DeleteLast();
        }

        protected override void OnEdit(PlayerIndex playerIndex)
        {
            // Y on a macro button outside macro mode starts editing that macro; everywhere else,
            // including on a macro while one is already open, it saves the whole program.
            if (_selected.buttonAction == BotEditButton.BotMenuActions.Macro && !_macro.HasValue)
            {
                _macro = _selected.Choose()[0];
                UpdateMarks();
            }
            else
                SaveProgram();
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // B first leaves macro mode and stays on this screen; only a second B reaches the base
            // cancel.
            if (_macro.HasValue)
            {
                _macro = null;
                UpdateMarks();
                return;
            }
            base.OnCancel(playerIndex);
        }

        protected override void OnBumperLeft(PlayerIndex playerIndex)
        {
            // Switching programs drops unsaved edits, because `ShowProgram` rebuilds `_script`.
            _program--;
            ShowProgram();
        }

        protected override void OnBumperRight(PlayerIndex playerIndex)
        {
            _program++;
            ShowProgram();
        }

        #endregion

        protected override void DrawScreen(GameTime gameTime)
        {
            var alpha = TransitionAlpha;
            SpriteBatch.Draw(StaticResources.BotBackground, _bounds, Scale, Color.White * alpha);
            foreach (var button in _buttons)
                button.Draw(gameTime, SpriteBatch);

            // The program goes in the panel's text area, 162 by 396 at (205, 141) of the image.
            var area = new Rectangle(_bounds.X + 205, _bounds.Y + 141, 162, 396).Scale(Scale);
            // The title shows the open macro, the blank entry's label at index 0, or the loaded
            // program's name.
            var name = _macro.HasValue ? "Macro " + _macro.Value : (_program == 0 ? CreateNew : _script.Name);
            SpriteBatch.DrawShadowString(Font, name, new Vector2(area.X, area.Y), Scale, LookAndFeel.Hud, alpha);
            // `_text` is reused each frame, and the text is wrapped to the scaled width of the
            // text area.
            _text.Set(WordWrapper.WrapText(Font, Edited, area.Width, Scale));
            SpriteBatch.DrawShadowString(Font, _text, new Vector2(area.X, area.Y + Font.LineSpacing * Scale * 1.5f), Scale, Color.White, alpha);
            // While a slot button is selected, the name of the block in that slot is shown just
            // above the slot row.
            if (_selected.buttonAction == BotEditButton.BotMenuActions.ItemType)
            {
                var item = _script.types[_selected.Choose()[0] - '0'];
                if (item != null)
                    SpriteBatch.DrawShadowString(Font, item.Name, new Vector2(485, 470) * Scale, Scale, LookAndFeel.Hud, alpha);
            }
            // The key hints sit 40 units inside the panel's bottom-left corner, scaled with the
            // rest of the layout.
            SpriteBatch.DrawShadowString(Font, Hints, new Vector2(_bounds.X + 40, _bounds.Bottom - 40) * Scale, Scale, Color.White, alpha);
            base.DrawScreen(gameTime);
        }
    }
}
