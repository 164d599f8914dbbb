/*
 * Saves which tutorials have been shown, as a list of index and shown pairs under the file name
 * "Tutorials". One constructor builds the list from a TutorialManager's Shown array. Deserialize
 * replaces the list with the one read, and Initialize then spreads it into a 24-slot array stored
 * on GlobalHelpers.tutorialsTemp.
 */
using System;
using System.Collections.Generic;
using Prilerel.IO;
using System.Xml.Serialization;
using Prilerel;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class TutorialListIO : BaseIO
    {
        [XmlElement("TutorialList")]
        public List<TutorialIO> TutorialList = new List<TutorialIO>();

        [XmlIgnore]
		private bool showTutorials;

        public TutorialListIO()
        {
            TutorialList.Clear();
            showTutorials = true;
        }

        public TutorialListIO(TutorialManager tutorials)
        {
            TutorialList = new List<TutorialIO>();
            TutorialList.Clear();

            for (int i = 0; i < tutorials.Shown.Length; i++)
            {
                TutorialList.Add(new TutorialIO(i, tutorials.Shown[i]));
            }

            showTutorials = !TutorialManager.StopShowing;
        }

        public override void Initialize()
        {
            // Each index must be between 0 and 23, or the array access throws. Slots that have no
            // entry stay false.
            bool[] shown = new bool[24];

            foreach (TutorialIO io in TutorialList)
            {
                shown[io.Index] = io.Shown;
            }

			GlobalHelpers.tutorialsTemp = shown;
        }

        protected override string Filename
        {
            get { return "Tutorials"; }
        }

        protected override void Deserialize(object deserialized)
        {
            TutorialListIO read = deserialized as TutorialListIO;
            // If the object read is not a TutorialListIO, the current list is kept.
            if (read == null) return;

            this.TutorialList = read.TutorialList;
        }
    }

    public class TutorialIO
    {
        [XmlElement("Index")]
        public int Index;
        /// <summary>
        /// Saved files use the element name Snown, so renaming it would stop stored values from
        /// loading.
        /// </summary>
        [XmlElement("Snown")]
        public bool Shown;

        public TutorialIO()
        {
            // An entry still at index -1 would throw in Initialize.
            Index = -1;
            Shown = false;
        }

        public TutorialIO(int index, bool shown)
        {
            Index = index;
            Shown = shown;
        }
    }
}
