/*
 * A world item built on PowerSink with the CORE voxel type that keeps its depth in Level, is drawn
 * with the CORE model at 0.2 scale, and opens a ScanScreen for its own position and depth when a
 * player uses the one interaction type it answers to.
 */
using Prilerel;
using Prilerel.Collections;
using Prilerel.Primitive;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens;
using ZalbeTo;
using Prilerel.Network;
using Prilerel.IO;
using Prilerel.ParticleSystems;
using Prilerel.Audio;

namespace SpaceMiner.GameObjects
{
    public class GroundScan : PowerSink, IInteractive
    {
        public GroundScan(string name, int depth)
            : base(name, VoxelType.CORE, 1000)
        {
            this.Level = depth;
        }

        public override void Initialize()
        {
            this.Scale = 0.2f;
        }

        protected override BaseItem Clone()
        {
            // Only name and depth are passed on to the copy; no other state of this instance is
            // carried over.
            return new GroundScan(Name, Level);
        }

        public override Prilerel.Primitive.BaseModel Model
        {
            get { return BaseModel.GetModel("CORE"); }
        }

        public GroundScan()
        {

        }

        public void PlayerInteract(Player player, bool interact)
        {
            // Only the pressed state opens a screen; a call with interact false does nothing.
            if (!interact)
                return;

            GameWorld.AddScreen(new ScanScreen(this.GameWorld, Position, Level));
        }

        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }
    }
}
