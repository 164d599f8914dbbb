using System;
using Microsoft.Xna.Framework;
using Prilerel.Network.PC;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// The join menu's host address: a button showing where games are looked for; choosing it asks
    /// for another address, and a new one reloads the session list.
    /// </summary>
    public class ConnectionManager
    {
        private const string Label = "Host: ";
        private Button _address;
        private bool _changed;

        public void LoadContent(BaseDialog dialog, float x, float y)
        {
            _address = new Button(dialog.Font, Label + NetworkHandler_PC.Address);
            // Sits one line above the row of headings that starts at y.
            dialog.AddButton(_address, x, y - (dialog.Font.LineSpacing + 5) * GameScreen.Scale);
            _address.OnSelected += (sender, e) => KeyboardHelper.GetKeyboardInput(dialog.ScreenManager, e.PlayerIndex,
                "Host Address", "Enter the address of the host", NetworkHandler_PC.Address, SetAddress);
        }

        private void SetAddress(string address)
        {
            if (string.IsNullOrEmpty(address) || address.Trim() == NetworkHandler_PC.Address)
                return;
            NetworkHandler_PC.Address = address.Trim();
            _changed = true;
        }

        public void Update(BaseDialog dialog, Action reloadSessions, GameTime gameTime)
        {
            if (_address == null)
                return;
            _address.Text = Label + NetworkHandler_PC.Address;
            _address.Update(dialog, false, gameTime);
            if (!_changed)
                return;
            _changed = false;
            reloadSessions();
        }

        public void Draw(BaseDialog dialog, GameTime gameTime)
        {
            if (_address != null)
                _address.Draw(dialog, gameTime);
        }
    }
}
