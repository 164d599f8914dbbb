/*
 * Saves and restores one player's state: camera rotation, position and the statistics held by the
 * player's logger. Building from a Player copies that live state into public XML-serialized
 * fields, and the player also writes its own data into a separate "Data" element. On load,
 * Deserialize(object) copies the serialized fields into this instance. Deserialize(XElement)
 * passes the raw element to the player and then remaps it by the stored assembly version.
 * Initialize pushes whatever the fields hold at that moment back into the player's controller and
 * logger, so it applies loaded values only when it runs after Deserialize(object).
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Prilerel;
using SpaceMiner.GameObjects;
using SpaceMiner.Statistics;
using Prilerel.IO;
using Prilerel.Network;

namespace SpaceMiner.IO
{
    [XmlRoot]
    public class PlayerIO : BaseIO
    {
        /// <summary>
        /// Only the player-taking constructors set this. An instance built with the parameterless
        /// constructor has it null, so Initialize, AddExternalSerialization and
        /// Deserialize(XElement) need an instance that was given a player.
        /// </summary>
        private readonly Player _player;
        /// <summary>
        /// Stays "Player" unless a non-host gamer is supplied.
        /// </summary>
        private string _fileName = "Player";

        [XmlElement] public SerializerCamera Camera;
        [XmlElement] public Position Position;
        [XmlElement] public PlayerAttribs Attributes;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. Fields set up this way start
        /// null until deserialization fills them.
        /// </summary>
        public PlayerIO()
        {
        }

        public PlayerIO(Player player) : this(player, null)
        {
        }

        public PlayerIO(Player player, PrilerelNetworkGamer gamer)
        {
            Camera = new SerializerCamera(player.PlayerController.Camera);
            Position = new Position(player.PlayerController.Position);
            Attributes = new PlayerAttribs(player.Logger);
            _player = player;

            // A client's save is keyed by its gamertag. The host, or a call with no gamer, keeps
            // the default "Player" name.
            if (gamer != null && !gamer.IsHost)
                _fileName = gamer.Gamertag;
        }

        public override void Initialize()
        {
            // The position is restored through the controller's init setter rather than assigned
            // directly.
            _player.PlayerController.SetPositionOnInit(Position.GetVector3());
            _player.PlayerController.Camera.UpDownRotation = Camera.UpDownRotation;
            _player.PlayerController.Camera.RightLeftRotation = Camera.RightLeftRotation;

            // Arrays are assigned by reference, so the logger ends up sharing the arrays held in
            // Attributes.
            _player.Logger.BlockTypesAdded = Attributes.BlockTypesAdded;
            _player.Logger.BlockTypesBotAdded = Attributes.BlockTypesBotAdded;
            _player.Logger.BlockTypesBotRemoved = Attributes.BlockTypesBotRemoved;
            _player.Logger.BlockTypesRemoved = Attributes.BlockTypesRemoved;
            _player.Logger.FurthestDistanceTravelled = Attributes.FurthestDistanceTravelled;
            _player.Logger.HealthLost = Attributes.HealthLost;
            _player.Logger.MetersWalked = Attributes.MetersWalked;
            _player.Logger.OxygenUsed = Attributes.OxygenUsed;
            _player.Logger.RadsReceived = Attributes.RadsReceived;
            _player.Logger.TimesJumped = Attributes.TimesJumped;
            _player.Logger.TotalBlocksAdded = Attributes.TotalBlocksAdded;
            _player.Logger.TotalBlocksBotAdded = Attributes.TotalBlocksBotAdded;
            _player.Logger.TotalBlocksBotRemoved = Attributes.TotalBlocksBotRemoved;
            _player.Logger.TotalBlocksRemoved = Attributes.TotalBlocksRemoved;
            _player.Logger.TotalBotsAdded = Attributes.TotalBotsAdded;
            _player.Logger.TotalDeaths = Attributes.TotalDeaths;
            _player.Logger.TotalTime = Attributes.TotalTime;
            _player.Logger.TimeSpentOnCeiling = Attributes.TimeSpentOnCeiling;
            _player.Logger.TimeSpentOnWall = Attributes.TimeSpentOnWall;
        }

        /// <summary>
        /// Gives the base class the save name chosen in the constructor.
        /// </summary>
        protected override string Filename
        {
            get { return _fileName; }
        }

        /// <summary>
        /// Also names the extra element created in AddExternalSerialization.
        /// </summary>
        protected override string XmlItems
        {
            get { return "Data"; }
        }

        protected override bool AdditionalSave
        {
            get { return true; }
        }

        protected override void AddExternalSerialization(XElement root)
        {
            // The element is attached to the root first and then filled by the player, so
            // everything the player writes ends up under root/Data.
            XElement playerXml = new XElement(XmlItems);
            root.Add(playerXml);

            _player.Serialize(playerXml);
        }

        protected override void Deserialize(object deserialized)
        {
            // Any object that is not a PlayerIO is ignored, and the current Camera, Position and
            // Attributes stay as they are.
            PlayerIO io = deserialized as PlayerIO;
            if (io != null)
            {
                Camera = io.Camera;
                Position = io.Position;
                Attributes = io.Attributes;
            }
        }

        protected override void Deserialize(XElement element)
        {
            // The player reads its own data before the version lookup below, so Remap runs on
            // already loaded data.
            _player.Deserialize(element);

            string assembly = null;
            // If there is no "Player" child, or it has no AssemblyVersion attribute, assembly
            // stays null and Remap receives null.
            XElement xml = element.Element("Player");
            if (xml != null)
            {
	            XmlUtils.GetIntAttribute(xml, "Version", 0);
                assembly = XmlUtils.GetAttribute(xml, "AssemblyVersion", null);
            }

            _player.Remap(assembly);
        }
    }

    /// <summary>
    /// Holds the two camera rotation angles as XML attributes. Both default to zero.
    /// </summary>
    public class SerializerCamera
    {
        [XmlAttribute] public float UpDownRotation;
        [XmlAttribute] public float RightLeftRotation;

        public SerializerCamera()
        {
            UpDownRotation = RightLeftRotation = 0;
        }

        public SerializerCamera(Camera camera)
        {
            UpDownRotation = camera.UpDownRotation;
            RightLeftRotation = camera.RightLeftRotation;
        }
    }

    /// <summary>
    /// A serializable X/Y/Z triple that converts back to a Vector3 through GetVector3.
    /// </summary>
    public class Position
    {
        [XmlAttribute] public float X, Y, Z;

        public Position()
        {
            X = Y = Z = 0;
        }

        public Position(Vector3 position)
        {
            // The value is truncated toward zero and then 0.5 is added, so it snaps to the middle
            // of a unit cell. For example, 3.7 gives 3.5, and -2.3 gives -2 + 0.5 = -1.5.
            X = (int) position.X + 0.5f;
            Y = (int) position.Y + 0.5f;
            Z = (int) position.Z + 0.5f;
        }

        /// <summary>
        /// Passing round as true matches the single-argument constructor. Passing false keeps the
        /// exact coordinates.
        /// </summary>
        public Position(Vector3 position, bool round)
        {
            if (round)
            {
                X = (int) position.X + 0.5f;
                Y = (int) position.Y + 0.5f;
                Z = (int) position.Z + 0.5f;
            }
            else
            {
                X = position.X;
                Y = position.Y;
                Z = position.Z;
            }
        }

        public Vector3 GetVector3()
        {
            return new Vector3(X, Y, Z);
        }
    }

    /// <summary>
    /// Holds the player statistics copied from a PlayerLogger, as XML elements.
    /// </summary>
    public class PlayerAttribs
    {
        [XmlElement] public float MetersWalked;
        [XmlElement] public int TimesJumped;
        [XmlElement] public float FurthestDistanceTravelled;
        [XmlElement] public int TotalDeaths;
        [XmlElement] public float HealthLost;
        [XmlElement] public float OxygenUsed;
        [XmlElement] public float RadsReceived;
        [XmlElement] public int TotalBlocksRemoved;
        [XmlElement] public int TotalBlocksAdded;
        [XmlElement] public int TotalBlocksBotRemoved;
        [XmlElement] public int TotalBlocksBotAdded;
        [XmlElement] public int TotalBotsAdded;
        [XmlElement] public double TotalTime;
        [XmlElement] public double TimeSpentOnCeiling;
        [XmlElement] public double TimeSpentOnWall;
        /// <summary>
        /// These 256-slot arrays are used only when deserialization or the parameterless
        /// constructor creates the object. The logger constructor replaces them with the logger's
        /// own arrays.
        /// </summary>
        [XmlElement] public int[] BlockTypesRemoved = new int[256];
        [XmlElement] public int[] BlockTypesAdded = new int[256];
        [XmlElement] public int[] BlockTypesBotRemoved = new int[256];
        [XmlElement] public int[] BlockTypesBotAdded = new int[256];

        public PlayerAttribs()
        {
        }

        public PlayerAttribs(PlayerLogger pLogger)
        {
            MetersWalked = pLogger.MetersWalked;
            TimesJumped = pLogger.TimesJumped;
            FurthestDistanceTravelled = pLogger.FurthestDistanceTravelled;
            TotalDeaths = pLogger.TotalDeaths;
            HealthLost = pLogger.HealthLost;
            OxygenUsed = pLogger.OxygenUsed;
            RadsReceived = pLogger.RadsReceived;
            // Reference assignment: these arrays are the logger's live arrays, not snapshots, so
            // later logger updates show up here too.
            BlockTypesRemoved = pLogger.BlockTypesRemoved;
            BlockTypesAdded = pLogger.BlockTypesAdded;
            TotalBlocksRemoved = pLogger.TotalBlocksRemoved;
            TotalBlocksAdded = pLogger.TotalBlocksAdded;
            BlockTypesBotRemoved = pLogger.BlockTypesBotRemoved;
            BlockTypesBotAdded = pLogger.BlockTypesBotAdded;
            TotalBlocksBotRemoved = pLogger.TotalBlocksBotRemoved;
            TotalBlocksBotAdded = pLogger.TotalBlocksBotAdded;
            TotalBotsAdded = pLogger.TotalBotsAdded;
            TotalTime = pLogger.TotalTime;
            TimeSpentOnCeiling = pLogger.TimeSpentOnCeiling;
            TimeSpentOnWall = pLogger.TimeSpentOnWall;
        }
    }
}
