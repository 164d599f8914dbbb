using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.AwardSystem;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Screens;

namespace SpaceMiner.Statistics
{
    /// <summary>
    /// Awards manager controls all Awarded logic
    /// </summary>
    public class AwardManager
    {

        /// <summary>
        /// unordered maps to keep track of all the Awards
        /// that the player can win
        /// </summary>
        public Dictionary<string, Awards> AwardLookup = new Dictionary<string, Awards>();
        /// <summary>
        /// Queue of popups; only the first one is updated and drawn, so awards won in the same
        /// check are shown one after another.
        /// </summary>
        public List<AwardPopup> AwardPopups = new List<AwardPopup>();

        public float posHeight, posWidth;
        public double AwardFadeTimer = 0;
        public bool startTimer = false;
        public bool stopTimer = true;

        private List<Awards> awarded = new List<Awards>();
        private float delay;

        #region Methods


        /// <summary>
        /// initializes the awards, finds all classes that are
        /// implmentations of the Awards class
        /// </summary>
        public void InitializeAwards()
        {
            // Screen position given to every popup.
            posHeight = 375;
            posWidth = 415;
            
            // get Awards references
            var awards = from type in Assembly.GetCallingAssembly().GetTypes()
                         where type.IsSubclassOf(typeof(Awards))
                            && !type.IsAbstract
                         select type;

            // Add awards to lookup
            foreach (Type type in awards)
            {
                // Requires a public parameterless constructor; a concrete award without one makes
                // CreateInstance throw.
                Awards a = Activator.CreateInstance(type) as Awards;

                // Add throws on a duplicate title, so two awards with the same AwardTitle stop
                // initialization.
                if (a != null)
                    AwardLookup.Add(a.AwardTitle, a);
            }
        }


        /// <summary>
        /// iterate through Awards check to see if 
        /// prerequisites are met
        /// </summary>
        public void ProcessAwards()
        {
            // Granting is deferred to a second pass, so award state is not changed while the
            // values of AwardLookup are being enumerated.
            this.awarded.Clear();

            // for each unawarded awards
            foreach (Awards a in AwardLookup.Values)
            {
                if (!a.Awarded && a.CheckFulfilled())
                {
                    awarded.Add(a);

                    // instantiate an AwardPopup
                    AwardPopup popup = new AwardPopup(a, new Vector2(posWidth,posHeight));

                    AwardPopups.Add(popup);
                }
            }

            // update each awarded award value
            foreach (var award in awarded)
            {
                AwardLookup[award.AwardTitle].GrantAward();
            }

        }
        

        /// <summary>
        /// update method -- used to process awards
        /// every second
        /// 
        /// also updates the awards popup
        /// </summary>
        /// <param name="gametime"></param>
        public void Update(GameTime gametime)
        {
            // On a network game only the host checks awards and shows popups; clients skip all of
            // it.
            if (NetworkHandler.IsNetworkGame && !NetworkHandler.IsHost)
            {
                return;
            }
            
            delay += (float)gametime.ElapsedGameTime.TotalSeconds;

            // Checks stats about once per second instead of every frame. Resetting to zero drops
            // the overshoot, so the interval drifts slightly longer.
            if (delay > 1f)
            {
                // check stats
                this.ProcessAwards();
                delay = 0f;
            }

            // update awards popup
            if (AwardPopups.Count > 0)
            {
                AwardPopups[0].Update(gametime);

                // Each popup stays for just over five seconds of its own duration before the next
                // one in the queue starts.
                if (AwardPopups[0].duration > 5f)
                    AwardPopups.RemoveAt(0);
            }

        }

       
        /// <summary>
        /// draw method -- simple draws an AwardPopup object
        /// to the screen
        /// </summary>
        /// <param name="spritebatch"></param>
        /// <param name="gametime"></param>
        public void Draw(SpriteBatch spritebatch, GameTime gametime)
        {
            if (AwardPopups.Count > 0)
                AwardPopups[0].Draw(spritebatch, gametime);
        }

        #endregion
    } 
}
