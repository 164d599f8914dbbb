/*
 * Shows HUD messages as a scrolling log with a typewriter reveal. AddMessage word-wraps text into
 * lines and appends them to a static queue shared by all instances. Each Update takes one queued
 * line at a time, reveals it character by character with a random trailing letter, then moves it
 * to the front of a history list. History lines fade over 30 minutes of gameplay time and are
 * dropped after that. Draw puts the line being typed at the base position and stacks the history
 * above it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using static Prilerel.GlobalHelpers;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Hud
{
    public class HudMessageItem
    {
        public string message;
        public float alpha;
        public float speed;
        public DateTime createdTime;
        public HudMessageItem(String Message)
        {
            message = Message;
            alpha = 1;
            // Default reveal speed is 15 characters per second; createdTime stays at MaxValue
            // until the line joins the history in Update.
            speed = 15;
            createdTime = DateTime.MaxValue;
        }
        public HudMessageItem(String Message, Single Speed)
        {
            message = Message;
            alpha = 1;
            speed = Speed;
            createdTime = DateTime.MaxValue;
        }
    }
    class HudMessageBox : HudItem
    {
        /// <summary>
        /// Static, so lines queued through the static AddMessage methods reach whichever box
        /// instance updates next.
        /// </summary>
        static List<HudMessageItem> messageQueue = new List<HudMessageItem>();

        List<HudMessageItem> messages = new List<HudMessageItem>();

        HudMessageItem currentItem;
        String currentLine;
        Single currentTime;

        static SpriteFont _font;
        Vector2 position;
        Texture2D background;

        public HudMessageBox()
        {
            OffWhenFocusLost = true;
            position = new Vector2(80, 450);
        }

        public static void AddMessage(String msg, Single speed)
        {
            // Messages are dropped until LoadContent has set the font, because wrapping needs it.
            if (_font == null)
                return;

            string com = WordWrapper.WrapText(_font, msg, 350);
            // Drops the last two characters of the wrapped text before splitting it into one queue
            // entry per line.
            com = com.Substring(0, com.Length - 2);

            foreach (var msg2 in com.Split('\n'))
            {
                var item = new HudMessageItem(msg2, speed);
                messageQueue.Add(item);
            }
        }

        public static void ClearQueue()
        {
            messageQueue.Clear();
        }

        public static void AddMessage(String msg)
        {
            if (_font == null)
                return;
       
            string com = WordWrapper.WrapText(_font, msg , 350);
            com = com.Substring(0, com.Length - 2);

            foreach (var msg2 in com.Split('\n'))
            {
                var item = new HudMessageItem(msg2);
                messageQueue.Add(item);
            }
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            // The font passed in is ignored; the shared TinyFont is used both for wrapping and for
            // drawing.
            _font = GameFonts.TinyFont;
            background = contentManager.Load<Texture2D>(@"HUD\Actions_Window");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (currentItem == null && messageQueue.Count > 0)
            {
                currentItem = messageQueue[0];
                currentTime = 0;
                messageQueue.RemoveAt(0);

                // Once the last queued line has been taken, the FirstAidMed tutorial is shown.
                if (messageQueue.Count == 0) { GameWorld.ShowTutorial(TutorialTypes.FirstAidMed); }
            }

            if (currentItem != null)
            {
                currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // A line that was fully shown on the previous update is stamped with the gameplay
                // time and pushed to the front of the history, freeing the slot for the next
                // queued line.
                if (currentLine == currentItem.message)
                {
                    currentItem.createdTime = GameWorld.GAMEWORLD.gameplayTime;
                    messages.Insert(0, currentItem);
                    currentItem = null;
                    currentLine = null;
                }
                else { 
                    // A line takes length / speed seconds to reveal; a 30-character line at speed
                    // 15 finishes after 2 seconds.
                    if (currentTime >= currentItem.message.Length / currentItem.speed) {
                        currentLine = currentItem.message;
                    }
                    else
                    {
                        int randomCharacter = GlobalRandom.Next(0, 26);
                        // 97 is 'a', so the trailing character is a random lowercase letter from a
                        // to z; the prefix length is elapsed seconds times speed, truncated.
                        char buff = (char)(97 + randomCharacter);

                        currentLine = currentItem.message.Substring(0, (int)(currentTime * currentItem.speed)) + buff;
                    }
                }
            }


            // Only one entry, index 15, is removed per update, so the history is trimmed back to
            // 15 lines one at a time.
            if (messages.Count > 15)
            {
                messages.RemoveRange(15, 1);
            }

            for (Int32 i = 0; i < messages.Count; i++ ){
                HudMessageItem item = messages[i];

                if (item.createdTime.AddMinutes(30) > GameWorld.GAMEWORLD.gameplayTime)
                {
                    // Alpha falls linearly with gameplay minutes since creation; after 15 minutes
                    // it is 0.5, and it reaches 0 at 30.
                    item.alpha = 1 - MathHelper.Clamp((Single)Math.Abs((item.createdTime - GameWorld.GAMEWORLD.gameplayTime).TotalMinutes / 30), 0, 1);
                }
                else
                {
                    messages.RemoveAt(i);
                    // Steps the index back so the entry that shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Color color = new Color(12, 144, 246);

            Vector2 pos = position;

            if (currentLine != null)
            {
                // Draws a black copy offset one pixel left and down first, giving the text a drop
                // shadow.
                spriteBatch.DrawString(_font, currentLine, pos + new Vector2(-1, 1), Color.Black);
                spriteBatch.DrawString(_font, currentLine, pos, color);
                // Each earlier line goes 20 px higher, so the newest history line sits just above
                // the line being typed.
                pos.Y -= 20;
            }

            foreach (HudMessageItem item in messages)
            {
                spriteBatch.DrawString(_font, item.message, pos + new Vector2(-1, 1), Color.Black * item.alpha);
                spriteBatch.DrawString(_font, item.message, pos, color * item.alpha);

                pos.Y -= 20;
            }
        }
    }
}
