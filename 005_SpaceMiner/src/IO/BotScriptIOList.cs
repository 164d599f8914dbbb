namespace SpaceMiner.IO
{
    using System.Xml.Serialization;

    using SpaceMiner.GameObjects.BotScripts;

    using System.Collections.Generic;
    using SpaceMiner.GameObjects;

    /// <summary>
    /// The bot script i/o list.
    /// </summary>
    [XmlRoot]
    public class BotScriptIOList : Prilerel.IO.BaseIO
    {
        /// <summary>
        /// The bot script list.
        /// </summary>
        [XmlElement("BotScript")]
        public List<BotScriptIO> BotScriptList = new List<BotScriptIO>();

        /// <summary>
        /// Initializes a new instance of the <see cref="BotScriptIOList"/> class.
        /// </summary>
        public BotScriptIOList()
        {
            // The list is already empty from its initializer, so this Clear only guards against
            // any later change to the field's starting value.
            this.BotScriptList.Clear();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BotScriptIOList"/> class.
        /// </summary>
        /// <param name="BotScripts">
        /// The bot scripts.
        /// </param>
        public BotScriptIOList(Dictionary<string, BotScript> BotScripts)
        {
            this.BotScriptList.Clear();
            // Order in the file follows the dictionary's value order; names stay unique because
            // the keys were unique.
            foreach (BotScript bb in BotScripts.Values)
            {
                BotScriptList.Add(new BotScriptIO(bb));
            }
        }

        /// <summary>
        /// The initialize.
        /// </summary>
        public override void Initialize()
        {
            GameWorld GAMEWORLD = GameWorld.GAMEWORLD;
            foreach (BotScriptIO bb in this.BotScriptList)
            {
                // A fresh script is built for every entry, so a loaded script never shares state
                // with one already in the world.
                BotScript botScript = new BotScript();
                botScript.Name = bb.Name;
                botScript.botScript = bb.Script;
                // Macros A to H are restored one by one; a missing element arrives as null and is
                // passed to SetMacro unchanged.
                botScript.SetMacro('A', bb.MacroA);
                botScript.SetMacro('B', bb.MacroB);
                botScript.SetMacro('C', bb.MacroC);
                botScript.SetMacro('D', bb.MacroD);
                botScript.SetMacro('E', bb.MacroE);
                botScript.SetMacro('F', bb.MacroF);
                botScript.SetMacro('G', bb.MacroG);
                botScript.SetMacro('H', bb.MacroH);

                // A file without Types leaves the script's default types untouched.
                if (bb.Types != null)
                {
                    botScript.types = new VoxelTypeItem[bb.Types.Length];
                    for (int i = 0; i < bb.Types.Length; i++)
                    {
                        // Each saved name is looked up again through the factory; the cast throws
                        // if the item returned is not a VoxelTypeItem.
                        botScript.types[i] = (VoxelTypeItem)ItemFactory.GetItem(bb.Types[i]);
                    }
                }

                // add to game
                if (GAMEWORLD.botPrograms.ContainsKey(botScript.Name))
                {
                    GAMEWORLD.botPrograms[botScript.Name] = botScript;
                }
                else
                {
                    GAMEWORLD.botPrograms.Add(botScript.Name, botScript);
                }
            }
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        protected override string Filename
        {
            get
            {
                // The base class uses this name to locate the save file.
                return "BotScripts";
            }
        }

        /// <summary>
        /// The deserialize.
        /// </summary>
        /// <param name="deserialized">
        /// The deserialized.
        /// </param>
        protected override void Deserialize(object deserialized)
        {
            BotScriptIOList bsio = deserialized as BotScriptIOList;
            if (bsio != null)
            {
                // Only a successfully cast result is taken; anything else keeps the current list.
                this.BotScriptList = bsio.BotScriptList;
            }
        }
    }
}
