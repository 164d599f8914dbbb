using System;
using System.Collections.Generic;
using System.Linq;
using CaldeLix.EntityObjects.EntityModel.Actions.NeedActions;
using CaldeLix.NeedMachines.Souls;
using CaldeLix.WorldModel;
using MachineAIGame.WorldModel;
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Mobs;
using SpaceMiner.IO;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>The mob AI: a soul's needs, and a hunter in a new world as a player starts it.</summary>
    [Collection("Home")]
    public class MobTests : IClassFixture<NewWorldFixture>
    {
        readonly NewWorldFixture _world;

        public MobTests(NewWorldFixture world)
        {
            _world = world;
        }

        class TestSoul : Soul { public List<NeedActionBase> Queue => ActionQueue; }

        static GameTime Time(float dt) => new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(dt));

        [Fact]
        public void AHunterSpawnedNearThePlayerChasesAndHurtsHim()
        {
            var player = Player.PlayerOne;
            Assert.False(OptionsIO.Options.PeacefulMode);
            // On the crater floor 5 m west of the player, as the host spawns a mob a player asks for.
            var at = new Vector3i(player.Position - new Vector3(5, 0, 0));
            for (at.Y = 127; GameWorld.GAMEWORLD.world.VoxelAt(at.X, at.Y - 1, at.Z) == 0; at.Y--) { }
            float hitPoints = player.HitPoints;
            LifeManager.LifeSystem.HostHandleSpawnRequest(0, at.asVector3(), player.UniqueId);
            _world.Until(() => player.HitPoints < hitPoints, 60);
            var hunter = Assert.IsType<HunterMob>(GameWorld.GAMEWORLD.AIRenderList.Single(m => m.worldAvatar == null));
            // It ran to him, within its melee reach.
            var apart = hunter.Position - player.Position;
            Assert.True(new Vector2(apart.X, apart.Z).LengthSquared() <= hunter.MeleeRangeSq, apart.ToString());
        }

        [Fact]
        public void ANeedFallingBelowItsThresholdQueuesTheActionThatMeetsIt()
        {
            var soul = new TestSoul();
            var clock = new SimulTime();
            soul.Update(Time(1), clock);
            Assert.DoesNotContain(soul.Queue, a => a.ActionType == NeedActionTypes.EAT);
            // 40 s at 2 s an hour is 20 hours: hunger, met once a day, drops below the threshold.
            soul.Update(Time(40), clock);
            Assert.Single(soul.Queue.OfType<EatAction>());
            Assert.DoesNotContain(soul.Queue, a => a.ActionType == NeedActionTypes.WORK);
        }
    }
}
