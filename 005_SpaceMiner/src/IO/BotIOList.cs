/*
 * Saves the world's bots as a list of BotIO records under the file name "Bots" and rebuilds them
 * on load. The BotContainer constructor copies each bot by index. After loading, Deserialize takes
 * the parsed list, and Initialize turns each record into a Bot and adds it to the current
 * GameWorld. Initialize therefore only has an effect once a world exists.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SpaceMiner.GameObjects;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using static Prilerel.Network.PrilerelNetworkHandler;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class BotIOList : BaseIO
    {
        [XmlElement("Bot")]
        public List<BotIO> BotList = new List<BotIO>();

        //for serialization
        public BotIOList()
        {
            BotList.Clear();
        }

        //for xmlizing
        public BotIOList(BotContainer bots)
        {
            BotList.Clear();
            // Records keep the container's index order, from 0 to BotCount − 1.
            for (int count = 0; count < bots.BotCount; count++)
            {
                BotList.Add(new BotIO(bots.GetBot(count)));
            }
        }

        public override void Initialize()
        {
            foreach (BotIO botIO in BotList)
            {
                // Each rebuilt bot gets a new array of ten empty item slots, not items from the
                // record. Its owner is the local gamer.
                Bot newBot = new Bot(botIO.Position.GetVector3(), botIO.Facing.GetVector3(), botIO.Command, new VoxelTypeItem[10], NetworkHandler.ThisGamer)
                {
                    newPosition = botIO.NewPosition.GetVector3(),
                    newFacing = botIO.NewFacing.GetVector3(),
                    botActionCursor = botIO.ActionCursor,
                    repeat = botIO.Repeat,
                    BotId = botIO.BotId
                };

                GameWorld world = GameWorld.GAMEWORLD;
                // With no world, the loop stops at the first record, so no bot is added.
                if (world == null) { return; }
                newBot.UpdateSound();
                world._bots.AddBot(newBot);
            }
        }
        
        protected override string Filename { get { return "Bots"; } }

        /// <summary>
        /// A result that isn't a BotIOList is ignored, and the current list stays.
        /// </summary>
        protected override void Deserialize(object deserialized)
        {
            BotIOList list = deserialized as BotIOList;
            if(list != null)
                BotList = list.BotList;
        }
    }
}
