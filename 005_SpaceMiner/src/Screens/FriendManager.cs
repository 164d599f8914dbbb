/*
 * Adds a public/friends toggle to a dialog, together with the player's friend list from the
 * network handler. Whether friends are supported is read once, when the object is created. When
 * they are not, LoadContent, Update and Draw do nothing, SwitchList returns false, and the friend
 * list stays empty. LoadContent has to run before the other methods, because it creates the
 * buttons that they use.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using System.Linq;

namespace SpaceMiner.Screens
{
    /// <summary>
    /// Class to manage the friends stuff.
    /// </summary>
    public class FriendManager
    {
        private Button _friendList;
        private Button _publicList;

        private Button _selectedList;
        private Image _switch;

        private bool _supportsFriends = PrilerelNetworkHandler.NetworkHandler.SupportsFriends;
        private List<string> _friends = new List<string>();

        public void LoadContent(BaseDialog menu, float x, float y)
        {
            if (!_supportsFriends) return;
            var content = menu.Content;
            var player = menu.ControllingPlayer ?? PlayerIndex.One;
            Texture2D publicInactive = content.Load<Texture2D>(@"MenuTextures\Networking\public-inactive"); 
            Texture2D publicHover = content.Load<Texture2D>(@"MenuTextures\Networking\public-hover");
            Texture2D publicActive = content.Load<Texture2D>(@"MenuTextures\Networking\public-active");

            Texture2D friendInactive = content.Load<Texture2D>(@"MenuTextures\Networking\friends-inactive");
            Texture2D friendHover = content.Load<Texture2D>(@"MenuTextures\Networking\friends-hover");
            Texture2D friendActive = content.Load<Texture2D>(@"MenuTextures\Networking\friends-active");

            Texture2D switchImage = content.Load<Texture2D>(@"ButtonTextures\ltrt-switch");

            // Moves the row up by the height of the button plus 5, scaled, so the toggle sits
            // above the coordinates the caller passed in.
            y -= (int)((publicInactive.Height + 5)*GameScreen.Scale);
            _publicList = new Button(menu.Font, string.Empty, publicInactive, publicHover, publicActive, publicInactive);
            menu.AddButton(_publicList, x, y);
            x += _publicList.Width;
            // The public list starts out selected.
            _selectedList = _publicList;

            _friendList = new Button(menu.Font, string.Empty, friendInactive, friendHover, friendActive, friendInactive);

            // The friend list is fetched only this once; changes made later are not seen until
            // LoadContent runs again.
            _friends = PrilerelNetworkHandler.NetworkHandler.GetFriendList(player);
            
            menu.AddButton(_friendList, x, y);
            // Leaves a 32-unit gap before the switch hint image.
            x += _friendList.Width + 32;

            _switch = new Image
                          {
                              Texture = switchImage,
                              Position = new Vector2(x, y - 3),
                          };
        }

        public bool SwitchList()
        {
            if (!_supportsFriends) return false;
            // With two buttons, swapping whichever one is not current is enough to toggle.
            bool @public = ReferenceEquals(_publicList, _selectedList);
            _selectedList = @public ? _friendList : _publicList;
            return true;
        }

        public bool IsFriend(string host)
        {
            // Matches on the exact string through List.Contains.
            return _friends.Contains(host);
        }

        public bool FriendListSelected()
        {
            return _supportsFriends && ReferenceEquals(_selectedList, _friendList);
        }

        public void Update(BaseDialog screen, GameTime gameTime)
        {
            if (!_supportsFriends) return;
            Update(screen, _friendList, gameTime);
            Update(screen, _publicList, gameTime);
        }

        private void Update(BaseDialog screen, Button button, GameTime gameTime)
        {
            // Each button gets a flag saying whether it is the selected one.
            button.Update(screen, ReferenceEquals(_selectedList, button), gameTime);
        }

        public void Draw(BaseDialog screen, GameTime gameTime)
        {
            if (!_supportsFriends) return;
            _publicList.Draw(screen, gameTime);
            _friendList.Draw(screen, gameTime);

            // The switch hint image is drawn only on the Xbox display.
            if (!screen.XboxDisplay) return;
            screen.SpriteBatch.DrawImage(_switch, Color.White*screen.TransitionAlpha);
        }
    }
}
