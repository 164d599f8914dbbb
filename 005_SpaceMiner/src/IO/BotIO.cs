namespace SpaceMiner.IO
{
    using System;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;
    using SpaceMiner.GameObjects;

    /// <summary>
    /// The bot i/o.
    /// </summary>
    public class BotIO
    {
        /// <summary>
        /// The position.
        /// </summary>
        [XmlElement("Position")]
        public Position Position;

        /// <summary>
        /// The new position.
        /// </summary>
        [XmlElement("NewPosition")]
        public Position NewPosition;

        /// <summary>
        /// The facing.
        /// </summary>
        [XmlElement("Facing")]
        public Position Facing;

        /// <summary>
        /// The new facing.
        /// </summary>
        [XmlElement("NewFacing")]
        public Position NewFacing;

        /// <summary>
        /// The command.
        /// </summary>
        [XmlElement("Command")]
        public string Command;

        /// <summary>
        /// The action cursor.
        /// </summary>
        [XmlElement("ActionCursor")]
        public int ActionCursor;

        /// <summary>
        /// The repeat.
        /// </summary>
        [XmlElement("Repeat")]
        public bool Repeat;

        /// <summary>
        /// The bot id.
        /// </summary>
        [XmlElement("BotId")]
        public Guid? BotId;

        /// <summary>
        /// Initializes a new instance of the <see cref="BotIO"/> class.
        /// </summary>
        public BotIO()
        {
            // All four position fields share one Position instance here, so changing one through a
            // reference changes the others until the serializer or caller assigns new objects.
            this.Position = NewPosition = Facing = NewFacing = new Position();
            this.Command = string.Empty;
            // An ActionCursor of -1 is what an unset bot record carries; no action step has been
            // taken.
            this.ActionCursor = -1;
            this.Repeat = false;
            // A null BotId means the element is absent; the serializer omits it rather than
            // writing an all-zero id.
            this.BotId = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BotIO"/> class.
        /// </summary>
        /// <param name="bb">
        /// The bb.
        /// </param>
        public BotIO(Bot bb)
        {
            // Each position and facing is copied into its own Position, so later moves of the bot
            // do not alter this saved record.
            this.Position = new Position(bb.Position, false);
            this.NewPosition = new Position(bb.newPosition, false);
            this.Facing = new Position(bb.facing, false);
            this.NewFacing = new Position(bb.newFacing, false);
            // The command text is stored as is; an empty or null string survives the round trip
            // only as the serializer writes it.
            this.Command = bb.commands;
            this.ActionCursor = bb.botActionCursor;
            this.Repeat = bb.repeat;
            this.BotId = bb.BotId;
        }
    }
}
