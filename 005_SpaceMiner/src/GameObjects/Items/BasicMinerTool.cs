/*
 * A player tool that removes voxels while primary is held and places voxels from a held item into
 * the cell in front of the targeted face. Targeted casts the camera ray to pick a target voxel and
 * its neighbouring cell. It keeps the previous target so that highlight can fade out while the new
 * one fades in. Dig and PrimaryBlast add up hold time against a time scaled by density, then
 * remove the voxel and charge power; Use places items with a cooldown. DrawExtra renders the
 * highlights and beam from that shared state, and the level sets beam colours and range.
 */
using System;
using System.Xml.Linq;

using static CaldeLix.WorldModel.LifeManager;

using Microsoft.Xna.Framework;

using Prilerel;
using Prilerel.Audio;
using Prilerel.Primitive;
using Prilerel.Mobiles;
using Prilerel.Helpers;
using Prilerel.GameObjects;
using Prilerel.Shapes;
using Prilerel.World;
using Prilerel.ParticleSystems;
using Prilerel.RenderProcessors;
using Prilerel.TerrainSystem;
using Prilerel.WorldHelper;
using Prilerel.Interface;
using Prilerel.Interface.QuestMaps;

using SpaceMiner.EffectVoxMap;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.Screens;
using SpaceMiner.Screens.Hud;

using DebugTools;
using ZalbeTo;

namespace SpaceMiner.GameObjects.Items
{
	public class BasicMinerTool : PlayerToolBase
	{
		/// <summary>
		/// Minimum gap in milliseconds between two placements, checked in Use against total game
		/// time.
		/// </summary>
		private const int MinBuildTime = 250; // ms

		/// <summary>
		/// Lower limit on how long a cut takes; PrimaryBlast raises any shorter time from the
		/// density formula to this value.
		/// </summary>
		private const float MinCutTime = 450; // ms

		/// <summary>
		/// One cube instance is reused for both the fading and the current highlight; DrawExtra
		/// sets its Position before each render.
		/// </summary>
		private readonly GlowCube _gcube = new GlowCube(GlobalHelpers.screenManager.GraphicsDevice);

		#region Constants and Fields

		private static readonly Vector4 EdgeGlowColor = new Vector4(0.9f, 0.1f, 0.1f, 1f);

		/// <summary>
		/// Passed in place of a face vector when the whole cube should glow instead of one face.
		/// </summary>
		private static readonly Vector3 GlowFaceAll = new Vector3(2, 0, 0);

		/// <summary>
		/// Milliseconds primary has been held on the current dig target; while it is nonzero,
		/// DrawExtra also draws the beam.
		/// </summary>
		private float _primaryActivatedTime;

		/// <summary>
		/// Previous target, kept so DrawExtra can fade its highlight out using _lastFaceVector and
		/// _lastVoxType.
		/// </summary>
		private Vector3i? _lastTargetVoxel;

		private Vector3 _lastFaceVector;

		private VoxelType _lastVoxType;

		private Vector3 _currentFaceVector;

		/// <summary>
		/// Cell next to the target across the hit face; placements go here and its offset from the
		/// target gives _currentFaceVector.
		/// </summary>
		private Vector3i? _adjTargetVoxel;

		/// <summary>
		/// Set after a successful placement so Targeted searches relative to that voxel; Dig clears
		/// it.
		/// </summary>
		private Vector3i? _lastPlacedVoxel;

		private bool isActiveVoxelNeighbor;

		/// <summary>
		/// Fade-out runs at 0.004 per ms, so full opacity reaches zero in 250 ms; the fade-in at
		/// 0.002 per ms takes 500 ms.
		/// </summary>
		private float _fadeLastOpacity;

		private float _fadeInOpacity;

		/// <summary>
		/// Voxel that the current dig progress belongs to; Dig restarts progress whenever the
		/// target differs from it.
		/// </summary>
		private Vector3i? _deresTargetVoxel;

		private Vector3 _gunTargetPoint;

		/// <summary>
		/// Dig progress as held time over required time; it also drives tool jitter and the centre
		/// and crack glow alpha.
		/// </summary>
		private float _deResFraction;

