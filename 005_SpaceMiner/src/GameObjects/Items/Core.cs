/*
 * Describes a core item: a power sink that carries a processing power and a level, draws at 0.8
 * scale with stackable rendering, clones into a new Core with the same name, power and level, and
 * stores its processing power as an XML attribute next to whatever the base class writes.
 */
using System.Xml.Linq;
using Prilerel.IO;
using Prilerel.Primitive;
using SpaceMiner;
using Microsoft.Xna.Framework;

namespace SpaceMiner.GameObjects.Items
{
	public class Core : PowerSink
	{
		public int ProcessingPower { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Core name</param>
		/// <param name="processingPower">The processing power provided</param>
		/// <param name="level">The level of the core</param>
		public Core(string name, int processingPower, int level)
			: base(name, ZalbeTo.VoxelType.CORE, 1000)
		{
			ProcessingPower = processingPower;
			Level = level;
		}

		public override void Initialize()
		{
			Scale = 0.8f;
			StackableRendering = true;
		}

		protected override BaseItem Clone()
		{
			return new Core(Name, ProcessingPower, Level);
		}

		public override BaseModel Model { get { return BaseModel.GetModel("CORE"); } }

		#region Editor
		//Empty constructor for the editor
		public Core() { }

		public override XElement Serialize(string elementName)
		{
			XElement element = base.Serialize(elementName);
			element.Add(new XAttribute("ProcessingPower", ProcessingPower));
			return element;
		}

		public override void Deserialize(XElement element)
		{
			// An element without the attribute gets a processing power of 1, and the base fields
			// are read only after it.
			ProcessingPower = XmlUtils.GetIntAttribute(element, "ProcessingPower", 1);
			base.Deserialize(element);
		}
		#endregion
	}
}
