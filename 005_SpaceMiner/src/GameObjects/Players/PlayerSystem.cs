/*
 * Keeps a static registry of players keyed by unique ID and guards it by locking the dictionary.
 * Players enter through GetPlayer when a gamer joins, or through Network_PlayerUpdate when an
 * unknown remote ID first reports in. Both paths also add the player to the world avatar list.
 * Fire messages look up the shooter and, when the held tool does not match the bullet type, equip
 * a new weapon of that type before firing. Update then keeps firing remote machine guns whose
 * trigger is held. ResetPlayers clears all of this when the network stops.
 */
using System.Collections.Generic;
using CaldeLix.Networking.Mobs;

using Microsoft.Xna.Framework;

using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;

using SpaceMiner.GameObjects.Items;
using SpaceMiner.IO;
using SpaceMiner.Networking.NetMessages;

using SpaceMiner.GameObjects.Bullets;

namespace SpaceMiner.GameObjects.Players
{
	public class PlayerSystem
	{
		private static                              Dictionary<int, Player>		_players = new Dictionary<int, Player>();
		private static Rifle _rifle = new Rifle("", 0.0f);
		private static Pistol _pistol = new Pistol("", 0.0f);
		private static MachineGun _machineGun = new MachineGun("", 0.0f);
		private static RocketLauncher _rocketLauncher = new RocketLauncher("", 0.0f);

		/// <summary>
		/// Only need to update remote players here. Local player is updated separately.
		/// </summary>
		/// <param name="gameTime"></param>
		public static void Update(GameTime gameTime)
		{
			float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;

			lock (_players)
			{
				foreach (Player player in _players.Values)
				{
					// The local player is skipped.
					if (player == Player.PlayerOne)
						continue;

					PlayerToolBase pb = player.GetTool();

					MachineGun mg = pb as MachineGun;
					// Continuous fire is driven here once per frame with the elapsed seconds while
					// the trigger is down; Net_ReceiveFireBegin and Net_ReceiveFireStop set and
					// clear the trigger.
					if (mg != null && mg.TriggerDown)
					{
						mg.Net_Fire(player, player.Camera.LookVector, elapsedSeconds);
					}
						
					player.UpdateAvatarPosition(gameTime);
				}
			}
		}

