using System;
using System.Collections.Generic;
using System.Linq;
using CaldeLix.EntityObjects;
using CaldeLix.EntityObjects.EntityModel.Actions.NeedActions;
using CaldeLix.NeedMachines.Souls;
using CaldeLix.StateMachines;
using CaldeLix.WorldModel;
using MachineAIGame.WorldModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using SpaceMiner;
using Xunit;

namespace SpaceMiner.Tests
{
    /// <summary>
    /// The mob AI and the player's body in a flat world: solid up to y 10 (floor top at 10), with
    /// a wall at x 40 from there to y 15.
    /// </summary>
    [Collection("Home")]
    public class MobTests
    {
        class Flat : TerrainGenerator
        {
            public override void Generate(VLockData v, List<Vector3i> spawns)
            {
                for (int i = 0; i < 2560; i++) v.VoxelData[i] = 9;
                if (v.VLockX == 2)
                    for (int y = 10; y < 15; y++)
                        for (int z = 0; z < 16; z++) v.VoxelData[y * 256 + z * 16 + 8] = 9;
            }
        }
        class Terrain : VET_TerrainSystem { public Terrain() { _terrainGeneratorA = new Flat(); } }
        class Gamer : PrilerelNetworkGamer { public override bool IsHost => true; public override string Gamertag => "p"; }
        class Target : PlayerBase
        {
            public float Hurt;
            public override Vector3 Position { get; set; }
            public override Vector3 Velocity => Vector3.Zero;
            public override Vector3 PersonalDown { get; set; }
            public override Vector3 PersonalForward { get; set; }
            public override byte TeamId { get; set; }
            public override bool IsOnGround() => true;
            public override bool DoDamage(float amount) { Hurt += amount; return true; }
            public override BoundingBox AvatarBounds(bool tight) => new BoundingBox();
            public override void DrawPlayer(Camera c, GameTime g, float b, Vector3 l, Vector4 t) { }
            protected override void Write(DynamicCustomBinaryBuffer buffer) { }
            protected override void Read(DynamicCustomBinaryBuffer buffer) { }
        }
        class Mob : EntityBase { public int Deaths; public override void Die() { Deaths++; base.Die(); } }
        class Life : LifeManager
        {
            public Life() : base(false, 0, Vector3.Zero, new List<EntityBase> { new Mob() }) { LifeSystem = this; Start(); }
            public void Pass(float dt) { Update(Time(dt), Vector3.Zero); DoWork(); }
        }
        class TestSoul : Soul { public List<NeedActionBase> Queue => ActionQueue; }

        static GameTime Time(float dt) => new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(dt));

        static void MakeWorld()
        {
            var codex = new VoxelTypeCodex { Walkable = new bool[256], IsModel = new bool[256], IsLight = new bool[256], IsMobSpawn = new bool[256] };
            codex.Walkable[0] = true;
            VET_TerrainSystem.LoadContent(codex, null, null);
            var world = new World(null, false, new Terrain(), false);
            world.Start();
            while (!world.InitalLoadFinished)
                world.Update(new PlayerViewState(new Vector3(8, 12, 8), Vector3.Forward));
        }

        [Fact]
        public void SpawnedMobWandersThenChasesAndAttacksAPlayerInRange()
        {
            MakeWorld();
            var player = new Target { Gamer = new Gamer(), Position = new Vector3(38.5f, 11.5f, 8.5f) };
            WorldAvatarList.WorldAvatars.AddWorldAvatar(player);
            try
            {
                var life = new Life();
                life.AddMobSpawnPoints(new List<MobSpawnPoint> { new MobSpawnPointNestHunter(new Vector3i(8, 9, 8), true) });
                EntityBase mob = null;
                for (int i = 0; i < 1000 && mob == null; i++)
                {
                    life.Pass(1);
                    mob = life.GetRenderList().FirstOrDefault();
                }
                Assert.NotNull(mob);
                life.RemoveMobSpawnPoint(new Vector3i(8, 9, 8));
                Vector3 spawn = mob.Position;
                Assert.Equal(ActionStateType.WANDER, mob._stateMachine.CurrentActionState);
                for (int i = 0; i < 300 && mob.Position == spawn; i++)
                    life.Pass(.1f);
                Assert.NotEqual(spawn, mob.Position);

                player.Position = mob.Position + new Vector3(6, 1.5f, 0);
                life.Pass(.1f);
                Assert.Equal(ActionStateType.MOVEANDATTACK, mob._stateMachine.CurrentActionState);
                Assert.NotNull(mob.thePath);
                for (int i = 0; i < 60 && player.Hurt == 0; i++)
                    life.Pass(.1f);
                Assert.True(player.Hurt > 0);
                Assert.True(Vector3.Distance(mob.Position, player.Position - new Vector3(0, 1.5f, 0)) <= 2.01f); // in melee reach
            }
            finally
            {
                WorldAvatarList.WorldAvatars.RemoveWorldAvatar(player);
                LifeManager.LifeSystem.Stop();
            }
        }

        [Fact]
        public void DamageBelowHealthKeepsTheMobAliveAndEnoughRunsDieOnce()
        {
            var life = new Life();
            var mob = new Mob { _entityID = 7 };
            life.AddEntity(mob);
            life.DamageEntity(7, LifeManager.DamageType.Pistol, 4, 1);
            Assert.Equal(0, mob.Deaths);
            Assert.True(mob.Health > 0);
            life.DamageEntity(7, LifeManager.DamageType.Rifle, 8, 1);
            life.DamageEntity(7, LifeManager.DamageType.Rifle, 8, 1);
            Assert.Equal(1, mob.Deaths);
            Assert.Equal(EntityBase.AnimationType.Death, mob.CurrentAnimation);
            life.Stop();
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

        [Fact]
        public void PlayerFallsOntoTheGroundIsStoppedByAWallAndJumps()
        {
            MakeWorld();
            float hurt = 0;
            var pc = new PlayerController(new Vector3i(36, 20, 8)) { FallDamageHandler = d => hurt += d };
            pc.SetPositionOnInit(new Vector3(36.5f, 20, 8.5f));
            for (int i = 0; i < 60; i++)
                pc.Update(Time(.05f));
            Assert.Equal(11.5f, pc.Position.Y, 3);
            Assert.Equal(ZalbeTo.VoxelType.BEDROCK, pc.FootVoxel);
            Assert.True(hurt > 0);

            var input = new InputState();
            input.Update(Time(.05f), new KeyboardState(Keys.D), new MouseState());
            for (int i = 0; i < 60; i++)
            {
                pc.HandleInput(Time(.05f), input, PlayerIndex.One);
                pc.Update(Time(.05f));
            }
            Assert.Equal(40 - PlayerController.Radius, pc.Position.X, 3);

            input.Update(Time(.05f), new KeyboardState(Keys.Space), new MouseState());
            pc.HandleInput(Time(.05f), input, PlayerIndex.One);
            float top = 0;
            for (int i = 0; i < 10; i++)
            {
                pc.Update(Time(.05f));
                top = Math.Max(top, pc.Position.Y);
            }
            Assert.True(top > 12.5f);
        }
    }
}
