/*
 * Declares the same item record twice, once in Prilerel and once in SpaceMiner, each pairing a
 * ZalbeTo voxel type with a description, a rectangle and an offset.
 */
using System;
using Microsoft.Xna.Framework;
using ZalbeTo;

namespace Prilerel
{
    public class ItemProperty
    {
        public ZalbeTo.VoxelType Type { get; set; }
        public String Description { get; set; }
        public Rectangle Bounds { get; set; }
        public Vector2 Offset { get; set; }
    }
}

namespace SpaceMiner
{
    /// <summary>
    /// This is a separate type from Prilerel.ItemProperty, so neither can be assigned to the other.
    /// </summary>
    public class ItemProperty
    {
        public ZalbeTo.VoxelType Type { get; set; }
        public String Description { get; set; }
        public Rectangle Bounds { get; set; }
        public Vector2 Offset { get; set; }
    }
}