		/// <summary>
		/// This snapshot buffer is reused between calls; ResetPlayers replaces it.
		/// </summary>
		private static WorldAvatarListSnapShot avatarSnapshot = new WorldAvatarListSnapShot();
		/// <summary>
		/// Returns true if the ray hits any avatar other than the caller within _maxDistance. Each
		/// hit shrinks _maxDistance, so a later avatar only counts if it is closer. Example: with a
		/// limit of 10, hits at 8 and then 9 leave the limit at 8; the second hit is not counted,
		/// and the result is true.
		/// </summary>
		public static bool IntersectsWithAvatar(Vector3 source, Vector3 direction, float _maxDistance, WorldAvatar caller, bool tightCheck)
		{
			// The loop reads a copy, so changes to the live avatar list during the loop do not
			// affect it.
			WorldAvatarList.WorldAvatars.CopyList(avatarSnapshot);
			bool ret = false;
			for (int i = 0; i < avatarSnapshot.Length; ++i)
			{
				WorldAvatar ava = avatarSnapshot.UnsafeAccess(i);
				if (ava != caller)
				{
					BoundingBox playerBounds = ava.AvatarBounds(tightCheck);
					Ray ray = new Ray(source, direction);
					float? distance = ray.Intersects(playerBounds);
					if (distance.HasValue && distance.Value < _maxDistance)
					{
						_maxDistance = distance.Value;
						ret = true;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Network.
		/// </summary>
		/// <param name="msg"></param>
		public static void Network_PlayerUpdate(PlayerUpdateMessage msg)
		{
			Player player = null;
			bool found;
			lock (_players)
			{
				// The lookup and the insert share one lock, so two messages for the same new ID
				// create only one player.
				found = _players.TryGetValue(msg.PlayerUniqueId, out player);
				if (!found)
				{
					player = new Player(msg.Gamer_From, true);
					player.Position = msg.Position;
					_players[msg.PlayerUniqueId] = player;
					WorldAvatarList.WorldAvatars.AddWorldAvatar(player);
				}
			}
			
			// AnnouncePlayer runs after the lock is released.
			if (!found) //Not found so let Game know about this player.
			{
				SpaceMiner.GameWorld.AnnouncePlayer(player);
			}

			// A first message only creates the player at its position; NetworkUpdate is applied
			// from the second message on.
			if (found)
			{
				player.NetworkUpdate(msg);
			}
		}

		/// <summary>
		/// New Player is in town.
		/// </summary>
		public static Player GetPlayer(string worldName, PrilerelNetworkGamer gamer, NetworkMessage playerData)
		{
			Player retPlayer = null;

			// Three cases: the gamer is the host, giving the local host player; this machine hosts
			// a remote gamer, who is loaded from the world's Network subfolder; or this machine is
			// a client that received player data, which is unpacked and saved locally.
			if (gamer.IsHost)
			{
				retPlayer = new Player(gamer, false);
				LoadPlayer(retPlayer, worldName, gamer);
				Player.PlayerOne = retPlayer;
			}
			else if (PrilerelNetworkHandler.NetworkHandler.IsHost && !gamer.IsHost)
			{
				retPlayer = new Player(gamer, true);
				retPlayer.PlayerController.ResetForRespawn(0);
				
				LoadPlayer(retPlayer, worldName + "\\Network", gamer);
			}
			else if (!PrilerelNetworkHandler.NetworkHandler.IsHost && playerData != null)
			{
				retPlayer = new Player(gamer, false);
				retPlayer.UnpackMessage(playerData.Buffer);

				Player.PlayerOne = retPlayer;
				PlayerIO playerIO = new PlayerIO(retPlayer, gamer);
				playerIO.Save(worldName);
			}

			lock (_players)
			{
				// An existing player with the same ID has its avatar removed first, so the avatar
				// list holds one entry per ID.
				if (_players.TryGetValue(retPlayer.UniqueId, out Player player))
					WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
				WorldAvatarList.WorldAvatars.AddWorldAvatar(retPlayer);

				SpaceMiner.GameWorld.AnnouncePlayer(retPlayer);

				_players[retPlayer.UniqueId] = retPlayer;
			}

			return retPlayer;
		}

		private static void LoadPlayer(Player player, string worldDir, PrilerelNetworkGamer gamer)
		{
			PlayerIO playerIO = new PlayerIO(player, gamer);
			// When no save loads, default equipment is applied and saved at once; non-host players
			// are also moved to a spawn point.
			if (!playerIO.Load(worldDir))
			{
				Equipinator2000.DefaultEquip(player);
				playerIO.Save(worldDir);

				if(!gamer.IsHost)
					player.Position = GlobalHelpers.GetSpawnPoint();
			}

			// Setup runs whether or not the load succeeded.
			SetupNetworkPlayer(player, gamer);
		}

		private static void SetupNetworkPlayer(Player player, PrilerelNetworkGamer gamer)
		{
			if (player == null || gamer == null)
				return;

			SpecialDevConnection(player, gamer.Gamertag);

			// Observation mode is looked up by gamertag for non-host gamers only.
			if (!gamer.IsHost)
				player.ObservationMode = ObserverModeIO.GetObserverMode(gamer.Gamertag);
		}

		private static void SpecialDevConnection(Player player, string gamerTag)
		{
			// Developer gamertags get extra items in the inventory; nothing is equipped.
			if (XnaExtensions.IsDeveloper(gamerTag))
			{
				player.AddToInventory(ItemFactory.GetItem("Gravity Boots"));
				player.AddToInventory(ItemFactory.GetItem("Watchtower EnviroSuit-D"));
				player.AddToInventory(ItemFactory.GetItem("RJ-45"));
				player.AddToInventory(ItemFactory.GetItem("RJ-45"));
				player.AddToInventory(ItemFactory.GetItem("RJ-45"));
				player.AddToInventory(ItemFactory.GetItem("RJ-45"));
				player.AddToInventory(ItemFactory.GetItem("Nanotech Med", 100));
				player.AddToInventory(ItemFactory.GetItem("Nanotech Rad", 100));
				player.AddToInventory(ItemFactory.GetItem("Ice", 100));
				player.AddToInventory(ItemFactory.GetItem("Venator Eggs", 100));
			}
		}

		#region user interaction
		public static void Net_ReceiveFireOnce(Message_FireOnce fmsg)
		{
			lock (_players)
			{
				_players.TryGetValue(fmsg.PlayerID, out Player pl);
				PlayerToolBase pt = null;
				if (pl != null)
				{
					pt = pl.GetTool();

					// Example: a PistolBullet message for a player holding a rifle creates a
					// pistol, sets its owner, initializes it and makes it the tool before firing.
					// A bullet type not listed leaves the current tool in place.
					switch (fmsg.BulletType)
					{
						case Bullet.BulletType.PistolBullet:
							Pistol pistol = pt as Pistol;
							if (pistol == null)
							{
								pistol = new Pistol("", 0.0f);
								pistol.SetOwner(pl);
								pistol.Initialize();
								pl.SetTool(pistol);
								pt = pistol;
							}
							break;
						case Bullet.BulletType.RifleBullet:
							Rifle rifle = pt as Rifle;
							if (rifle == null)
							{
								rifle = new Rifle("", 0.0f);
								rifle.SetOwner(pl);
								rifle.Initialize();
								pl.SetTool(rifle);
								pt = rifle;
							}
							break;
						case Bullet.BulletType.RocketBullet:
							RocketLauncher rocketLauncher = pt as RocketLauncher;
							if (rocketLauncher == null)
							{
								rocketLauncher = new RocketLauncher("", 0.0f);
								rocketLauncher.SetOwner(pl);
								rocketLauncher.Initialize();
								pl.SetTool(rocketLauncher);
								pt = rocketLauncher;
							}
							break;
					}
				}
				// Continuous-fire tools are skipped here; they fire through Update after a
				// fire-begin message.
				if (pt != null && !pt.ContinuousFire)
				{
					// A single shot passes zero elapsed time.
					pt.Net_Fire(pl, fmsg.LookVector, 0);
				}
			}
		}

		public static void Net_ReceiveFireBegin(Message_FireBegin fbmsg)
		{
			lock (_players)
			{
				_players.TryGetValue(fbmsg.PlayerID, out Player pl);
				if (pl != null)
				{
					PlayerToolBase pt = pl.GetTool();
					MachineGun mg = pt as MachineGun;
					// A player not holding a machine gun is given one before the trigger is
					// pressed.
					if (mg == null)
					{
						mg = new MachineGun("", 0.0f);
						mg.SetOwner(pl);
						mg.Initialize();
						pl.SetTool(mg);
					}
					// With the trigger down, Update fires this gun every frame.
					mg.ResetTrigger(true);
				}
			}
		}

		public static void Net_ReceiveFireStop(Message_FireStop fsmsg)
		{
			lock (_players)
			{
				_players.TryGetValue(fsmsg.PlayerID, out Player pl);
				if (pl != null)
				{
					PlayerToolBase pt = pl.GetTool();
					MachineGun mg = pt as MachineGun;
					// If the player no longer holds a machine gun, the stop message has no effect.
					if (mg != null)
					{
						mg.ResetTrigger(false);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Apply damage from a Mob to the player it hit.
		/// </summary>
		public static void Net_MobHitPlayer(MobHitPlayer mhMsg)
		{
			lock (_players)
			{
				// Scans the values for the matching ID and stops at the first one; an unknown ID
				// applies no damage.
				foreach (Player p in _players.Values)
				{
					if(p.UniqueId == mhMsg.playerUID)
					{
						p.DoDamage(mhMsg.damage);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Send the local Player's Position to Everybody else.
		/// </summary>
		public static void SendPlayerPositions()
		{
			// Requires Player.PlayerOne, which GetPlayer sets.
			PrilerelNetworkHandler.NetworkHandler.SendMessageIO(Player.PlayerOne.PackUpdateMessage());
		}

		/// <summary>
		/// Reset on Network Stop.
		/// </summary>
		public static void ResetPlayers()
		{
			// Each player leaves the avatar list before the dictionary is cleared, and a fresh
			// snapshot replaces the old one.
			foreach (Player player in _players.Values)
				WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
			_players.Clear();
			avatarSnapshot = new WorldAvatarListSnapShot();
		}
	}
}