		private BoundingBox _bb;

		private Ray _ray;

		private bool _playedNoPower;
		private float _lastBuild;

		/// <summary>
		/// Static and rewritten in DrawExtra, so alpha is shared by all instances and Use passes
		/// whatever alpha was last drawn.
		/// </summary>
		private static Vector4 _centerGlowColor = new Vector4(0.9f, 0.5f, 0.1f, 1f);

		private static Vector4 _crackColor = new Vector4(1f, 1f, 0f, 1f);

		#endregion

		#region Properties

		#region AllowedDensity

		/// <summary>
		/// Highest voxel density this tool can cut or charge power for.
		/// </summary>
		private int AllowedDensity { get; set; }

		#endregion

		#region Level

		public override int Level
		{
			get { return base.Level; }
			// Setting the level also applies SetLevel, so colours and range always match it.
			protected set
			{
				base.Level = value;
				SetLevel(value);
			}
		}

		#endregion

		#region _beamCore

		public Vector4 _beamCore { get; set; }

		#endregion

		#region _beamPulse

		public Vector4 _beamPulse { get; set; }

		#endregion

		#region _beamInnerPulse

		public Vector4 _beamInnerPulse { get; set; }
		#endregion

		#region _derezCore

		public Color _derezCore { get; set; }

		#endregion

		#region _derezPlasma

		public Color _derezPlasma { get; set; }

		#endregion

		#region _derezBurst

		public Color _derezBurst { get; set; }

		#endregion

		#region _maxDistance

		public float _maxDistance { get; set; }

		#endregion

		#region PulseFraction

		private float _plasmaBeamFraction;

		private float _pulseFraction;

		private float _pulseFraction2;

		private float _pulseOffset;

		#endregion
		#region SetLevel(int level)

		/// <summary>
		/// Level 2 gives green and range 8.5, level 3 gives red and range 10, and any other value
		/// gives blue and range 7.
		/// </summary>
		protected void SetLevel(int level)
		{
			switch (level)
			{
				case 2:
					_beamCore = new Vector4(0.2f, 1f, 0.2f, 0.5f);
					_beamPulse = new Vector4(0.1f, 1f, 0.1f, 0.9f);
					_beamInnerPulse = new Vector4(0.2f, 1f, 0.2f, 0.25f);

					_derezCore = Color.FromNonPremultiplied(new Vector4(0.3f, 0.8f, 0f, 1f));
					_derezPlasma = Color.FromNonPremultiplied(new Vector4(0.7f, 1f, 0.7f, 0.65f));
					_derezBurst = Color.FromNonPremultiplied(new Vector4(0.6f, 0.8f, 0.6f, 1f));

					_maxDistance = 8.5f;
					break;
				case 3:
					_beamCore = new Vector4(1f, 0.2f, 0.2f, 0.5f);
					_beamPulse = new Vector4(1f, 0.1f, 0.1f, 0.9f);
					_beamInnerPulse = new Vector4(1f, 0.2f, 0.2f, 0.25f);

					_derezCore = Color.FromNonPremultiplied(new Vector4(0.8f, 0.3f, 0f, 1f));
					_derezPlasma = Color.FromNonPremultiplied(new Vector4(1f, 0.7f, 0.7f, 0.65f));
					_derezBurst = Color.FromNonPremultiplied(new Vector4(0.8f, 0.6f, 0.6f, 1f));

					_maxDistance = 10f;
					break;
				default:
					_beamCore = new Vector4(0.2f, 0.2f, 1f, 0.5f);
					_beamPulse = new Vector4(0.1f, 0.1f, 1f, 0.9f);
					_beamInnerPulse = new Vector4(0.2f, 0.2f, 1f, 0.25f);

					_derezCore = Color.FromNonPremultiplied(new Vector4(0f, 0.3f, 0.8f, 1f));
					_derezPlasma = Color.FromNonPremultiplied(new Vector4(0.7f, 0.7f, 1f, 0.65f));
					_derezBurst = Color.FromNonPremultiplied(new Vector4(0.6f, 0.6f, 0.8f, 1f));

					_maxDistance = 7f;
					break;
			}
		}

