using System;
using System.IO;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    /// <summary>
    /// Shows the news shipped with the game, Content\News.txt: a line starting with '#' is a
    /// heading. Without the file it says there is no news.
    /// </summary>
    public class NewsDialog : FadeDialog
    {
        private const string NewsFile = "Content/News.txt";

        public NewsDialog()
            : base("NEWS")
        {
            SetWidth(550f);
            SetHeight(400f);
            YPosition = TitleYPos;
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            base.LoadContent();

            string[] lines;
            try
            {
                using (var reader = new StreamReader(TitleContainer.OpenStream(NewsFile)))
                {
                    lines = reader.ReadToEnd().Replace("\r", string.Empty).Split('\n');
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                lines = new[] { "No news is available." };
            }

            foreach (var line in lines)
            {
                bool header = line.StartsWith("#");
                AddText(header ? line.Substring(1).Trim() : line, header);
            }
        }
    }
}
