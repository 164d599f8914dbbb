/*
 * Wraps the deploying player's network gamer, so a bot reports the owner's host status and unique
 * id but its own name, the owner's gamertag with "Bot:" in front, and marks itself as a bot.
 */
#region References
using System;
using Microsoft.Xna.Framework.GamerServices;
using Prilerel.Network;
#endregion

namespace SpaceMiner.GameObjects
{
    public class BotGamer : PrilerelNetworkGamer
    {
        PrilerelNetworkGamer _owner;

        public override bool IsHost { get { return _owner.IsHost; } }
        public override string Gamertag { get { return _botTag; } }
        public override string DisplayName { get { return _botTag; } }
        public override object Tag { get { return null; } }
        public override int UniqueID { get { return _owner.UniqueID; } }
        public override bool IsBot { get { return true; } }

        string _botTag = string.Empty;

        public BotGamer(PrilerelNetworkGamer owner)
        {
            _owner = owner;
            // An owner tag "Miner" gives "Bot:Miner".
            _botTag = String.Format("Bot:{0}",owner.Gamertag);
        }
    }
}
