/*
 * Keeps the list of bots and mirrors every add or remove into the shared world avatar list, so the
 * two collections stay in step. Bots are matched to their owning network gamer by unique ID. The
 * two network handlers create a NetworkBot the first time a rotation or position arrives for an
 * unknown owner, so the container fills itself from incoming messages.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Network;

namespace SpaceMiner.GameObjects
{
	public class BotContainer
	{
		private List<Bot> _bots = new List<Bot>();
		public int BotCount { get { return _bots.Count; } }
		public Bot GetBot(int botIndex) { return _bots[botIndex]; }

		/// <summary>
		/// Linear scan comparing gamer unique IDs; returns the first match, or null when no bot
		/// belongs to this owner.
		/// </summary>
		public Bot FindBot(PrilerelNetworkGamer owner)
		{
			foreach (Bot bot in _bots)
			{
				if (bot.Gamer.UniqueID == owner.UniqueID)
					return bot;
			}

			return null;
		}

		public void AddBot(Bot bot)
		{
			_bots.Add(bot);
			WorldAvatarList.WorldAvatars.AddWorldAvatar(bot);
		}

		public void RemoveBot(Bot bot)
		{
			_bots.Remove(bot);
			WorldAvatarList.WorldAvatars.RemoveWorldAvatar(bot);
		}

		public void InitNetworkGameAsHost(Player player)
		{
			foreach (Bot bot in _bots)
			{
				// Every bot gets the same Bot.BOT_ID value.
				bot.UniqueId = Bot.BOT_ID;
			}
		}

		public void StopSound()
		{
			foreach (Bot bot in _bots)
			{
				if (bot.soundCue != null && bot.soundCue.IsPlaying)
				{
					bot.soundCue.Stop(AudioStopOptions.Immediate);
				}
			}
		}

		public void AddToStorageOrDrop(BaseItem bi, PrilerelNetworkGamer botGamer)
		{
			Bot bot = FindBot(botGamer);
			// An item for an unknown bot owner is ignored: it is neither stored nor dropped.
			if (bot == null)
				return;
			
			bot.AddToStorageOrDrop(bi);
		}

		public void BotRotation_FromNetwork(float rotation, PrilerelNetworkGamer botOwner)
		{
			Bot bot = FindBot(botOwner);
			if(bot == null)
			{
				bot = new NetworkBot(botOwner);
				this.AddBot(bot);
			}

			// A bot created just above has its rotation set by the same message.
			bot.rotation = rotation;
		}

		public void BotPosition_FromNetwork(Vector3 position, PrilerelNetworkGamer botOwner)
		{
			Bot bot = FindBot(botOwner);
			if (bot == null)
			{
				bot = new NetworkBot(botOwner);
				this.AddBot(bot);
			}

			bot.Position = position;
		}
	}
}