		#endregion

		public BasicMinerTool ( string name, GearType gearType, int density, int level )
			: base(name, gearType)
		{
			AllowedDensity = density;
			// Assigned through the property so SetLevel runs during construction.
			Level = level;
		}

		public override void Initialize ()
		{
			var toolRotation = new Vector3(MathHelper.ToRadians(10), MathHelper.ToRadians(10), 0f);

			// Roll is copied from pitch, giving 10 degrees on X and Z.
			toolRotation.Z = toolRotation.X;

			SetModel(BaseModel.GetModel("PLASMA_CANNON"), new Vector3(0.4f, 0.4f, 0.28f), new Vector3(0.35f, -0.2f, -0.7f), new Vector3(-7.288f, 7.168f, 3f), toolRotation);
		}

		protected override BaseItem Clone ()
		{
			return (new BasicMinerTool(Name, Type, AllowedDensity, Level));
		}

		public override float GetToolJitter ()
		{
			return _deResFraction;
		}

		public override void Update ( Crosshairs crossHairs, GameTime gameTime )
		{
			// Only pick crosshairs get target details; other crosshair types are left untouched.
			var ph = crossHairs as PickCrosshairs;

			if ( ph == null )
			{
				return;
			}

			if ( CurrentTargetVoxel != null )
			{
				ph.SetTargetElevation(CurrentTargetVoxel.Value.Y);
				Vector3 distDif = Owner.Position - CurrentTargetVoxel.Value.asVector3();
				// Rounded to one decimal and then cast, which truncates; for example, 3.76 becomes
				// 3.8 and then 3.
				ph.SetTargetDistance((int) Math.Round(distDif.Length(), 1));
				BaseItem item = GameWorld.WorldItems.ItemsInWorld.FindItem(CurrentTargetVoxel.Value);
				ph.SetVoxelType(item, CurrentVoxType, gameTime);
			}
			else
			{
				ph.Clear();
			}

			ph.SetPlayerElevation((int) Owner.Position.Y);
		}

		public override Color GetReticleColor ()
		{
			if ( CurrentTargetVoxel == null )
			{
				return base.GetReticleColor();
			}

			return GetReticleColor(CurrentTargetVoxel.Value);
		}

		private Color GetReticleColor ( Vector3i location )
		{
			// Red whenever the targeted material is denser than this tool allows, whatever else is
			// at the location.
			if ( AllowedDensity < VET_TerrainSystem._voxelCodex.Density[ ( byte ) CurrentVoxType ] )
			{
				return Color.Red;
			}
			var nonVoxItem = GameWorld.GetInteractive(location, true);

			if ( nonVoxItem != null )
			{
				// An interactive owned by someone else shows blue for the local player and the
				// base colour otherwise; an owned-by-self or ownerless interactive shows green.
				if ( ( nonVoxItem as IOwnerInteractive ) != null && ( nonVoxItem as IOwnerInteractive ).UniqueId != Owner.UniqueId )
				{
					if ( !Owner.IsLocalPlayer )
					{
						return base.GetReticleColor();
					}
					else
					{
						return Color.Blue;
					}
				}
				else
				{
					return Color.Green;
				}
			}
			else
			{
				return base.GetReticleColor();
			}
		}

