/*
 * Container that accepts only batteries. It draws its model in purple, then one flattened copy per
 * battery, stacked upward from the render position and coloured by that battery's level.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using SpaceMiner.GameObjects.BotScripts;

namespace SpaceMiner.GameObjects.Items
{
    public class BatteryCharger : Containment
    {
        private Battery GetBattery( int index )
        {
            return Container.ItemAt( index ) as Battery;
        }

        public BatteryCharger() { }

        public BatteryCharger( string name, int slots)
            : base(name, slots, 1, 0, 5)
        {
            Container.AddFilter = (i) => i is Battery;
        }

        public override void Render( Camera camera, GameTime gameTime, float brightness )
        {
            var mat = GetRenderMatrix(camera.position, Model.ScaleNorm );
            Render( Model, camera, mat, Color.Purple, camera.position );
            int count = Container.Size + 1;
            float scale = Scale * Model.ScaleNorm;
            float constantsize = 1.0f / count;
            // Splits the height into count bands with equal gaps. Size 4 gives count 5, band 0.2
            // and gap (1 - 0.8) / 5 = 0.04, so each slot rises 0.24.
            float space = ( 1.0f - constantsize * ( count - 1) ) / count;
            var pos = RenderPosition;
            var scalemat = Matrix.CreateScale( scale * 1.2f, scale / count, scale * 1.2f);
            for ( int i = 0; i < Container.Size; ++ i )
            {
                var battery = GetBattery( i );
                if ( battery != null )
                {
                    var brenderMat = GetRenderMatrix(camera.position, scalemat, FaceNormal, pos, Rotation);
                    Render( Model, camera, brenderMat, Model.GetModelColor( battery.Level ), camera.position ); 
                }

                // Empty slots still advance the position, so each battery stays at its slot's
                // height.
                pos.Y += constantsize + space;
            }
        }

        protected override BaseItem Clone()
        {
            // Copies only the name and slot count into a new charger.
            return new BatteryCharger( Name, Container.Size );
        }
    }
}
