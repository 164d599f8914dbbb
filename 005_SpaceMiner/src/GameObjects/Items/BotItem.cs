/*
 * Hotbar item for a bot that can be sent out and called back. Each time Deployed is set to true it
 * creates a fresh DeployId, which RecallBot matches against each world bot's BotId. The alternate
 * action opens BotScreen when the bot is not deployed. Otherwise it asks for confirmation and, on
 * yes, flags the matching bot for removal. Deployment state and id are saved in XML.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.Audio;

namespace SpaceMiner.GameObjects.Items
{
    public class BotItem:BaseItem
    {
        #region Properties
        public Guid? DeployId { get; private set; }
        private bool _deployed;
        public bool Deployed 
        {
            get { return _deployed; }
            // Every switch to true creates a new Guid, even when already deployed, and false
            // clears it.
            set 
            { 
                _deployed = value;
                if (value)
                {
                    DeployId = Guid.NewGuid();
                }
                else
                {
                    DeployId = null;
                }
            }
        }
        public override string DrawName
        {
            get
            {
                if (Deployed)
                {
                    return "Bot-Deployed";
                }
                return base.DrawName;
            }
        }
        #endregion
        #region Constructor
        public BotItem()
        {
            // Cannot be dropped and lives on the hotbar.
            Name = "Bot";
            Droppable = false;
            HotbarItem = true;
        }
        #endregion

        public override bool Activate(Player player, Microsoft.Xna.Framework.GameTime gameTime, float deltaTime, bool isPrimary, Prilerel.PressState pressState, out bool remove)
        {
            remove = false;
            // Only the secondary action on the frame it is first pressed is handled; anything else
            // returns false.
            if (isPrimary || pressState != PressState.JustBeenPressed) return false;

            if (Deployed)
            {
                var messageScreen = Prilerel.Screens.Menu.MessageBox.Create(
                    "RECALL", "Are you sure you want to call the bot back?", Prilerel.Screens.Menu.MessageType.Alert);
                // No is preselected. RecallBot runs on any selection and checks the answer itself.
                messageScreen.DefaultSelection = "No";
                messageScreen.Selected += RecallBot;
                GameWorld.AddScreen(messageScreen);
            }
            else
            {
                AudioManager.PlaySound(SoundType.UI_RadioBtnB);
                GameWorld.AddScreen(new BotScreen(this));
            }



            
            // Both branches report the action as handled and never ask for the item to be removed.
            return true;
        }

        void RecallBot(object sender, Prilerel.Screens.Menu.PlayerIndexEventArgs e)
        {
            // On yes, scans the world's bots for the one whose BotId equals DeployId and flags it
            // for removal. Clearing Deployed also clears DeployId, so no later bot in the loop can
            // match, and if none matched, Deployed is cleared anyway. The box closes whatever the
            // answer.
            var messageResult = sender as Prilerel.Screens.Menu.MbMessage;
            if (messageResult == null) return;
            if (messageResult.IsYes)
            {
                for (int i = 0; i < GameWorld.GAMEWORLD._bots.BotCount; i++)
                {
                    var pBot = GameWorld.GAMEWORLD._bots.GetBot(i);
                    if (pBot.BotId==DeployId)
                    {
                        pBot.remove = true;
                        Deployed = false;
                    }
                }
                if (Deployed)
                {
                    Deployed = false;
                }
            }
            messageResult.Close();
        }

        protected override BaseItem Clone()
        {
            // Returns a fresh bot item that is not deployed and has no DeployId.
            return new BotItem();
        }

        public override string GetInformation(bool withName)
        {
            return string.Format("{0}\nOrigin: Unknown", base.GetInformation(withName));
        }

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            element.Add(new XAttribute("Deployed", Deployed));
            if (DeployId != null)
            {
                element.Add(new XAttribute("DeployId", DeployId.ToString()));
            }
            return element;
        }

        public override void Deserialize(XElement element)
        {
            // Deployed must be set before DeployId, because setting it to true creates a new Guid,
            // which the saved DeployId then replaces.
            Deployed = XmlUtils.GetBoolAttribute(element, "Deployed", false);
            string deployIdText = XmlUtils.GetAttribute(element, "DeployId", null);
            if (deployIdText != null)
            {
                DeployId = new Guid(deployIdText);
            }
            base.Deserialize(element);
        }
    }
}
