/*
 * Menu listing the network game sessions the player may join. LoadSessions shows a loading entry
 * and fetches the list on a background thread, which swaps it into _sessions under _lock and sets
 * _loadingSessions. The next Update on the menu's own thread clears the flag and rebuilds the
 * entries from _sessions, keeping the previous selection by its text. The flag thus means a list
 * is waiting to be shown, and while it is set, new loads, list switches and join requests are
 * ignored. Friend and connection helpers supply the list switch, the friend filter and a reload
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using SpaceMiner;
using SpaceMiner.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Audio;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using Prilerel.IO;

namespace SpaceMiner.Screens
{
    public class JoinMenu : NetworkMenu
    {
		private readonly object _lock = new object();
		/// <summary>
		/// Set by the loader thread or by SwitchList when entries need rebuilding; cleared by
		/// Update.
		/// </summary>
		private bool _loadingSessions;
		private NetworkSessionList _sessions = new NetworkSessionList();
        private FriendManager _friendManager = new FriendManager();
        private ConnectionManager _connectionManager = new ConnectionManager();

        private Image _crew;
        private Image _miningZones;

        public JoinMenu() : base()
		{
			FadeBackground = 0.9f;
			MaxEntries = 15;
			SelectionScroll = true;

      // Quick fix to clean up join game mess
      DeleteFolder("__Multiplayer");
      GlobalHelpers.ResetThisFuckingStupidStaticClassBullshit();
		}

		public override void LoadContent()
        {
			AddDisplayButton("A", "a-select");
			AddDisplayButton("B", "b-back");
			AddDisplayButton("Y", "y-refresh");
            base.LoadContent();
            
            LoadSessions();

            // Both headings sit directly above the scroll area, offset by the scaled texture
            // height. The crew heading is right-aligned by its unscaled width, 5 pixels inside the
            // right edge.
            Rectangle scroll = ScrollBounds.Value;
            float xpos = scroll.X;
            var sivTexture = Content.Load<Texture2D>( @"MenuTextures\Networking\mining-zones" );
            var acTexture = Content.Load<Texture2D>(@"MenuTextures\Networking\available-crew");
            int y = scroll.Y - ( int ) ( sivTexture.Height * Scale );
            _miningZones = new Image
            {
                Texture = sivTexture,
                Position = new Vector2( scroll.X, y),
            };
            _crew = new Image
            {
                Texture = acTexture,
                Position = new Vector2(scroll.Right - acTexture.Width - 5, y),
            };
            _friendManager.LoadContent( this, xpos, y );
            _connectionManager.LoadContent( this, xpos, y );
        }

        private void LoadSessions()
        {
            if ( _loadingSessions )
			{
				return;
			}
            MenuEntries.Clear();
            MenuEntries.Add( new Text( Font, "Loading..." ) );
            MenuIndex = 0;

            // The network query runs off the menu thread. The old list is disposed and replaced
            // under the lock that Update and OnJoin also take. DisposeSession takes the same lock
            // again, which C# allows on one thread.
            new Thread( () =>
                        {
                            NetworkSessionList sessions;

                            lock ( _lock )
                            {
                                sessions = PrilerelNetworkHandler.NetworkHandler.GetSessionList();
                                DisposeSession();
                                _sessions = sessions;
                                _loadingSessions = true;
                            }
                        } )
            .Start();
        }

        protected override void OnEdit(PlayerIndex playerIndex)
        {
            LoadSessions();
        }

        protected override void OnBumperLeft( PlayerIndex playerIndex )
        {
            SwitchList();
        }

        protected override void OnBumperRight( PlayerIndex playerIndex )
        {
            SwitchList();
        }

        private void SwitchList()
        {
            // When the friend manager accepts the switch, no new query is made: setting the flag
            // makes Update rebuild from the current sessions with the other filter.
            if ( !_loadingSessions && _friendManager.SwitchList() )
            {
                _loadingSessions = true;
            }
        }

        private void DisposeSession()
        {
            lock ( _lock )
            {
					      // A second call finds null and returns, so Dispose after a reload does
					      // not dispose the list again.
					      if ( _sessions == null )
					      {
						        return;
					      }
					      _sessions.Dispose();
					      _sessions = null;
            }
		    }

        protected override void Dispose()
        {
			base.Dispose();
			DisposeSession();
		}

		protected override void Update(GameTime gameTime)
        {
            if (_loadingSessions)
            {
                _loadingSessions = false;
                // Text of the selected entry before the rebuild, used to find the same session
                // again.
                string sel = string.Empty;
                var currentEntry = CurrentEntry;
                if (currentEntry != null)
                {
                    sel = currentEntry.Text;
                }
                MenuEntries.Clear();
                int newIndex = -1;
                float scrollWidth = ScrollWidth;
                lock (_lock)
                {
                foreach (var session in _sessions.List) 
                { 
                  if ( CanJoin( session ) )
                  {
                      var entry = new JoinEntry(Font, session, scrollWidth );
                      if (entry.Text == sel)
                      {
                          newIndex = MenuEntries.Count;
                      }

                      entry.OnSelected += OnJoin;
                      MenuEntries.Add(entry);
                  }
                }
                }
                // An empty list shows one placeholder at index 0. Otherwise the old entry's new
                // index wins, or else the index is clamped to the last entry. Example: index 4 of
                // 5 entries, rebuilt to 3 with no match, becomes 2.
                if (!MenuEntries.Any())
                {
                    MenuEntries.Add(new Text(Font, "No network games found"));
                    MenuIndex = 0;
                }
                else if (newIndex != -1)
                {
				    MenuIndex = newIndex; 
			    }
			    else if (MenuIndex >= MenuEntries.Count) 
                {
				    MenuIndex = MenuEntries.Count - 1; 
			    }
            }
            base.Update(gameTime);
        }

        private bool CanJoin( NetworkSessionInfo session )
        {
            // With the friend list selected, or when session property (0, 0) is set, only sessions
            // hosted by a friend are listed. Otherwise a session is listed unless property (0, 2)
            // is set.
            if ( _friendManager.FriendListSelected() || session.Properties( 0, 0 ) )
            {
                return _friendManager.IsFriend( session.HostGamertag );
            }
            return ! session.Properties( 0, 2 );
        }

        protected void OnJoin(object sender, PlayerIndexEventArgs args)
        {
            // The entries are about to be rebuilt, so a press on the old list is ignored.
            if (_loadingSessions)
            {
                return;
            }
            if ( PrilerelNetworkHandler.NetworkHandler.IsTrialMode )
            {
              DisplayOk( string.Empty, "Multiplayer during Trial Mode prohibited by service.", LookAndFeel.TitleYPos); 
              return;
            }
			// Held so the loader thread cannot dispose the session while a connecting screen is
			// built from it.
			lock (_lock)
			{
				var item = sender as JoinEntry;
				if ( item != null && item.Session != null )
				{
					Display( new ConnectingScreen( item.Session ) );
				}
			}
		}

        protected override void UpdateMenu(GameTime gameTime)
        {
            base.UpdateMenu( gameTime );
            _friendManager.Update( this, gameTime );
            // The connection manager is given SetSessionReload to start a fresh load.
            _connectionManager.Update( this, SetSessionReload, gameTime );
        }

        private void SetSessionReload()
        {
            LoadSessions( );
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            _friendManager.Draw( this, gameTime );
            _connectionManager.Draw( this, gameTime );
            Color color = Color.White * TransitionAlpha;
            SpriteBatch.DrawImage( _crew , color);
            SpriteBatch.DrawImage( _miningZones, color );
        }

        private void DeleteFolder(string folder)
        {
            // Storage access is callback based; the folder name is passed through as the
            // callback's state object.
            StorageContainerIO.UseStorageContainer( DeleteGameCallBack, folder );
        }

        /// <summary>
        /// Returns true when the folder is absent or deleted. Returns false when the storage or the
        /// name is missing, or when deletion throws, in which case the exception is logged.
        /// </summary>
        private bool DeleteGameCallBack(StorageContainerIO sc, object folder)
        {
            var name = folder as string;
            if (sc == null || name == null)
            {
                return false;
            }

            try
            {
                if ( sc.DirectoryExists( name ) )
                {
                    sc.DeleteDirectory( name );   
                }
                return true;
            }
            catch ( Exception ex )
            {
                Logger.Log( ex );
            }
            return false;
        }
    }
}
