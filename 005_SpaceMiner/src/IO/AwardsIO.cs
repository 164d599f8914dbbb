/*
 * Saves and restores which awards have been earned. An AwardListIO is built from the award
 * dictionary, one AwardIO per award, and is marked for XML serialisation under the file name
 * Awards. After loading, Deserialize takes over the list that was read, and Initialize copies each
 * Awarded flag back to the matching award.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Statistics;
using Prilerel;
using AwardSystem = Prilerel.AwardSystem;
using Prilerel.IO;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class AwardListIO : BaseIO
    {
        [XmlElement("AwardList")]
        public List<AwardIO> AwardList = new List<AwardIO>();

        public AwardListIO()
        {
            AwardList.Clear();
        }

        public AwardListIO(Dictionary<string, AwardSystem.Awards> awards)
        {
            AwardList.Clear();

            foreach (AwardSystem.Awards aa in awards.Values)
            {
                AwardList.Add(new AwardIO(aa));
            }
        }

        public override void Initialize()
        {
            AwardManager awardManager = GameWorld.GAMEWORLD.AwardManager;

            foreach (AwardIO aio in AwardList)
            {
                // Entries whose title is not in AwardLookup are skipped. Only the Awarded flag is
                // applied; title, description and value stay as the manager has them.
                if (awardManager.AwardLookup.ContainsKey(aio.Title))
                {
                    awardManager.AwardLookup[aio.Title].Awarded = aio.Awarded;
                }
            }
        }

        protected override string Filename
        {
            get { return "Awards"; }
        }

        protected override void Deserialize(object deserialized)
        {
            AwardListIO aio = deserialized as AwardListIO;
            // Anything other than an AwardListIO leaves the current list unchanged.
            if (aio == null) return;
            AwardList = aio.AwardList;
        }
    }

    public class AwardIO
    {
        [XmlElement("Title")]
        public string Title;

        [XmlElement("Description")]
        public string Description;

        [XmlElement("Value")]
        public int Value;

        [XmlElement("Awarded")]
        public bool Awarded;


        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create entries while
        /// reading.
        /// </summary>
        public AwardIO()
        {
            Title = Description = "";
            Value = 0;
            Awarded = false;
        }

        public AwardIO(AwardSystem.Awards aa)
        {
            Title = aa.AwardTitle;
            Description = aa.AwardDescription;
            Value = aa.AwardValue;
            Awarded = aa.Awarded;
        }
    }
}
