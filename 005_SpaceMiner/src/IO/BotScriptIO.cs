namespace SpaceMiner.IO
{
    using System.Xml.Serialization;

    using SpaceMiner.GameObjects.BotScripts;

    /// <summary>
    /// The bot script i/o.
    /// </summary>
    public class BotScriptIO
    {
        /// <summary>
        /// The name.
        /// </summary>
        [XmlElement("Name")]
        public string Name;
        
        /// <summary>
        /// The script.
        /// </summary>
        [XmlElement("Script")]
        public string Script;
        
        /// <summary>
        /// The macro a.
        /// </summary>
        [XmlElement("MacroA")]
        public string MacroA;
        
        /// <summary>
        /// The macro b.
        /// </summary>
        [XmlElement("MacroB")]
        public string MacroB;

        /// <summary>
        /// The macro c.
        /// </summary>
        [XmlElement("MacroC")]
        public string MacroC;
        
        /// <summary>
        /// The macro d.
        /// </summary>
        [XmlElement("MacroD")]
        public string MacroD;
        
        /// <summary>
        /// The macro e.
        /// </summary>
        [XmlElement("MacroE")]
        public string MacroE;
        
        /// <summary>
        /// The macro f.
        /// </summary>
        [XmlElement("MacroF")]
        public string MacroF;
        
        /// <summary>
        /// The macro g.
        /// </summary>
        [XmlElement("MacroG")]
        public string MacroG;
        
        /// <summary>
        /// The macro h.
        /// </summary>
        [XmlElement("MacroH")]
        public string MacroH;
        
        /// <summary>
        /// The types.
        /// </summary>
        [XmlElement("Types")]
        public string[] Types;

        /// <summary>
        /// Initializes a new instance of the <see cref="BotScriptIO"/> class.
        /// </summary>
        public BotScriptIO()
        {
            // These defaults apply only where the XML lacks an element, because the serializer
            // fills fields after construction.
            this.Name = "New Script";
            // Empty strings rather than null keep unsaved macros and script text usable without
            // null checks.
            this.Script = this.MacroA = this.MacroB = this.MacroC = this.MacroD = this.MacroE = this.MacroF = this.MacroG = this.MacroH = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BotScriptIO"/> class.
        /// </summary>
        /// <param name="bb">
        /// The bb.
        /// </param>
        public BotScriptIO(BotScript bb)
        {
            this.Name = bb.Name;
            this.Script = bb.botScript;
            // Macros are read by letter A to H to match the eight Macro elements; the loader sets
            // them back with the same letters.
            this.MacroA = bb.GetMacro('A');
            this.MacroB = bb.GetMacro('B');
            this.MacroC = bb.GetMacro('C');
            this.MacroD = bb.GetMacro('D');
            this.MacroE = bb.GetMacro('E');
            this.MacroF = bb.GetMacro('F');
            this.MacroG = bb.GetMacro('G');
            this.MacroH = bb.GetMacro('H');
            // Types are saved by name only, so the loader must resolve each name through the item
            // factory; two entries with the same name stay two entries.
            this.Types = new string[bb.types.Length];
            for (int i = 0; i < bb.types.Length; i++)
            {
                // A null entry in types would throw here, so every slot must be filled before
                // saving.
                this.Types[i] = bb.types[i].Name;
            }
        }
    }
}
