using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Primitive.Animated;
using Xunit;

namespace SpaceMiner.Tests
{
    public class DrawTests
    {
        [Fact]
        public void RayHitsModelBoundsAndMissesBeside()
        {
            // A model one unit in radius, placed 10 units ahead as a mob's world matrix places it.
            var model = new BaseModel { m_bounds = new BoundingSphere(Vector3.Zero, 1f) };
            Matrix world = Matrix.CreateWorld(new Vector3(0, 0, -10), Vector3.Forward, Vector3.Up);
            Vector3 hit = Vector3.Zero, normal = Vector3.Zero;

            Assert.True(model.Intersect(new Ray(Vector3.Zero, Vector3.Forward * 5), world, 50f, ref hit, ref normal));
            Assert.Equal(-9f, hit.Z, 3);
            Assert.Equal(1f, normal.Z, 3);
            Assert.False(model.Intersect(new Ray(new Vector3(1.5f, 0, 0), Vector3.Forward), world, 50f, ref hit, ref normal));
            // In line but beyond the ray's reach.
            Assert.False(model.Intersect(new Ray(Vector3.Zero, Vector3.Forward), world, 8f, ref hit, ref normal));
        }

        [Fact]
        public void CameraFrustumKeepsPointAheadAndCullsPointBehind()
        {
            var camera = new Camera();
            camera.ResetCamera(16f / 9f);
            // A quarter turn left: the player, facing -Z, now looks along -X.
            camera.RightLeftRotation = MathHelper.PiOver2;
            camera.Update(new Vector3(100, 50, 100), Vector3.Down, Vector3.Forward);
            Assert.Equal(-1f, camera.LookVector.X, 3);

            Matrix viewProj = camera.viewMatrix * camera.projectionMatrix;
            var frustum = new Frustrum();
            frustum.Update(ref viewProj);
            // Positions relative to the eye, as the game tests mobs.
            Assert.NotEqual(Frustrum.CullResult.Outside, frustum.CullTest(new Vector3(-20, 0, 0), 1f));
            Assert.Equal(Frustrum.CullResult.Outside, frustum.CullTest(new Vector3(20, 0, 0), 1f));
        }

        [Fact]
        public void ClipSegmentPlaysStartToEndAtThirtyFps()
        {
            // Bone 0 is moved to x = frame number in every frame of a 501-frame take.
            var frames = new Matrix[501][];
            for (int f = 0; f < frames.Length; f++)
                frames[f] = new[] { Matrix.CreateTranslation(f, 0, 0) };
            var shared = new AnimatedModel();
            shared.Clips.Add(new AnimationClip("Take 001", frames));

            // As HunterMob does: a per-mob copy bound to the first clip.
            var mob = new AnimatedModel(shared);
            mob.setAnimationModel(mob, mob.Clips[0]);
            mob.PlayClipSegment(80, 130, false, false, false);
            Assert.Equal(80f, mob.ms_transforms[0].Translation.X);
            mob.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.5)));
            Assert.Equal(95, mob.CurrentFrame);
            mob.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(5)));
            Assert.Equal(130f, mob.ms_transforms[0].Translation.X);

            // A looping segment of 41 frames wraps to its start after 41/30 s.
            mob.PlayClipSegment(0, 40, true, false, false);
            mob.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(41 / 30.0)));
            Assert.Equal(0, mob.CurrentFrame);
            Assert.Null(shared.ms_transforms);
        }
    }
}
