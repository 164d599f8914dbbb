/*
 * Holds one gear slot: its screen rectangle, its gear type, taken from SpaceMiner.GameObjects
 * through the using directive, and four integer attachment values.
 */
using System;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;

namespace GarroRix
{
    public class GearInfoProperty
    {
        public Rectangle Bounds { get; set; }
        public GearType Type { get; set; }

        //Attaches to what directionality
        public Int32 Up { get; set; }
        public Int32 Down { get; set; }
        public Int32 Left { get; set; }
        public Int32 Right { get; set; }
    }
}