		/// <summary>
		/// Fades both highlights, then ray-picks a target and its adjacent cell within _maxDistance
		/// and updates the current and last targets, the face vectors and the beam hit point.
		/// </summary>
		public override void Targeted ( float deltaMs )
		{
			_fadeLastOpacity = Math.Max(0f, _fadeLastOpacity - 0.004f * deltaMs);
			_fadeInOpacity = Math.Min(1f, _fadeInOpacity + 0.002f * deltaMs);
			Vector3i? tv = null, adjVoxTarget = null;
			float newDistance = 0f;
			bool hitSomething = false;
			var wasActive = isActiveVoxelNeighbor;
			isActiveVoxelNeighbor = false;

			// After a placement, the search runs relative to the placed voxel and reports whether
			// the target is that voxel's neighbour.
			if ( _lastPlacedVoxel != null )
			{
				hitSomething = RayTarget.FindTarget_ActiveVoxel(_maxDistance, ref tv, ref adjVoxTarget, ref newDistance, Owner.Camera.LookVector, Owner.Camera.position, _lastPlacedVoxel.Value, ref isActiveVoxelNeighbor);
			}
			else
			{
				hitSomething = RayTarget.FindTarget(_maxDistance, ref tv, ref adjVoxTarget, ref newDistance, Owner.Camera.LookVector, Owner.Camera.position);
			}

			if ( hitSomething )
			{
				// A player avatar or mob on the ray cancels the hit, so the tool cannot target
				// voxels behind them.
				if ( PlayerSystem.IntersectsWithAvatar(Owner.PlayerController.Position, Owner.PlayerController.Camera.LookVector, _maxDistance, Owner, true) )
				{
					hitSomething = false;
				}
				if ( LifeSystem.IntersectsWithMobs(Owner.PlayerController.Position, Owner.PlayerController.Camera.LookVector, _maxDistance, Owner) )
				{
					hitSomething = false;
				}
			}

			if ( !hitSomething )
			{
				// Losing the target clears both targets and all dig progress; nothing is left to
				// fade because the last target is nulled.
				if ( CurrentTargetVoxel != null )
				{
					_lastTargetVoxel = null;
					_lastFaceVector = Vector3.Zero;
					_lastVoxType = 0;
					CurrentTargetVoxel = null;
					_fadeLastOpacity = _fadeInOpacity;

					_deresTargetVoxel = null;
					_deResFraction = 0;
					_pulseFraction = 0;
				}

				return;
			}

			// Same voxel: react only when the hit face changed, and only if the two cells differ
			// by one axis step, such as (5,3,2) next to (5,4,2) giving (0,1,0). Dig progress is
			// kept, and the old face fades out on the same cell.
			if ( tv.Equals(CurrentTargetVoxel) )
			{
				if ( adjVoxTarget != null &&
					_adjTargetVoxel != null &&
					 adjVoxTarget.Value != _adjTargetVoxel.Value )
				{
					_adjTargetVoxel = adjVoxTarget;

					Vector3 ai = CurrentTargetVoxel.Value.asVector3();
					Vector3 ao = _adjTargetVoxel.Value.asVector3();
					Vector3 adjusterUtilityFaceVector = ao - ai;
					if ( adjusterUtilityFaceVector.LengthSquared() != 1 )
					{
						return;
					}

					_lastTargetVoxel = CurrentTargetVoxel;
					_lastVoxType = CurrentVoxType;
					CurrentTargetVoxel = tv;
					CurrentVoxType = ( VoxelType ) World.WORLD.VoxelAt(CurrentTargetVoxel.Value);
					if ( !wasActive )
					{
						_fadeLastOpacity = _fadeInOpacity;
					}
					_fadeInOpacity = 0f;
					_lastFaceVector = _currentFaceVector;
					_currentFaceVector = adjusterUtilityFaceVector;
				}
			}
			else
			{
				// New voxel: the old one becomes the fading last target and all dig timers
				// restart.
				_lastTargetVoxel = CurrentTargetVoxel;
				_lastVoxType = CurrentVoxType;
				CurrentTargetVoxel = tv;
				CurrentVoxType = ( VoxelType ) World.WORLD.VoxelAt(CurrentTargetVoxel.Value);
				if ( !wasActive )
				{
					_fadeLastOpacity = _fadeInOpacity;
				}
				_fadeInOpacity = 0f;

				_deResFraction = 0;
				_pulseFraction = 0;
				_pulseFraction2 = 0;
				_deresTargetVoxel = null;
				_primaryActivatedTime = 0f;

				if ( CurrentTargetVoxel != null && adjVoxTarget != null )
				{
					_adjTargetVoxel = adjVoxTarget;
					Vector3 ai = CurrentTargetVoxel.Value.asVector3();
					Vector3 ao = _adjTargetVoxel.Value.asVector3();
					Vector3 adjusterUtilityFaceVector = ao - ai;

					adjusterUtilityFaceVector.Normalize();
					if ( adjusterUtilityFaceVector.LengthSquared() != 1 && adjusterUtilityFaceVector.Y == 0 )
					{
						CurrentTargetVoxel = null;
						return;
					}

					_lastFaceVector = _currentFaceVector;
					_currentFaceVector = adjusterUtilityFaceVector;
				}
			}
			// _ray.Position is never set and stays at the origin, so the box is shifted by the
			// camera position. It is also grown by 0.02 on every side, and the hit distance is
			// turned back into a world point for the beam end.
			if ( CurrentTargetVoxel != null )
			{
				Vector3 temp = CurrentTargetVoxel.Value.asVector3();

				_bb.Min = temp - Owner.PlayerController.Camera.position - 0.02f * Vector3.One;
				_bb.Max = _bb.Min + 1.04f * Vector3.One;
				_ray.Direction = Owner.PlayerController.Camera.LookVector;
				float? rayInt = _bb.Intersects(_ray);
				if ( rayInt != null )
				{
					_gunTargetPoint = Owner.PlayerController.Camera.LookVector * rayInt.Value + Owner.PlayerController.Camera.position;
				}
			}
		}

