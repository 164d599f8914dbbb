/*
 * Tracks a battery's charge against its capacity, which is held in Power. Recharge and Consume
 * fill the charge up to that capacity, and Discharge takes charge out; once the charge falls below
 * 70% of capacity, Discharge calls the energy tutorial. Setting Power also sets PowerUse. XML
 * saves the exact charge, while Pack and UnPack send only one byte holding the fraction, which
 * UnPack scales by the current Power.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Linq;
using Prilerel;
using Prilerel.IO;
using Prilerel.Render;

namespace SpaceMiner.GameObjects.Items
{
    public class Battery : Gear, ILoad
    {
        public int Level { get; private set; }
        private int _power;
        public int Power
        {
            get
            {
                return _power;
            }
            set
            {
                _power = value;
                // For example, a capacity of 600 gives a PowerUse of 0.01.
                _powerUse = _power / 60000.0f;
            }
        }

        private float _powerUse;
        private float _availablePower;

		public void Recharge()
		{
			_availablePower = _power;
		}

		/// <summary>
		/// Adds the offered power, clamps the charge at capacity and hands the surplus back through
		/// the ref argument. With capacity 250, charge 200 and an offer of 80, the charge becomes
		/// 250 and power is left at 30.
		/// </summary>
		public void Recharge(ref float power)
		{
			_availablePower += power;

			float overFill = _availablePower - _power;

			if (overFill > 0.0f) _availablePower = _power;

			power = (float)Math.Max(overFill, 0.0f);
		}

		public Battery(string name, int kilowatts)
			: base(name, GearType.Battery)
		{
			_availablePower = Power = kilowatts;
			SetLevel(kilowatts);
		}

		/// <summary>
		/// Any capacity other than 250, 400 or 600 falls to level 1.
		/// </summary>
		private void SetLevel(int kilowatts)
		{
			switch (kilowatts)
			{
				case 250:
					Level = 1;
					break;
				case 400:
					Level = 2;
					break;
				case 600:
					Level = 3;
					break;
				default:
					Level = 1;
					break;
			}
		}

		/// <summary>
		/// A request larger than the remaining charge returns false and leaves the charge
		/// unchanged.
		/// </summary>
		public bool Discharge(float power)
		{
			if (power > _availablePower)
			{
				return false;
			}

			_availablePower -= power;

			if ((_availablePower / Power) < 0.7)
				ShowTutorial(TutorialTypes.Energy);

			return true;
		}

		/// <summary>
		/// Takes only the missing amount and subtracts it from the caller's power. With capacity
		/// 400, charge 350 and an offer of 100, it takes 50, leaves 50 and returns true.
		/// </summary>
		public bool Consume(ref float power)
		{
			if (_availablePower >= Power)
				return false;

			float consumed = (float)Math.Min(Power - _availablePower, power);
			_availablePower += consumed;
			power -= consumed;
			return consumed > 0;
		}

		public float PowerUse
		{
			get { return _powerUse; }
		}

		public float PercentPower
		{
			get { return NormalizedAmount * 100.0f; }
		}

		public float PowerAmount
		{
			get { return _availablePower; }
		}

		public override float NormalizedAmount
		{
			// When Power is zero, this division gives NaN or infinity.
			get { return (_availablePower / Power); }
		}

        protected override BaseItem Clone()
        {
            return new Battery(Name, Power);
        }

		public override string GetInformation(bool withName)
		{
			return string.Format("{0}Power: {1}KwH\nCharge: {2}%", base.GetInformation(withName), Power, (int)PercentPower);
		}

		public Battery()
		{
		}

		public override XElement Serialize(string elementName)
		{
			XElement battery = base.Serialize(elementName);

			battery.Add(new XAttribute("Power", Power));
			battery.Add(new XAttribute("AvailablePower", _availablePower));

			return battery;
		}

		public override void Deserialize(XElement element)
		{
			// Power is set first, because SetLevel reads it and the setter also updates PowerUse.
			Power = element.GetIntAttribute("Power", 0);
			SetLevel(Power);
			_availablePower = element.GetFloatAttribute("AvailablePower", 0f);
			base.Deserialize(element);
		}

		public override void Pack(DynamicCustomBinaryBuffer buffer)
		{
			base.Pack(buffer);
			// The cast truncates the value, so half charge is sent as 127.
			buffer.Write((byte)(NormalizedAmount * 255.0f));
		}

		public override void UnPack(DynamicCustomBinaryBuffer buffer)
		{
			base.UnPack(buffer);
			float charge = buffer.ReadByte() / 255.0f;
			// The charge comes back in steps of 1/255 of capacity.
			_availablePower = Power * charge;
		}
    }
}
