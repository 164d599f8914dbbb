/*
 * Models a gas tank as an item whose remaining Time is measured in hours against a fixed Capacity,
 * and exposes the fill level as a fraction and as a whole percentage. Fill and Use move hours in
 * and out and hand back whatever did not fit or could not be covered. The state is saved as XML
 * attributes, while Pack/UnPack send only a single byte of fill level and rebuild Time from the
 * receiver's own Capacity.
 */
using System;
using System.Xml.Linq;
using Prilerel.IO;
using Prilerel.GameObjects.Cameras;
using Prilerel.GameObjects.Hud;
using Microsoft.Xna.Framework;
using Prilerel.GameObjects.CompositeElements;

namespace SpaceMiner.GameObjects.Items
{
    public class Tank : Gear
    {
        const string XmlCapacity = "Capacity";
        const string XmlTime = "Time";
        const string XmlContents = "Contents";

        public float Capacity { get; private set; }
        public float Time { get; private set; }

        /// <summary>
        /// Truncated percentage returned as a float, e.g. Time 1 of Capacity 4 gives 0.25 * 100 =
        /// 25.
        /// </summary>
        public float Amount
        {
            get { return (int)(NormalizedAmount * 100.0f); }
        }
        /// <summary>
        /// Fraction of capacity left, normally 0 to 1; a zero Capacity gives a float NaN or
        /// infinity rather than an exception.
        /// </summary>
        public override float NormalizedAmount
        {
            get { return Time / Capacity; }
        }

        public GasType Contents { get; set; }
        /// <summary>
        /// The time argument becomes the capacity, and the fill is clamped to it, so fillAmount 10
        /// with time 4 yields a full tank of 4 hours.
        /// </summary>
        public Tank(string name, GasType gasType, float time, float fillAmount)
            : base(name, GearType.Tank)
        {
            Capacity = time;
            Contents = gasType;
            Time = Math.Min(time, fillAmount);
        }
        /// <summary>
        /// A clone always starts full, whatever this tank currently holds.
        /// </summary>
        protected override BaseItem Clone()
        {
            return new Tank(Name, Contents, Capacity, Capacity);
        }

        public void Fill()
        {
            Time = Capacity;
        }

        /// <summary>
        /// Adds hours and writes back the part that did not fit, e.g. Capacity 4, Time 3, time 2
        /// leaves Time 4 and time 1.
        /// </summary>
        public void Fill(ref float time)
        {
            var max = Capacity - Time;
            if (time > max)
            {
                Time = Capacity;
                time = time - max;
            }
            else
            {
                Time += time;
                time = 0;
            }
        }

        /// <summary>
        /// Uses a small threshold rather than zero so floating-point leftovers from Use still count
        /// as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return Time < 0.001;
        }

        /// <summary>
        /// Draws hours from the tank and returns true only when the whole request was covered;
        /// otherwise the tank is drained and hours keeps the shortfall, e.g. Time 1, hours 3 leaves
        /// Time 0 and hours 2. Every call that leaves under a third of capacity shows the air
        /// tutorial again.
        /// </summary>
        public virtual bool Use(ref float hours)

        {
            bool ret = false;
            if (Time >= hours)
            {
                Time -= hours;
                ret = true;
                hours = 0;
            }
            else
            {
                hours -= Time;
                Time = 0;
            }
            if(Time<(Capacity/3.0))
                ShowTutorial(TutorialTypes.Air);
            return ret;
        }

        public override string ToString()
        {
            return string.Format("{0} : {1}% of {2} hours", Name, (int)this.Amount, Capacity);
        }
        public override string GetInformation(bool withName)
        {
            return string.Format("{2}Capacity: {0} Hours\nRemaining: {1}%", Capacity, (int)Amount,
                base.GetInformation(withName));
        }

        #region Serialization


        public Tank()
        {

        }
        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);

            element.Add(new XAttribute(XmlCapacity, Capacity));
            element.Add(new XAttribute(XmlTime, Time));
            element.Add(new XAttribute(XmlContents, (int)Contents));

            return element;
        }
        public override void Deserialize(XElement element)
        {
            this.Capacity = XmlUtils.GetFloatAttribute(element, XmlCapacity, 2.0f);
            this.Time = XmlUtils.GetFloatAttribute(element, XmlTime, 0.0f);
            this.Contents = (GasType)XmlUtils.GetIntAttribute(element, XmlContents, 0);
            base.Deserialize(element);
        }
        #endregion
        #region Networking
        /// <summary>
        /// Only the fill level travels, quantised to 256 steps, so a half-full tank is sent as 127.
        /// </summary>
        public override void Pack(DynamicCustomBinaryBuffer buffer)
        {
            base.Pack(buffer);
            buffer.Write((byte)(this.NormalizedAmount * 255.0f));
        }

        /// <summary>
        /// Rebuilds Time from the received fraction, which relies on Capacity already being correct
        /// on this side.
        /// </summary>
        public override void UnPack(DynamicCustomBinaryBuffer buffer)
        {
            base.UnPack(buffer);
            var nm = buffer.ReadByte() / 255.0f;
            this.Time = Capacity * nm;
        }
        #endregion
    }
}