		private bool IsOwnedByOther ()
		{
			// Targets are never treated as foreign when the owner is the local player.
			if ( Owner.IsLocalPlayer )
			{
				return false;
			}
			IOwnerInteractive ioi = GameWorld.GAMEWORLD.WorldItems.ItemsInWorld.FindItem(CurrentTargetVoxel.Value) as IOwnerInteractive;
			if ( ioi == null )
			{
				return false;
			}
			return ( ioi.UniqueId != Owner.UniqueId );
		}

		/// <summary>
		/// The first call on a new target only records it as the dig target, and later calls add up
		/// time through PrimaryBlast. Release, no target or a foreign owner resets progress.
		/// Bedrock only gets the NoBlast wobble, and a failed power draw plays the no-power cue.
		/// </summary>
		public void Dig ( float dt, PressState pressState )
		{
			_lastPlacedVoxel = null;

			if ( CurrentTargetVoxel == null || pressState == PressState.JustBeenReleased || IsOwnedByOther() )
			{
				ResetPrimary();
				_deresTargetVoxel = null;

				return;
			}

			var target = CurrentTargetVoxel.Value;
			var voxType = ( VoxelType ) GameWorld.world.VoxelAt(target);

			if ( CurrentTargetVoxel.Equals(_deresTargetVoxel) )
			{
				if ( voxType == VoxelType.BEDROCK )
				{
					_primaryActivatedTime += dt;
					NoBlast(dt);
					return;
				}

				if ( PrimaryBlast(voxType, dt) )
				{
					float powerUsage = GetPowerUsage(voxType, true);

					// A negative value marks a material too dense for this tool.
					if ( powerUsage < 0 )
					{
						_deResFraction = 0;
						_primaryActivatedTime = 0;
						return;
					}

					if ( Owner.UsePower(powerUsage) )
					{
						PlayActivateSound(true, true);

						GameWorld.WorldItems.RemoveVoxel(CurrentTargetVoxel.Value, Owner.Gamer);

						if ( !VET_TerrainSystem._voxelCodex.IsModel[ ( byte ) voxType ] )
						{
							// Smoke is centred on the voxel by adding half a cell; model voxels
							// get none.
							Vector3 position = CurrentTargetVoxel.Value.asVector3() + new Vector3(0.5f, 0.5f, 0.5f);
							ParticleSystemTask.Construct_ExplosionSmokeMedium(position, Color.WhiteSmoke, 4f, 5, 0);
							ParticleSystemTask.Construct_ExplosionSmokeAccent(position, _derezBurst, 2f, 2, 0);
						}
					}
					else
					{
						PlayActivateSound(false, true);
					}
				}
			}
			else
			{
				ResetPrimary(); 
				_deresTargetVoxel = CurrentTargetVoxel;
			}
		}

