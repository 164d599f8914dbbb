/*
 * Makes a placed door-frame voxel act as a sliding door. The frame has a Direction and a Size of
 * up to MaxAbility cells; opening pulls the blocks in those cells toward the frame one cell per
 * step, and closing lays them back out. OperateDoor records the block types in _doorPieces and
 * sets Opening or Closing. Update then takes one step every WAITTIME ms through ProcessOpeningDoor
 * or ProcessClosingDoor, and CheckIsBlocked pushes or hurts the local player in the way. Size
 * changes and door operations are broadcast to other players, and direction, state, size and
 * pieces are saved and sent by Serialize/Deserialize and Pack/UnPack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameModeUtility;
using Prilerel.Helpers;
using Prilerel.IO;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using Prilerel.World.HitDetection;
using Prilerel.World.Physics;
using SpaceMiner.GameObjects;
using SpaceMiner.GameObjects.Bullets;
using SpaceMiner.Networking.NetMessages.WorldChange;

namespace SpaceMiner.GameObjects.Items
{
  public class DoorFrame : VoxelTypeGear, IInteractive
  {
    /// <summary>
    /// Per-level maximum sizes (level 1 gives 2 cells, level 2 gives 5, all others 10), the delay
    /// in ms between door steps, and how long in ms the highlight takes to fade after an
    /// interaction.
    /// </summary>
    const int MAX_L1 = 2, MAX_L2 = 5, MAX_L3 = 10, WAITTIME = 500, FADETIME = 10000;
    private static readonly Vector3 GlowFaceAll = new Vector3(2f, 0f, 0f);
    /// <summary>
    /// Step from the frame to each door cell; cell k is Position + Direction * k for k = 1..Size.
    /// </summary>
    public Vector3 Direction = Vector3.Zero;
    public int Size = 1, MaxAbility;
    /// <summary>
    /// Set by a first interaction; only a second interaction before the fade runs out changes Size.
    /// </summary>
    public bool RecentInteract;
    /// <summary>
    /// _doorPadding is Size minus the stored piece count. While closing, _doorPadCount counts the
    /// extra waits spent before pieces move out.
    /// </summary>
    protected int _doorPadding, _doorPadCount;
    private double _fadeTimer;
    private int _currentIndex;
    /// <summary>
    /// Block types taken from the door cells, nearest to the frame first. They are held while the
    /// door is open and cleared once it has closed, because the blocks are then back in the world.
    /// </summary>
    private List<ZalbeTo.VoxelType> _doorPieces = new List<ZalbeTo.VoxelType>();
    private DoorState _state = DoorState.Closed;
    /// <summary>
    /// Milliseconds since the last step. Setting it to WAITTIME makes the next Update step at once;
    /// setting it to 0 waits a full WAITTIME.
    /// </summary>
    private double _doorMotion = 500.0;
    /// <summary>
    /// Static, so all door frames share one cue, emitter and listener; each moving door re-aims
    /// them in Update.
    /// </summary>
    private static AudioEmitter emitter;
    private static AudioListener listener;
    private static Cue soundCue;
    /// <summary>
    /// Scratch lists rebuilt on every opening or closing step.
    /// </summary>
    protected List<ZalbeTo.VoxelType> _openingDoor = new List<ZalbeTo.VoxelType>();
    protected List<ZalbeTo.VoxelType> _closingDoor = new List<ZalbeTo.VoxelType>();
    private bool _isBlocked;
    /// <summary>
    /// Built in a field initializer, so every constructor needs the screen manager's graphics
    /// device to exist already.
    /// </summary>
    private readonly GlowCube _gcube = new GlowCube(Prilerel.GlobalHelpers.screenManager.GraphicsDevice);

    public enum DoorState { Open, Opening, Closed, Closing }

    public DoorFrame(string name, int level)
      : base(name, ZalbeTo.VoxelType.DOOR_FRAME)
    {
      Level = level;
      MaxAbility = GetMax(level);
      // A new frame has no door cells until PlayerInteract grows Size.
      Size = 0;

      // The shared audio objects are created by the first frame built through this constructor.
      if (soundCue == null)
        soundCue = AudioManager.GetCue(SoundType.DOORGEAR);

      if (emitter == null)
        emitter = new AudioEmitter();
      if (listener == null)
        listener = new AudioListener();
      soundCue.Apply3D(listener, emitter);

    }

    /// <summary>
    /// Any level other than 1 or 2, including 0 or levels above 4, falls back to MAX_L3.
    /// </summary>
    private int GetMax(int level)
    {
      int ret = MAX_L3;
      switch (level)
      {
        case 1:
          ret = MAX_L1;
          break;
        case 2:
          ret = MAX_L2;
          break;
        case 3:
        case 4:
          ret = MAX_L3;
          break;
      }
      return ret;
    }

    public override void Initialize()
    {
      Scale = 0.4f;
      HotbarItem = CanStack = true;
      StackableRendering = true;
    }
    /// <summary>
    /// Copies only name and level; direction, size and door pieces start at their defaults.
    /// </summary>
    protected override BaseItem Clone()
    {
      return new DoorFrame(Name, Level);
    }
    public override Prilerel.Primitive.BaseModel Model
    {
      get { return null; }
    }
    /// <summary>
    /// Empties only cells holding an opening or open marker, so the blocks of a closed door stay in
    /// place. Pieces go back to the local player only when asked, and the list is cleared either
    /// way.
    /// </summary>
    public void ClearDoor(bool returnInventoryToThisPlayer)
    {
      for (int i = 0; i < Size; i++)
      {
        Vector3i pos = Position + new Vector3i(Direction * (i + 1));

        byte voxel = World.WORLD.VoxelAt(pos.asVector3());
        if (voxel == (byte)ZalbeTo.VoxelType.DOOR_OPENING || voxel == (byte)ZalbeTo.VoxelType.DOOR_OPEN)
          World.WORLD.SetVoxel(SetVoxelCommand.AllocateCommand(pos, (byte)ZalbeTo.VoxelType.NONE, null, false));
      }

      if (returnInventoryToThisPlayer)
      {
        for (int i = 0; i < _doorPieces.Count; i++)
        {
          Player.PlayerOne.AddToInventory(ItemFactory.GetItem(ItemFactory.GetName(_doorPieces[i])));
        }
      }
      _doorPieces.Clear();
    }

    /// <summary>
    /// Acts only on a real transition (Opening from Closed, Closing from Open), so repeated
    /// messages are ignored. It passes broadcast false so the operation is not sent back out.
    /// </summary>
    public void OperateDoor(SpaceMiner.Networking.NetMessages.DoorOperateMsg msg)
    {
      if ((msg.State == DoorState.Opening && _state == DoorState.Closed) || 
           (msg.State == DoorState.Closing && _state == DoorState.Open))
        this.OperateDoor(msg.Position, false);
     }

    /// <summary>
    /// Replaces only the state and the piece list; world voxels and _currentIndex are not changed.
    /// </summary>
    public void HardSetDoor(Vector3i pos, DoorState state, ZalbeTo.VoxelType[] voxelTypes)
    {
      switch (state)
      {
        case DoorState.Closed:
        {
          _state = state;
          _doorPieces.Clear();
          foreach (ZalbeTo.VoxelType entry in voxelTypes)
            _doorPieces.Add(entry);
          break;
        }
        case DoorState.Open:
        {
          _state = state;
          _doorPieces.Clear();
          foreach (ZalbeTo.VoxelType entry in voxelTypes)
            _doorPieces.Add(entry);
          break;
        }
        default:
          Logger.Log("Asked to hardSet a Door to non-viable state.");
          break;
      }
    }

    public void OperateDoor(Vector3i pos, bool broadcast)
    {
      bool broadcast1 = true;
      Vector3i sendPos = pos;
      // A frame with no size has no door to move.
      if (Size == 0)
        return;
      switch (_state)
      {
        case DoorState.Closed:
          // Walks outward collecting block types. For example, Size 3 along +X from (10,0,0)
          // checks (11,0,0) to (13,0,0). The scan stops at the first cell that is empty, a model,
          // not suckable (below level 4) or a door frame (level 4 and up), so only an unbroken run
          // next to the frame becomes the door.
          _doorPieces.Clear();
          int doorPieceCount = 0;
          for (int i = 0; i < Size; i++)
          {
            pos += new Vector3i(Direction);
            byte curVoxel = World.WORLD.VoxelAt(pos);

            // This cell value aborts the whole operation with no state change.
            if (curVoxel == 254)
              return;

            if (curVoxel == 0 || (Level < 4 && !Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.CanDoorFrameSuck[(int)curVoxel]) || (Level >= 4 && curVoxel == (byte)ZalbeTo.VoxelType.DOOR_FRAME) || Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsModel[(int)curVoxel])
              break;

            _doorPieces.Add((ZalbeTo.VoxelType)curVoxel);
            doorPieceCount++;
          }
          // No movable block next to the frame, so the door stays Closed.
          if (doorPieceCount == 0)
            return;

          // pos is now the cell where the scan stopped, or the last collected cell if all Size
          // cells were taken.
          GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(pos);

          // Makes the first opening step run on the next Update.
          _doorMotion = WAITTIME;
          _currentIndex = 0;
          _state = DoorState.Opening;
          _isBlocked = false;
          broadcast1 = true;
          break;

        case DoorState.Open:
          GameWorld.GAMEWORLD.WorldItems.switchVoxelList.Add(pos);

          _doorMotion = WAITTIME;
          _state = DoorState.Closing;
          broadcast1 = true;
          // Closing counts _currentIndex down from the piece count; see ProcessClosingDoor.
          _currentIndex = _doorPieces.Count;
          break;
        default:
          break;
      }
      // The message carries the original frame position and the new state. A call made while
      // already Opening or Closing still sends the current state, and receivers act on it only if
      // it is a transition from their own state.
      if (broadcast)
      {
        if (broadcast1)
        {
          NetworkMessage msg = SpaceMiner.Networking.NetMessages.DoorOperateMsg.PackMessage(_state, sendPos);
          msg.Gamer_To = msg.Gamer_From = NetworkHandler.ThisGamer;
          msg.Broadcast = true;

          NetworkHandler.SendMessageR(msg);
        }
      }
    }

    /// <summary>
    /// Looks one cell beyond tempPos; if it matches one of the local player's check positions, the
    /// player overlaps the door. If every player cell one step further along Direction is air or a
    /// door marker, the player is pushed one cell. Otherwise the door waits a full step and the
    /// player takes 0.3 damage. wasAir is false only when _isBlocked is set.
    /// </summary>
    protected void CheckIsBlocked(Vector3i tempPos)
    {
      _isBlocked = false;

      Vector3i tempDirection = new Vector3i(Direction);
      tempPos += new Vector3i(Direction);
      bool canCrush = false;
      bool wasAir = true;
      for (int p = 0; p < Player.PlayerOne.PlayerController.PositionCheck.Length; p++) // if players foot position matches door position crush player!
      {
        if (tempPos == Player.PlayerOne.PlayerController.PositionCheck[p])
        {
          canCrush = true;
          for (int a = 0; a < Player.PlayerOne.PlayerController.PositionCheck.Length; a++)
          {
            ZalbeTo.VoxelType t = (ZalbeTo.VoxelType)World.WORLD.VoxelAt(Player.PlayerOne.PlayerController.PositionCheck[a] + tempDirection);
            switch (t)
            {
              case ZalbeTo.VoxelType.NONE: continue;
              case ZalbeTo.VoxelType.DOOR_OPENING: continue;
              case ZalbeTo.VoxelType.DOOR_OPEN: continue;
              default: wasAir = false; _isBlocked = true; break;
            }
          }
        }
        if (_isBlocked)
          break;
      }
      if (_isBlocked) // matching with players pos, blocked
      {
        AudioManager.PlaySound(SoundType.DOORGEARBLOCKEDSTART);
        _doorMotion = 0;
        _isBlocked = true;
        Player.PlayerOne.TakeDamage(0.3f);
        AudioManager.PlaySound(SoundType.DOORGEARBLOCKEDEND);
      }
      else if (canCrush)
      {
        if (wasAir)
        {
          Player.PlayerOne.PlayerController.SetPosition(Player.PlayerOne.PlayerController.Position + Direction);
          // Gravity stays off for 1500 ms after the push.
          Player.PlayerOne.PlayerController.NoGravityMS = 1500;
          _doorMotion = 0;
        }
      }
    }
    public void Update(GameTime gameTime)
    {
      // The timer stops growing once past FADETIME, and RecentInteract then expires, so the next
      // interaction only re-arms.
      if (_fadeTimer <= FADETIME)
        _fadeTimer += gameTime.ElapsedGameTime.TotalMilliseconds;
      else
        RecentInteract = false;

      if (_state != DoorState.Opening && _state != DoorState.Closing)
        return;

      // The shared emitter and listener are moved to this door and the local player before each
      // moving door's sound update.
      emitter.Position = fPosition;
      emitter.Up = Vector3.Up;
      listener.Position = Player.PlayerOne.PlayerController.Position;
      listener.Up = Vector3.Up;
      listener.Forward = Player.PlayerOne.Camera.LookVector;
      soundCue.Apply3D(listener, emitter);

      switch (_state)
      {
        default:
          return;

        case DoorState.Opening:
          // For example, Size 5 with 3 pieces gives a padding of 2.
          _doorPadding = Size - _doorPieces.Count;
          _doorMotion += gameTime.ElapsedGameTime.TotalMilliseconds;
          if (!soundCue.IsPlaying)
            soundCue.Play();
          if (soundCue.IsPaused)
            soundCue.Resume();

          if (_doorMotion > WAITTIME)
            ProcessOpeningDoor();
          break;

        case DoorState.Closing:
          _doorPadding = Size - _doorPieces.Count;
          _doorMotion += gameTime.ElapsedGameTime.TotalMilliseconds;
          if (!soundCue.IsPlaying)
            soundCue.Play();
          if (soundCue.IsPaused)
            soundCue.Resume();

          // Closing first spends _doorPadding + 1 waits, with the pad count going 0, 1, 2 for a
          // padding of 2. Because OperateDoor primes the first wait to fire at once,
          // ProcessClosingDoor first runs about 1.5 s later.
          if (_doorMotion > WAITTIME)
          {
            if (_doorPadCount <= _doorPadding)
            {
              _doorPadCount++;
              _doorMotion = 0;
            }
            else
              ProcessClosingDoor();
          }
          break;

        case DoorState.Closed:
          break;
      }
    }

    /// <summary>
    /// Each step shifts the remaining pieces one cell toward the frame and marks the outermost cell
    /// DOOR_OPENING, writing only cells whose type changes. With pieces A,B,C, step 0 puts B in
    /// cell 1, C in cell 2 and the marker in cell 3. Step 1 puts C in cell 1 and the marker in cell
    /// 2. Step 2 marks cell 1 and, with nothing left to shift, sets Open.
    /// </summary>
    private void ProcessOpeningDoor()
    {
      _openingDoor.Clear();
      for (int i = 1 + _currentIndex; i < _doorPieces.Count; i++)
        _openingDoor.Add(_doorPieces[i]);

      for (int i = 0; i < _openingDoor.Count; i++)
      {
        if (_openingDoor[i] != _doorPieces[i + _currentIndex])
        {
          Vector3i curPos = Position + new Vector3i(Direction * (i + 1));
          World.WORLD.SetVoxel(SetVoxelCommand.AllocateCommand(curPos, (byte)_openingDoor[i], null, false));
        }
      }

      GameWorld.GAMEWORLD.WorldItems.SetVoxelForced_FromDoor(Position + new Vector3i(Direction * (_doorPieces.Count - _currentIndex)),
        ZalbeTo.VoxelType.DOOR_OPENING, null, true);

      if (_openingDoor.Count == 0)
      {
        _state = DoorState.Open;
        _doorPadding = 0; _doorPadCount = 0;
        soundCue.Pause();
      }

      _currentIndex++;
      _doorMotion = 0;
    }

    /// <summary>
    /// Lays the pieces back out from the frame, outermost piece leading. With A,B,C, the first call
    /// (index 3) writes nothing. Index 2 puts C in cell 1, index 1 puts C in cell 2 and B in cell
    /// 1, and index 0 fills cells 3, 2 and 1 with C, B and A, then closes the door.
    /// </summary>
    private void ProcessClosingDoor()
    {
      _closingDoor.Clear();

      for (int i = _doorPieces.Count - 1; i >= _currentIndex; i--)
        _closingDoor.Add(_doorPieces[i]);

      for (int i = 0; i < _closingDoor.Count; i++)
      {
        Vector3i curPos = Position + new Vector3i(Direction * (_closingDoor.Count - i));
        // Only cells that differ are written, and each is checked for the player first. A block
        // ends the step without lowering _currentIndex, so the same step is retried after the next
        // wait.
        if ((byte)_closingDoor[i] != World.WORLD.VoxelAt(curPos))
        {
          CheckIsBlocked(curPos);
          if (_isBlocked)
            break;
          GameWorld.GAMEWORLD.WorldItems.SetVoxelForced_FromDoor(curPos,
                                                                 _closingDoor[i], null, true);
        }
      }
      // Every piece is back in the world, so the list is emptied.
      if (_doorPieces.Count == _closingDoor.Count)
      {
        _doorPieces.Clear();
        _closingDoor.Clear();

        _state = DoorState.Closed;
        _doorPadding = 0; _doorPadCount = 0;
        soundCue.Pause();
      }
      if (!_isBlocked)
        _currentIndex--;
      _doorMotion = 0;
    }

    /// <summary>
    /// Outlines each door cell in yellow; the alpha falls from 1 toward 0 as the fade timer runs to
    /// FADETIME.
    /// </summary>
    public void DrawDoorGlowCubes(Player player, GameTime gameTime)
    {
      Prilerel.Camera cam = player.Camera;
      Vector4 glowEdgeColor = new Vector4(Color.Yellow.ToVector3(), 1f - (float)(_fadeTimer / FADETIME));

      _gcube.Position = Position.asVector3();
      for (int i = 1; i <= Size; i++)
      {
        _gcube.Position += Direction;
        EffectVoxMap.EffectsHelper.RenderGlowCube(cam.viewMatrix, cam.projectionMatrix,
                                                  cam.position, _gcube,
                                                  1.02f, GlowFaceAll, glowEdgeColor,
                                                  Vector4.Zero, Vector4.Zero, Vector4.Zero);
      }
    }

    /// <summary>
    /// The first interaction only arms RecentInteract. Each later one within the fade window grows
    /// Size by one and wraps to 0 past MaxAbility, so a MaxAbility of 2 cycles 1, 2, 0, 1.
    /// </summary>
    public void PlayerInteract(Player player, bool interact)
    {
      if (!interact) // no other player actions can increase or decrease the size, close doors
        return;
      _fadeTimer = 0;
      if (!RecentInteract)
      {
        RecentInteract = true;
        return;
      }

      // If the next cell this door would take is already a cell of a nearby door (distance minus
      // both sizes at most 1), Size drops to 0 before the increment, leaving one cell.
      for (int i = 0; i < GameWorld.GAMEWORLD.WorldItems.doorFrameList.Count; i++)
      {
        DoorFrame door = GameWorld.GAMEWORLD.WorldItems.doorFrameList[i];
        if (door == null)
          continue;
        Vector3i pos = Position;
        float distance = Vector3.Distance(pos.asVector3(), door.Position.asVector3());
        if (distance - (door.Size + this.Size) <= 1f)
        {
          for (int x = 0; x < door.Size; x++)
          {
            Vector3i t1 = Position;
            if (t1.asVector3() + Direction * (this.Size + 1) == (door.Position.asVector3() + door.Direction * (x + 1)))
            {
              Size = 0;
            }
          }
        }
      }
      // increase size or reset it to zero when it's at max level
      Size++;
      if (Size > MaxAbility)
        Size = 0;

      // The new size is sent to all players as a byte, and InteractDoorNetwork applies it.
      NetworkMessage msg = DoorInteractMsg.PackMessage((byte)Size, this.Position);
      msg.Gamer_From = Prilerel.Network.PrilerelNetworkHandler.NetworkHandler.ThisGamer;
      msg.Broadcast = true;

      NetworkHandler.SendMessageR(msg);
    }

    /// <summary>
    /// Also arms RecentInteract and restarts the fade, so the receiver's next interaction changes
    /// the size directly.
    /// </summary>
    public void InteractDoorNetwork(DoorInteractMsg msg)
    {
      this.Size = msg.DoorSize;
      RecentInteract = true;
      _fadeTimer = 0;
    }

    public bool IsInteractType(InteractionType type)
    {
      return type == InteractionType.XInteract;
    }

    #region BaseItem Implementation
    /// <summary>
    /// Sets neither Level nor MaxAbility, and does not create the shared audio objects that Update
    /// uses.
    /// </summary>
    public DoorFrame()
    {

    }

    public override XElement Serialize(string elementName)
    {
      var element = base.Serialize(elementName);

      element.Add(new XAttribute("DoorDirection", Direction.Serialize()));
      element.Add(new XAttribute("CI", _currentIndex));
      element.Add(new XAttribute("DS", (int)_state));
      element.Add(new XAttribute("DoorSize", this.Size));
      element.Add(new XAttribute("DoorMax", this.MaxAbility));
      element.Add(new XAttribute("DP", GetDoorPieces()));
      return element;
    }

    /// <summary>
    /// Level comes from base.Deserialize, so GetMax must run after it. A missing DoorSize or
    /// DoorMax defaults to the level maximum, not 0, and a missing DS reads as 0, which is
    /// DoorState.Open.
    /// </summary>
    public override void Deserialize(XElement element)
    {
      Direction = Parse(element.GetAttribute("DoorDirection"));
      _doorPieces = LoadDoorPieces(element.GetAttribute("DP"));
      _currentIndex = element.GetIntAttribute("CI", 0);
      _state = (DoorState)element.GetIntAttribute("DS", 0);

      base.Deserialize(element);
      int max = GetMax(Level);
      Size = element.GetIntAttribute("DoorSize", max);
      MaxAbility = element.GetIntAttribute("DoorMax", max);
    }

    /// <summary>
    /// Field order must match UnPack. The state goes as one flag, 1 for Open or Opening, so Opening
    /// arrives as Open and Closing as Closed.
    /// </summary>
    public override void Pack(Prilerel.IO.DynamicCustomBinaryBuffer buffer)
    {
      base.Pack(buffer);

      byte dir = (byte)DirectionCodeDecoder.GetDirForVector3(Direction);
      buffer.Write(dir);

      byte isOpening = 0;
      if (_state == DoorState.Open || _state == DoorState.Opening)
        isOpening = 1;

      buffer.Write(isOpening);
      buffer.Write((byte)Size);
      buffer.Write((byte)MaxAbility);

      byte pieceCount = (byte)_doorPieces.Count;
      buffer.Write(pieceCount);

      for (int i = 0; i < pieceCount; i++)
        buffer.Write((byte)_doorPieces[i]);
    }

    public override void UnPack(Prilerel.IO.DynamicCustomBinaryBuffer buffer)
    {
      base.UnPack(buffer);

      // An unknown direction code leaves Direction unchanged.
      int dir = buffer.ReadByte();
      if (dir < DirectionCodeDecoder.Direction_Vector3.Length)
        Direction = DirectionCodeDecoder.Direction_Vector3[dir];

      int isOpening = buffer.ReadByte();
      if (isOpening == 1)
        _state = DoorState.Open;
      else
        _state = DoorState.Closed;

      Size = buffer.ReadByte();
      MaxAbility = buffer.ReadByte();

      int pieceCount = buffer.ReadByte();
      _doorPieces.Clear();

      for (int i = 0; i < pieceCount; i++)
        _doorPieces.Add((ZalbeTo.VoxelType)buffer.ReadByte());
    }

    /// <summary>
    /// Joins the pieces as numbers separated by '|', for example "3|3|7"; an empty list gives an
    /// empty string.
    /// </summary>
    string GetDoorPieces()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(20 * 4);
      foreach (ZalbeTo.VoxelType voxType in _doorPieces)
      {
        if (sb.Length > 0)
          sb.Append("|");
        sb.Append((byte)voxType);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Entries that do not parse as integers are skipped, so an empty string yields an empty list.
    /// Parsed values are cast through byte, keeping only the low 8 bits.
    /// </summary>
    List<ZalbeTo.VoxelType> LoadDoorPieces(string doorInfo)
    {
      string[] doorTypes = doorInfo.Split('|');
      List<ZalbeTo.VoxelType> ret = new List<ZalbeTo.VoxelType>(doorTypes.Length);
      int dirNum;
      foreach (string doorType in doorTypes)
      {
        if (Int32.TryParse(doorType, out dirNum))
          ret.Add((ZalbeTo.VoxelType)(byte)dirNum);
      }

      return ret;
    }
    #endregion
  }
}