		/// <summary>
		/// Returns false with no target, an unplaceable cell, a cell above height 128, or within
		/// 250 ms of the last build. Power is drawn first, but a SolarPanel is placed even when the
		/// draw fails. If placement into the world fails, the item is returned to the local
		/// player's inventory.
		/// </summary>
		public bool Use ( VoxelTypeItem item, GameTime gameTime, float deltaTime, out bool remove)
		{
			remove = false;

			if ( CurrentTargetVoxel == null || _adjTargetVoxel == null || !GameWorld.CanPlace(_adjTargetVoxel.Value) ||
				 _adjTargetVoxel.Value.Y > 128 )
			{
				return false;
			}

			if ( ( gameTime.TotalGameTime.TotalMilliseconds ) - _lastBuild < MinBuildTime )
			{
				return false;
			}

			float powerUsage = GetPowerUsage(item.VoxType, false);
			bool activated = Owner.UsePower(powerUsage);
			if ( !activated && item is SolarPanel )
			{
				activated = true;
			}

			Vector3 target = target = _adjTargetVoxel.Value.asVector3();

			if ( isActiveVoxelNeighbor )
			{
				// Next to a just-placed voxel, an empty or bedrock target accepts only stack
				// items.
				if ( CurrentVoxType == VoxelType.NONE || CurrentVoxType == VoxelType.BEDROCK )
				{
					if ( !( item is VoxelStackItem ) )
					{
						activated = false;
					}
				}
			}

			SecondaryBlast(activated, target);

			if ( activated )
			{
				_lastPlacedVoxel = _adjTargetVoxel;

				// The item may swap itself for another placement item or return null, and it sets
				// remove.
				item = item.GetPlacementItem(CurrentTargetVoxel.Value, _adjTargetVoxel.Value, out remove);

				if ( item == null )
				{
					return false;
				}

				if ( item.VoxType == VoxelType.DOOR_FRAME )
				{
					( ( DoorFrame ) ( object ) item ).Direction = _currentFaceVector;
				}

				if ( !GameWorld.WorldItems.SetVoxel(item, Owner.Gamer) )
				{
					Player.PlayerOne.AddToInventory(item);
					return false;
				}

				GlowCubeAnimate.GlowACube(target, 1.02f, 1f, EdgeGlowColor, _centerGlowColor, _crackColor);

				// Stored as whole milliseconds; the cooldown compares against this truncated
				// value.
				_lastBuild = ( int ) ( gameTime.TotalGameTime.TotalMilliseconds );
				Owner.UpdateBlocks(item, false);
			}

			return activated;
		}

		/// <summary>
		/// Returns -1 when the material is too dense, otherwise density times the rate; density 4
		/// costs 4 to dig and 8 to place.
		/// </summary>
		protected virtual float GetPowerUsage(VoxelType voxelType, bool primary)
		{
			int minerDensity = VET_TerrainSystem._voxelCodex.Density[( byte ) voxelType];

			if ( minerDensity > AllowedDensity )
			{
				return -1;
			}

			return minerDensity * PowerUsage(primary);
		}

		protected virtual float PowerUsage(bool primary)
		{
			if ( !primary )
			{
				return 2f;
			}

			return 1f;
		}

		#region Blast

		protected virtual void SecondaryBlast ( bool activated, Vector3 target )
		{
			_playedNoPower = false;

			PlayActivateSound(activated, false);

			if ( !activated )
			{
				return;
			}

			// Aims at the midpoint between the beam hit point and the centre of the placement
			// cell.
			var finalTarget = ( _gunTargetPoint + target + new Vector3(0.5f, 0.5f, 0.5f) ) * 0.5f;

			FireBullet(ToolTip, finalTarget, true);
		}

		protected void FireBullet(Vector3 toolTip, Vector3 targetPoint,bool hitVoxel)
		{
			Vector3 pickDirection = Vector3.Normalize(targetPoint - ToolTip);
			// The bullet starts 0.3 units behind the tool tip along its path.
			BulletSystem.FireBullet(Bullet.BulletType.Pick_0, toolTip - 0.3f * pickDirection, targetPoint, hitVoxel, false);
		}

		protected void ResetPrimary ()
		{
			_primaryActivatedTime = 0;
			_deResFraction = 0;
			_pulseFraction = 0;
			_pulseFraction2 = 0;

			AudioManager.StopSound(SoundType.BlockCrack, true);

			_playedNoPower = false;
		}

		/// <summary>
		/// Required time is density divided by a third of the allowed density, times 750 ms, with a
		/// floor of 450. With an allowed density of 6, density 4 needs 1500 ms and density 1 is
		/// raised from 375 to 450. Returns true once held time passes it.
		/// </summary>
		protected virtual bool PrimaryBlast ( VoxelType currentVoxel, float dt )
		{
			_primaryActivatedTime += dt;

			float timeFraction = dt * 0.001f;

			// Wraps into 0..1 and advances one unit per second; it scrolls the beam texture.
			_pulseOffset += timeFraction;
			if ( _pulseOffset > 1 )
			{
				_pulseOffset -= 1;
			}
			int destructDensity = VET_TerrainSystem._voxelCodex.Density[ ( byte ) currentVoxel ];
			float activationTime;

			if ( destructDensity <= AllowedDensity )
			{
				// After a no-power cue, progress stops until the battery covers the cost again.
				if ( _playedNoPower && Owner.BatteryLevel < GetPowerUsage(currentVoxel, true) )
				{
					return false;
				}

				if ( AudioManager.PlaySounds )
				{
					AudioManager.PlayCue(SoundType.BlockCrack, null, false);
				}

				activationTime = ( float ) destructDensity / ( AllowedDensity / 3f ) * 750f;
				activationTime = Math.Max(activationTime, MinCutTime);

				_deResFraction = _primaryActivatedTime / activationTime;
			}
			else
			{
				NoBlast(dt);
				return false;
			}

			_pulseFraction += timeFraction * 32;
			_pulseFraction2 += timeFraction * 3;

			// 50 particles per second, with the fraction carried over: 16 ms adds 0.8 and emits
			// none, and the next 16 ms reaches 1.6, emits one and keeps 0.6.
			_plasmaBeamFraction += timeFraction * 50;
			var beamParticles = ( int ) _plasmaBeamFraction;
			_plasmaBeamFraction -= beamParticles;
			ParticleSystemTask.Construct_EmitBeamContactPoint(beamParticles, _gunTargetPoint, _currentFaceVector, _derezCore, _derezPlasma, 0);

			return ( _primaryActivatedTime > activationTime );
		}

		private void NoBlast ( float delta )
		{
			// Both callers add dt before calling, so this equals delta only on the first frame
			// after a reset.
			if ( _primaryActivatedTime == delta )
			{
				// playsound one time only
				AudioManager.StopSound(SoundType.BlockCrack);
				AudioManager.PlaySound(SoundType.ShieldImpact);
			}
			// The sine keeps going after one second and turns negative; DrawExtra clamps the glow
			// alpha at zero.
			_deResFraction = (float) Math.Sin(( _primaryActivatedTime / 1000 ) * Math.PI) / 2; // sine wave from 0 - 0.5 - 0
		}

		protected virtual void PlayActivateSound ( bool activated, bool primary )
		{
			if ( !activated )
			{
				// The failure cue plays once until _playedNoPower is cleared by a success, a reset
				// or SecondaryBlast.
				if ( !_playedNoPower )
				{
					AudioManager.StopSound(SoundType.BlockCrack);
					AudioManager.StopSound(SoundType.MarkerOut);
					AudioManager.PlaySound(SoundType.MarkerOut);
					_playedNoPower = true;
					_deResFraction = 0;
				}
				return;
			}
			_playedNoPower = false;
			if ( AudioManager.PlaySounds )
			{
				AudioManager.PlaySound(primary ? SoundType.Primary : SoundType.Secondary);
			}
		}

		#endregion

		/// <summary>
		/// Draws the fading last highlight and the current highlight, which moves to the adjacent
		/// cell next to a just-placed voxel. A beam is drawn while primary time is nonzero.
		/// </summary>
		protected override void DrawExtra ( Player player, GameTime gameTime )
		{
			Camera camera = player.PlayerController.Camera;
			if ( _lastTargetVoxel != null && _fadeLastOpacity != 0 )
			{
				Color col = GetReticleColor(_lastTargetVoxel.Value);
				Vector4 lCol = col.ToVector4();

				_gcube.Position = _lastTargetVoxel.Value.asVector3();
				lCol.W = _fadeLastOpacity;

				// Opaque voxels glow only on the hit face; translucent ones and active-neighbour
				// cases glow on every face.
				if ( !VertexLightProcessor._translucentTypes[ ( int ) _lastVoxType ] && !isActiveVoxelNeighbor )
				{
					EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position, _gcube, 1.02f, _lastFaceVector, lCol, Vector4.Zero, Vector4.Zero, Vector4.Zero);
				}
				else
				{
					EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position, _gcube, 1.02f, GlowFaceAll, lCol, Vector4.Zero, Vector4.Zero, Vector4.Zero);
				}
			}
			if ( CurrentTargetVoxel != null )
			{
				Vector3i position;
				if ( isActiveVoxelNeighbor && _adjTargetVoxel.HasValue )
				{
					position = _adjTargetVoxel.Value;
				}
				else
				{
					position = CurrentTargetVoxel.Value;
				}

				Vector4 col = GetReticleColor(position).ToVector4();

				_gcube.Position = position.asVector3();

				col.W = _fadeInOpacity;

				// Progress 0.8 gives a centre alpha of 0.6 and a crack alpha of 0.15; cracks
				// appear only past half progress.
				_centerGlowColor.W = Math.Max(0, ( _deResFraction - 0f )) * 0.75f;
				_crackColor.W = Math.Max(0, ( _deResFraction - 0.5f )) * 0.5f;

				if ( !VertexLightProcessor._translucentTypes[ ( int ) CurrentVoxType ] && !isActiveVoxelNeighbor )
				{
					EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position, _gcube, 1.02f, _currentFaceVector, col, EdgeGlowColor, _centerGlowColor, _crackColor);
				}
				else
				{
					EffectsHelper.RenderGlowCube(camera.viewMatrix, camera.projectionMatrix, camera.position, _gcube, 1.02f, GlowFaceAll, col, EdgeGlowColor, _centerGlowColor, _crackColor);
				}
			}
			if ( _primaryActivatedTime != 0 )
			{
				Vector3 pickDirection = Vector3.Normalize(_gunTargetPoint - ToolTip);
				// The beam starts behind the tip and stops short of the hit point so it does not
				// overlap the cube.
				Vector3 start = ToolTip - pickDirection * 0.375f;
				Vector3 endOfRay = _gunTargetPoint - pickDirection * 0.25f;
				float distance = Vector3.Distance(endOfRay,ToolTip) * 0.25f;
				Matrix cylinder = Cylinder.PointCylinder(endOfRay, start, 0.1f);
				EffectsHelper.RenderWeaponCylinder(camera, pickDirection, cylinder, start, _beamCore, _beamPulse, _beamInnerPulse, -_pulseOffset, distance);
			}
		}

		#endregion

		public BasicMinerTool () : base() { }



		public override XElement Serialize ( string elementName )
		{
			XElement root = base.Serialize(elementName);

			// Level and density are stored as attributes on the base element, under the names
			// defined at the end of the class.
			root.Add(new XAttribute(XmlAllowedDensity, AllowedDensity));
			root.Add(new XAttribute(XmlLevel, Level));

			return root;
		}

		public override void Deserialize ( XElement element )
		{
			// Level goes through the property, so loading also rebuilds colours and range before
			// the base reads its own data.
			AllowedDensity = XmlUtils.GetIntAttribute(element, XmlAllowedDensity);
			Level = XmlUtils.GetIntAttribute(element, XmlLevel);

			base.Deserialize(element);
		}

		#region Constants

		private const string XmlAllowedDensity = "AllowedDensity";

		private const string XmlLevel = "Level";

		#endregion
	}
}
