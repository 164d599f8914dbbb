/*
 * Runs a player-deployed mining bot that carries out a small program parsed from a command string.
 * The constructor turns the string into a list of BotAction entries. Update, called each frame,
 * first finishes any pending move, turn or dig; otherwise it waits botDelay seconds and runs the
 * entry at botActionCursor through DoAction. Digging marks targetVoxel and removes it later in
 * ActuallyRemove, and building takes matching blocks from the player's storages. Moves and turns
 * are broadcast as NetworkBot messages when CheckSanity passes. Setting remove, by finishing the
 * program or by player interaction, makes the next Update return the bot to inventory.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.GameObjects.Players;
using SpaceMiner.Screens.Hud;
using Prilerel;
using Prilerel.GameObjects;
using Prilerel.Primitive;
using ZalbeTo;
using Prilerel.Network;
using SpaceMiner.GameObjects.BotScripts;
using Microsoft.Xna.Framework.Audio;
using Prilerel.Audio;
#endregion
namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// A bot that lives in the gameworld.
    /// </summary>
    public class Bot :WorldAvatar, IInteractive, INetworkObject
    {
        #region Private Vars
        /// <summary>
        /// Destination of the move in progress; Vector3.Zero means no move is pending, and Update
        /// checks this before any turn or action.
        /// </summary>
        public Vector3 newPosition = Vector3.Zero;
        public Vector3 facing;
        /// <summary>
        /// Target facing of a turn in progress; Vector3.Zero means no turn is pending, and DoRotate
        /// resets it to zero when the turn completes.
        /// </summary>
        public Vector3 newFacing = Vector3.Zero;
        public float rotation;
        /// <summary>
        /// Seconds accumulated since the last reset; Update compares it with botDelay to start the
        /// next action and with two thirds of botDelay to finish a dig.
        /// </summary>
        double delay = 0;
        List<BotAction> actions = new List<BotAction>();
        /// <summary>
        /// Pause in seconds between actions; it also sets speed, so a one-voxel move or a quarter
        /// turn takes about the same 0.8 s.
        /// </summary>
        float botDelay = 0.8f;

        /// <summary>
        /// While this is set, Update keeps calling ActuallyRemove and runs no further action.
        /// </summary>
        public Vector3i? targetVoxel = null;//the voxel it is digging up
        /// <summary>
        /// Share of the dig wait that has elapsed, delay divided by two thirds of botDelay; it runs
        /// from 0 to 1 during a dig and is not clamped at other times.
        /// </summary>
        public float derexFraction;
        /// <summary>
        /// Units per second for moves and the turn-rate factor in DoRotate; the constructor sets it
        /// to 1 / botDelay = 1.25.
        /// </summary>
        float speed = 1;
        public string commands;// The commands in compacted string form
        /// <summary>
        /// Index into actions of the next entry to run; it advances only when DoAction returns
        /// true, so a failed action is tried again.
        /// </summary>
        public int botActionCursor = 0;
        /// <summary>
        /// Set by RemoveBot once the bot is returned; PlayerInteract ignores the bot from then on.
        /// </summary>
        public bool done = false;
        /// <summary>
        /// Set when the command string starts with '1'; the cursor then wraps to 0 at the end of
        /// the list.
        /// </summary>
        public bool repeat;
        /// <summary>
        /// Requests removal: Update calls RemoveBot on the next frame, and RemoveBot leaves this
        /// set when the return fails, so it is tried again.
        /// </summary>
        public bool remove = false;

        public bool _waitingVoxelACK = false;
        /// <summary>
        /// Looping hum started in the constructor and positioned each frame by UpdateSound.
        /// </summary>
        public Cue soundCue;
        AudioListener listener = new AudioListener();
        AudioEmitter emitter = new AudioEmitter();
        #endregion
        #region Properties 
        public override Vector3 Position
        {
            get;
            set;
        }
        public override Vector3 Velocity
        {
            get { return Vector3.Zero; }
        }
        public override Vector3 PersonalDown
        {
            get;
            set;
        }
        public override Vector3 PersonalForward
        {
            get;
            set;
        }
        public override Vector3 LookVector
        {
            get;
            set;
        }
        public override bool IsOnGround()
        {
            return true;
        }
        public override bool CacheLocationInWorld { get { return true; } }
        /// <summary>
        /// Through BotGamer this reads as "Bot:" followed by the owner's gamertag.
        /// </summary>
        public override string StringTag { get { return Gamer.Gamertag; } }
        public override PrilerelNetworkGamer Gamer
        {
            get;
            set;
        }
        public int NetworkId { get; set; }
        /// <summary>
        /// Assignments are ignored; the id always comes from Gamer, which for a BotGamer is the
        /// owner's id.
        /// </summary>
        public override int UniqueId { get { return Gamer.UniqueID; } set { } }
        public override byte TeamId { get; set; }

        /// <summary>
        /// A build command's single digit indexes this array, so at most ten block types can be
        /// addressed.
        /// </summary>
        public VoxelTypeItem[] voxelTypes = new VoxelTypeItem[10];// our copies of what blocks the bot can use and the command to add
        public static int BOT_ID = -10;
        public Guid? BotId { get; set; } // The deploy id
        BotItem _item;
        /// <summary>
        /// Setting a non-null item marks it deployed and copies its DeployId into BotId; setting
        /// null leaves BotId unchanged.
        /// </summary>
        public BotItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
                if (_item != null)
                {
                    _item.Deployed = true;
                    BotId = _item.DeployId;
                }
            }
        }
        #endregion

        #region Constructor
        public Bot() { }
        /// <summary>
        /// Builds a bot at inPos cut to whole coordinates, facing the axis direction nearest
        /// inFace, then parses command into actions. The first character is '1' to repeat. The
        /// tokens after it are 'b' build, 'a' dig and 'm' move, each with an optional direction
        /// letter f, d, u or z; 'b' also takes an optional digit. 'l' and 'r' turn. 'c' takes an
        /// optional direction and then two actions: the first runs when that neighbour is empty,
        /// the second otherwise. For example, '1cfmfr' repeats "move forward if the voxel ahead is
        /// empty, else turn right".
        /// </summary>
        public Bot(Vector3 inPos,Vector3 inFace, string command,VoxelTypeItem[] types, PrilerelNetworkGamer owner)
        {
            // The bot acts under its own gamer that wraps the owner, so its network messages and
            // voxel changes carry the bot tag and the owner's id.
            Gamer = new BotGamer(owner);

            // for use with mining.
            speed = 1f / (float)botDelay;

            // Only the array reference is stored, so later changes the caller makes to the array
            // show up here.
            voxelTypes = types;//copy voxeltypes

            newPosition = Vector3.Zero;
            newFacing = Vector3.Zero;
            commands = command;

            // The (int) casts truncate toward zero, so (2.7, -1.3, 0) becomes (2, -1, 0).
            Position = new Vector3((int)inPos.X, (int)inPos.Y, (int)inPos.Z);

            // The checks run in order and later ones win: inFace (0.7, 0, 0.7) first picks Right,
            // then Backward. If no component passes 0.5, facing stays Vector3.Zero.
            if (inFace.X > 0.5)
            {
                facing = Vector3.Right;
            }
            if (inFace.X < -0.5)
            {
                facing = Vector3.Left;
            }
            if (inFace.Z > 0.5)
            {
                facing = Vector3.Backward;
            }
            if (inFace.Z < -0.5)
            {
                facing = Vector3.Forward;
            }
            SetRotation();
            //parse the commands to make a doAction queue
            BotAction action = null;
            // Index 0 holds only the repeat flag and tokens start at index 1; an empty string
            // throws here.
            if(commands[0] == '1')
            {
                repeat = true;
            }
            int currentCommandLetter = 1;
            // Characters after a token letter are read without a length check, so a string that
            // ends inside a token, such as right after 'm' or after the direction of 'b', throws.
            while (currentCommandLetter < commands.Length)
            {
                action = new BotAction();
                // A conditional is 'c', an optional direction, then the true and false actions;
                // BuildAction moves the shared index past each one.
                if (commands[currentCommandLetter] == 'c')
                {
                    action.hasCondition = true;
                    currentCommandLetter++;
                    if (commands[currentCommandLetter] == 'f')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Forward;
                        currentCommandLetter++;
                    }
                    else if (commands[currentCommandLetter] == 'd')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Down;
                        currentCommandLetter++;
                    }
                    else if (commands[currentCommandLetter] == 'u')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Up;
                        currentCommandLetter++;
                    }
                    else if (commands[currentCommandLetter] == 'z')
                    {
                        action.conditionalDirection = BotAction.BotDirections.Backward;
                        currentCommandLetter++;
                    }
                    // Either branch can be null when its letter is not recognised; Update then
                    // runs nothing for that branch and still advances the cursor.
                    action.conditionTrueAction = BuildAction(ref currentCommandLetter);
                    action.conditionFalseAction = BuildAction(ref currentCommandLetter);

                }
                else
                {
                    action = BuildAction(ref currentCommandLetter);
                }
                // An unrecognised letter gives null and is skipped one character at a time.
                if (action != null)
                {
                    actions.Add(action);
                }
                
            }


            // The hum starts with the default listener and emitter positions; UpdateSound moves
            // both every frame.
            soundCue = AudioManager.GetCue(SoundType.BotHum);
            soundCue.Apply3D(listener,emitter);
            soundCue.Play();
            
            // Check if gamer is in range to see updates from this message.
           if(GameWorld.GAMEWORLD.CheckSanity(Position,160))
           {
               // Announces the starting position, and the block below announces the starting
               // rotation, to other clients.
               NetworkMessage sendMessage = NetworkBot.PackPositionMessage(Position);
               sendMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
               sendMessage.Broadcast = true;
               PrilerelNetworkHandler.NetworkHandler.SendMessageIO(sendMessage);
           }

           // Check is gamer is in range to see updates from this message.
           if(GameWorld.GAMEWORLD.CheckSanity(Position,160))
           {
               NetworkMessage sendMessage = NetworkBot.PackRotationMessage(rotation);
               sendMessage.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
               sendMessage.Broadcast = true;
               PrilerelNetworkHandler.NetworkHandler.SendMessageIO(sendMessage);
           }
        }
        #endregion
        #region Item & Storage control
        /// <summary>
        /// The personal store comes first, then each external container. Callers that add items
        /// through Any stop at the first store that accepts, so the personal store fills first.
        /// </summary>
        List<Storage> GetStorages()
        {
            var s = new List<Storage>(20);
            s.Add(Player.PlayerOne.PersonalStore);
            foreach (Containment c in Player.PlayerOne.GetExternalStorage(true))
                s.Add(c.Container);
            return s;
        }
        /// <summary>
        /// Stops the hum and tries to return the bot. With a known Item the return counts as done,
        /// the item is marked undeployed and a zero position is broadcast. Without one, a fresh
        /// BotItem goes into the inventory and the unknown-item messages appear. remove ends as the
        /// inverse of done, so a failed return keeps remove set and Update calls this again on the
        /// next frame.
        /// </summary>
        void RemoveBot()
        {
            soundCue.Stop(AudioStopOptions.Immediate);
            done = true;
            if (Item != null)
                done = true;
            else
                done = Player.PlayerOne.AddToInventory(new BotItem());

            if (Item == null)
            {
                HudMessageBox.AddMessage("Found unknown item");
                HudMessageBox.AddMessage("Analyzing...");
            }
            else if (done)
            {
                HudMessageBox.AddMessage("[Bot] Returned to Inventory");
                Item.Deployed = false;
                // Broadcasts Vector3.Zero as the bot's position when it leaves; this message goes
                // through SendMessageR, while the other updates use SendMessageIO.
                NetworkMessage result = NetworkBot.PackPositionMessage(Vector3.Zero);
                result.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                result.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(result);
            }
            remove = !done;
        }
        #endregion
        #region Command parsing
        /// <summary>
        /// Reads one action starting at commandPosition and leaves commandPosition on the first
        /// character after it. A missing direction letter leaves actionDirection at its default. A
        /// build without a digit leaves actionVoxel null, which Add later treats as unavailable.
        /// Any other letter gives null and uses up one character. For example, at "bf3" this
        /// returns Build, Forward, voxelTypes[3] and advances by three.
        /// </summary>
        BotAction BuildAction(ref int commandPosition)
        {
            BotAction action = new BotAction();
            // look at next three chars and build command
            if (commands[commandPosition] == 'b')
            {
                action.action = BotAction.BotActions.Build;
                commandPosition++;
                if (commands[commandPosition] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    commandPosition++;
                }
                // need to get voxel type
                if (Char.IsDigit(commands[commandPosition]))
                {
                    // Only one digit is read, so indexes run from 0 to 9.
                    int vox = int.Parse(commands[commandPosition].ToString());
                    action.actionVoxel = voxelTypes[vox];
                    commandPosition++;
                }
                
            }
            else if (commands[commandPosition] == 'a')
            {
                action.action = BotAction.BotActions.Dig;
                commandPosition++;
                if (commands[commandPosition] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    commandPosition++;
                }
            }
            else if (commands[commandPosition] == 'm')
            {
                action.action = BotAction.BotActions.Move;
                commandPosition++;
                if (commands[commandPosition] == 'f')
                {
                    action.actionDirection = BotAction.BotDirections.Forward;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'd')
                {
                    action.actionDirection = BotAction.BotDirections.Down;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'u')
                {
                    action.actionDirection = BotAction.BotDirections.Up;
                    commandPosition++;
                }
                else if (commands[commandPosition] == 'z')
                {
                    action.actionDirection = BotAction.BotDirections.Backward;
                    commandPosition++;
                }
            }
            else if (commands[commandPosition] == 'l')
            {
                action.action = BotAction.BotActions.TurnLeft;
                commandPosition++;
            }
            else if (commands[commandPosition] == 'r')
            {
                action.action = BotAction.BotActions.TurnRight;
                commandPosition++;
            }
            else
            {
                action = null;
                commandPosition++;
            }
            return action;
        }
        #endregion

        #region Update & Actions
        /// <summary>
        /// Derives the yaw of facing relative to Vector3.Forward (0, 0, -1): the angle comes from
        /// the dot product and the sign from the Y of the cross product. Right gives -π/2, Left
        /// +π/2 and Forward 0. For Forward and Backward the cross product is zero and normalizing
        /// gives NaN, so the unsigned angle is used and Backward gives π.
        /// </summary>
        void SetRotation()
        {
            float cosAngle = Vector3.Dot(this.facing, Vector3.Forward);

            Vector3 rotAxis = Vector3.Cross(this.facing, Vector3.Forward);
            rotAxis.Normalize();
            if (float.IsNaN(rotAxis.Y))
                rotation =(float) Math.Acos(cosAngle);//no sense of direction along the y axis, assigning positive value means turn to right.
            else
                rotation = -rotAxis.Y * (float)Math.Acos(cosAngle);
        }
        /// <summary>
        /// Uses the same yaw calculation as SetRotation but for newFacing, so a turn's end rotation
        /// can be broadcast before the turn is animated.
        /// </summary>
        float getNewRotation()
        {
            float smallRotation = 0;
            float newcosAngle = Vector3.Dot(this.newFacing, Vector3.Forward);

            Vector3 newrotAxis = Vector3.Cross(this.newFacing, Vector3.Forward);
            newrotAxis.Normalize();
            if (float.IsNaN(newrotAxis.Y))
                smallRotation = (float)Math.Acos(newcosAngle);
            else
                smallRotation = -newrotAxis.Y * (float)Math.Acos(newcosAngle);

            return smallRotation;
        }

        /// <summary>
        /// Turns facing about Y toward newFacing at a quarter turn times speed per second, 1.25 ×
        /// π/2 rad/s, so a 90° turn takes about 0.8 s. When the remaining angle is smaller than one
        /// frame's step, facing snaps to newFacing and the pending turn is cleared.
        /// </summary>
        void DoRotate(GameTime gameTime)
        {
            // Calculate axis to rotate around (Y)
            Vector3 rotAxis = Vector3.Cross(facing, newFacing);
            rotAxis.Normalize();
              // Find angle between current facing and new facing vectors
            float angle = (float)Math.Acos(Vector3.Dot(facing, newFacing));
            if (Math.Abs(angle) < speed * gameTime.ElapsedGameTime.TotalSeconds * Math.PI / 2)
            {
                 // If angle is very small, rotate directly to new facing
                facing = newFacing;
                newFacing = Vector3.Zero;
                return;
            }
            
            // The sign of rotAxis.Y sets which way the bot turns.
            Matrix rotMat = Matrix.CreateRotationY(rotAxis.Y * (float)(Math.PI / 2) * speed * (float)gameTime.ElapsedGameTime.TotalSeconds);
            facing = Vector3.Transform(facing, rotMat);
           
        }
        /// <summary>
        /// Places the listener at the player's position, look vector and up vector, and the emitter
        /// at the bot, then reapplies the 3D settings to the hum. With sounds disabled the listener
        /// sits at the origin instead. It returns early when there is no game world.
        /// </summary>
        public void UpdateSound()
        {
            var gameWorld = SpaceMiner.GameWorld.GAMEWORLD;
            if (gameWorld == null)
                return;
            if (AudioManager.PlaySounds)
                listener.Position = Player.PlayerOne.PlayerController.Position;
            else
                listener.Position = Vector3.Zero;
            listener.Forward = Player.PlayerOne.PlayerController.Camera.LookVector;
            listener.Up = -Player.PlayerOne.PlayerController.PersonalDown;

            emitter.Position = Position;
            soundCue.Apply3D(listener, emitter);
        }
        /// <summary>
        /// Per-frame driver. The steps are checked in order: a pending removal, a freeze cube at
        /// the bot's own voxel, a pending dig, a move, then a turn. Each one ends or replaces the
        /// action step, so only one kind of work happens per frame and the next action waits until
        /// the bot has been still for botDelay seconds.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
             // Check for sounds
            UpdateSound();

            if (remove)
            {
                RemoveBot();
                return;
            }

            // While the bot's own voxel is a freeze cube nothing advances, not even delay.
            if (GameWorld.GAMEWORLD.world.VoxelAt(Position) == (byte)VoxelType.FREEZE_CUBE)
                return;//don't do special bothersome immediate removal at spawn time
            
            // Update delay until next action
            delay += gameTime.ElapsedGameTime.TotalSeconds;

            // Wait until near end of delay to actually remove it, so that player does not witness bot popping in and out of the voxel
            if (delay> (botDelay*2.0/3.0) && targetVoxel != null) {
                // With botDelay at 0.8 the dig finishes after about 0.53 s. Whether or not
                // ActuallyRemove succeeds, delay restarts, so a failed removal is retried every
                // 0.53 s and no action runs while targetVoxel is set.
                ActuallyRemove((Vector3i)targetVoxel);
                delay = 0;
                return;
            }
           

            // Recomputed every frame so that rotation follows facing while DoRotate animates it.
            SetRotation();

            // Vector3.Zero in newPosition means no move, so the work chosen is a move, else a
            // turn, else the next action.
            if (newPosition != Vector3.Zero)//Update Position
            {
                // Moves at speed units per second toward newPosition; at 1.25 and 60 frames per
                // second each step is about 0.021 units, and the last step lands exactly on
                // newPosition.
                float secondsratio = (float)gameTime.ElapsedGameTime.TotalSeconds;
                
                // Check that movement doesn't go past newPosition, if it does, stop moving at newPosition.
                if (speed * secondsratio >= Vector3.Distance(Position, newPosition))
                {
                    Position = newPosition;
                    delay = 0;
                    newPosition = Vector3.Zero;
                    
                }
                else
                {
                    Vector3 direction = newPosition - Position;
                    direction.Normalize();
                    Position += speed * secondsratio * direction;
                }
                // Holding delay at zero while moving or turning makes the botDelay pause start
                // only once the bot has settled.
                delay = 0;
            }
            else if (newFacing != Vector3.Zero)//Update Rotation
            {
                delay = 0;
                DoRotate(gameTime);

            }
            else if (delay > botDelay)// If no movement or rotation is required, do the next task after delay time has elapsed
            {
                // doIncrement starts as true, so a conditional whose chosen branch is null still
                // advances.
                bool doIncrement = true;
                delay = 0;
                if (botActionCursor < actions.Count)
                {
                    if (actions[botActionCursor].hasCondition)
                    {
                        // Forward, or a direction not listed below, checks the voxel ahead along
                        // the current facing.
                        Vector3 conditionDirection = facing;
                        // do condition
                        switch (actions[botActionCursor].conditionalDirection)
                        {
                            case BotAction.BotDirections.Up:
                                conditionDirection = Vector3.Up;
                                break;
                            case BotAction.BotDirections.Down:
                                conditionDirection = Vector3.Down;
                                break;
                            case BotAction.BotDirections.Backward:
                                conditionDirection = -facing;
                                break;
                            case BotAction.BotDirections.Forward:

                                break;
                        }
                        // Check is true when the neighbour is empty, which picks the first action
                        // written after 'c'.
                        if (Check(conditionDirection))
                        {
                            if (actions[botActionCursor].conditionTrueAction != null)
                            {
                                doIncrement = DoAction(actions[botActionCursor].conditionTrueAction);
                            }
                        }
                        else
                        {
                            if (actions[botActionCursor].conditionFalseAction != null)
                            {
                                doIncrement = DoAction(actions[botActionCursor].conditionFalseAction);
                            }
                        }
                    }
                    else
                    {
                        doIncrement = DoAction(actions[botActionCursor]);
                    }
                    // A false result, such as a blocked move, keeps the cursor in place so the
                    // same action is tried again after the next delay.
                    if(doIncrement) 
                        botActionCursor++;
                    
                }
                else
                {
                    // This end-of-list step uses up its own delay, so a repeating program pauses
                    // one extra botDelay between rounds.
                    if (repeat)
                        botActionCursor = 0;// Restart sequence of actions
                    else
                    {
                        HudMessageBox.AddMessage("[Bot] Finished");
                        remove = true;
                    }
                }
            }
            // get cosmecic rotation value
            derexFraction = (float)delay / (botDelay * (float)2/(float)3);
        }
        #region  Actions
        /// <summary>
        /// Maps action.actionDirection to a world vector and runs the action: Forward is facing,
        /// Backward is -facing, and Up and Down are world axes. The result tells Update whether to
        /// advance the cursor. Move falls back to facing for an unlisted direction, while Dig and
        /// Build fall back to Vector3.Zero, which targets the bot's own voxel.
        /// </summary>
        public bool DoAction(BotAction action)
        {
            bool result = false;
            Vector3 actionDirection;
           switch (action.action)
            {
                case BotAction.BotActions.Move:
                    actionDirection = facing;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            actionDirection = facing;
                            break;
                        case BotAction.BotDirections.Down:
                            actionDirection = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Up:
                            actionDirection = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Backward:
                            actionDirection = -facing;
                            break;
                    }
                    result = Move(actionDirection);
                    break;

                case BotAction.BotActions.Dig:
                    actionDirection = Vector3.Zero;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            actionDirection = facing;
                            break;
                        case BotAction.BotDirections.Down:
                            actionDirection = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Up:
                            actionDirection = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Backward:
                            actionDirection = -facing;
                            break;
                    }
                    result = Remove(actionDirection);
                    break;
                case BotAction.BotActions.Build:
                    actionDirection = Vector3.Zero;
                    switch (action.actionDirection)
                    {
                        case BotAction.BotDirections.Forward:
                            actionDirection = facing;
                            break;
                        case BotAction.BotDirections.Down:
                            actionDirection = Vector3.Down;
                            break;
                        case BotAction.BotDirections.Up:
                            actionDirection = Vector3.Up;
                            break;
                        case BotAction.BotDirections.Backward:
                            actionDirection = -facing;
                            break;
                    }
                    // Build fails, and is tried again, when an avatar occupies the target voxel;
                    // the && then skips Add, so no block is taken.
                    result =! PlayerSystem.IntersectsWithAvatar(Position, actionDirection, 1, this, true) && Add(actionDirection, action.actionVoxel);
                    break;
                case BotAction.BotActions.TurnLeft:
                    result = TurnLeft();
                    break;
                case BotAction.BotActions.TurnRight:
                    result = TurnRight();
                    break;
            }
            return result;
        }

        /// <summary>
        /// A left turn about Y maps (x, 0, z) to (z, 0, -x), so Forward (0, 0, -1) becomes Left
        /// (-1, 0, 0). Only newFacing is set here; DoRotate animates the turn, and the end rotation
        /// is broadcast now.
        /// </summary>
        public bool TurnLeft()
        {
            newFacing = new Vector3(facing.Z, 0, -facing.X);
            if(GameWorld.GAMEWORLD.CheckSanity(Position,160))
            {
                NetworkMessage result = NetworkBot.PackRotationMessage(getNewRotation());
                result.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                result.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(result);
            }
            return true;
        }

        /// <summary>
        /// Mirror of TurnLeft: (x, 0, z) becomes (-z, 0, x), so Forward becomes Right (1, 0, 0).
        /// </summary>
        public bool TurnRight()
        {
            newFacing = new Vector3(-facing.Z, 0, facing.X);
            if(GameWorld.GAMEWORLD.CheckSanity(Position,160))
            {
                NetworkMessage result = NetworkBot.PackRotationMessage(getNewRotation());
                result.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                result.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageIO(result);
            }
            return true;
        }

        /// <summary>
        /// True only when the neighbouring voxel in direction is NONE; fog or any block counts as
        /// occupied.
        /// </summary>
        public bool Check(Vector3 direction)
        {
            if (GameWorld.GAMEWORLD.world.VoxelAt(Position + direction) == (byte)VoxelType.NONE)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Starts a move only into an empty voxel, by setting newPosition, which Update then
        /// animates; the destination is broadcast at once. A blocked move returns false, so Update
        /// tries it again.
        /// </summary>
        public bool Move(Vector3 direction)
        {
            bool result = false;
            Vector3 newPos = Position + direction;
            VoxelType voxType = (VoxelType)GameWorld.GAMEWORLD.world.VoxelAt(newPos);
            if ((byte)voxType == (byte)VoxelType.NONE)
            {
                newPosition = Position + direction;
                result = true;
                if(GameWorld.GAMEWORLD.CheckSanity(Position,160))
                {
                    NetworkMessage msg = NetworkBot.PackPositionMessage(newPosition);
                    msg.Gamer_From = PrilerelNetworkHandler.NetworkHandler.ThisGamer;
                    msg.Broadcast = true;
                    PrilerelNetworkHandler.NetworkHandler.SendMessageIO(msg);
                }
            }
            return result;
        }

        /// <summary>
        /// Second phase of digging, called by Update once the dig wait has passed. A containment
        /// stops the program by setting remove. A freeze cube is left in place, and since
        /// targetVoxel stays set it is retried. Any other voxel goes to RemoveVoxel with the bot's
        /// gamer, and only success clears targetVoxel.
        /// </summary>
        public bool ActuallyRemove(Vector3i target)
        {
            
            bool result = false;
            VoxelType voxType = (VoxelType)GameWorld.GAMEWORLD.world.VoxelAt(target);
            switch (voxType)
            {
                   
                case VoxelType.CONTAINMENT:// can't dig this up, need to do it the long way
                    HudMessageBox.AddMessage("[Bot] Can not dig Containments.  Returning to Owner.", 30f);
                    remove = true;
                    return false;
                case VoxelType.FREEZE_CUBE:
                    result = false;
                    break;
                default:
                    result = GameWorld.GAMEWORLD.WorldItems.RemoveVoxel(target,Gamer);
                    if (result)
                    {
                        targetVoxel = null;
                        delay = 0;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// First phase of digging: for a solid voxel it records targetVoxel and returns true,
        /// leaving the removal to ActuallyRemove. For an empty, fog or freeze-cube target nothing
        /// is marked and delay is set to 5, above botDelay, so Update runs the next action on the
        /// following frame instead of waiting. A freeze cube also returns false, so the same dig is
        /// tried again.
        /// </summary>
        public bool Remove(Vector3 direction)
        {
            var game = GameWorld.GAMEWORLD;
            Vector3 target = Position + direction;
            bool result=true;
            VoxelType voxType = (VoxelType)game.world.VoxelAt(target);
            switch (voxType)
            {
                case VoxelType.LIGHT_BASALT:
                    targetVoxel = new Vector3i(target);
                    return true;
                case VoxelType.FREEZE_CUBE:
                    result = false;
                    break;
                case VoxelType.NONE:
                    result = true;
                    break;
                case VoxelType.FOG:
                    result = true;
                    break;
                default:
                    targetVoxel = new Vector3i(target);
                    return true;
            }
            delay = 5;
            return result;
        }
        /// <summary>
        /// Places one block of the given type at Position + dir. It needs an empty target and a
        /// storage holding an item of that name. It then clones voxeltype, sets the clone's voxel
        /// position, its render position and a face normal pointing back at the bot, and hands it
        /// to SetVoxel, leaving Add_ACK to settle the outcome. A null voxeltype fails at
        /// ItemAvailable.
        /// </summary>
        public bool Add(Vector3 dir,VoxelTypeItem voxeltype)
        { 
            var gameworld = GameWorld.GAMEWORLD;

            // check that position is available - empty.
            if (gameworld.world.VoxelAt(Position + dir) != (byte)VoxelType.NONE)
                return false;
            
            // check that we have enough of the specified type to do this.
            if (!ItemAvailable(voxeltype))
                return false;

            // clone the item
            var item = (voxeltype.CloneItem() as VoxelTypeItem);
            if (item == null)
                return false;
            // need to make sure we have enough of this type, can't just ask for a voxelstackitem, voxelstackitem.converttoitem results in empty item

            // configure its position and normal
            item.Position = new Vector3i(Position + dir);
            item.RenderPosition = item.Position.asVector3();
            item.FaceNormal = -dir;

            RemoveFromStorage(item);
            var result = gameworld.WorldItems.SetVoxel(item, Gamer); //  server runs locally, network message will be sent to other clients.

            
            Add_ACK(result,item);
            return result;
        }
        /// <summary>
        /// On success it counts the block and clears targetVoxel. On failure it offers the cloned
        /// item to each storage in order and drops it half a voxel off Position if none accepts. In
        /// both cases delay restarts, so the next action waits a full botDelay.
        /// </summary>
        public void Add_ACK(bool success, BaseItem item) // used for networking, set voxel needs to wait for ACK back at server
        {
            if (success)
            {
                Player.PlayerOne.Logger.BlocksBotAdded();
                targetVoxel = null;
            }
            else
            {
                var storages = GetStorages();
                // Any stops at the first storage whose Add returns true, so the item is stored at
                // most once.
                if (!storages.Any(s => { return s.Add(item); }))
                {
                    //add failed, drop item
                    GameWorld.GAMEWORLD.Drop(item, Position + new Vector3(.5f, .5f, .5f), Vector3.Down);
                }
            }
            delay = 0; // have to wait for next add if it wasn't succesful
        }
        #endregion

        void RemoveFromStorage(BaseItem item)
        {
            foreach (Storage st in GetStorages())
            {
                if (st.GetFirst(item.Name) != null)
                    return;
            }
        }
        /// <summary>
        /// True when any storage returns an item with this Name; a null item never matches.
        /// </summary>
        bool ItemAvailable(BaseItem item)
        {
            if (item == null) return false;
            
            return GetStorages().Any(x => x.GetItem(item.Name) != null);
        }

        /// <summary>
        /// Stores item in the first storage that accepts it, personal store first; otherwise it
        /// drops the item half a voxel off Position, falling downward. Either way a HUD message
        /// names the item and the removal is logged.
        /// </summary>
        public void AddToStorageOrDrop(BaseItem item)
        {
            if (!(GetStorages().Any(s => { return s.Add(item); }))) // did not add
            {
                GameWorld.GAMEWORLD.Drop(item, Position + new Vector3(.5f, .5f, .5f), Vector3.Down);
                if (item is VoxelStackItem)
                    HudMessageBox.AddMessage("[Bot] Dug up and dropped " + ItemFactory.GetName(item.VoxType),30f);
                else
                    HudMessageBox.AddMessage("[Bot] Dug up and dropped " + item.DrawName, 30f);
            }
            else
            {
                if (item is VoxelStackItem)
                    HudMessageBox.AddMessage("[Bot] Dug up " + ItemFactory.GetName((item as VoxelStackItem).VoxType), 30f);
                else
                    HudMessageBox.AddMessage("[Bot] Dug up " + item.DrawName,30f);
            }
            Player.PlayerOne.Logger.BlocksBotRemoved();
        }





        #endregion
        #region Interactions(Player interacting with the Bot)

        public Vector3i iPosition { get { return new Vector3i(Position); } }

        /// <summary>
        /// Acts only on a real interaction with a bot that is not already leaving, and sets remove
        /// so the next Update calls RemoveBot. A deployed item is marked undeployed here; a bot
        /// without an item also shows the bots tutorial.
        /// </summary>
        public void PlayerInteract(Player player, bool interact)
        {
            if (!interact) return;
            if (remove || done) return;
            if (Item != null)
            {
                Item.Deployed = false;
                remove = true;
            }
            else
            {
                GameWorld.ShowTutorial(TutorialTypes.Bots);
                remove = true;
            }            
        }

        /// <summary>
        /// The bot responds only to the XInteract kind.
        /// </summary>
        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }
        #endregion
        #region Collision Detection
        public override bool DoDamage(float amount)
        {
            // overrides the base class damage function.
            // bots are currently indestructible.
            return true;
        }
        /// <summary>
        /// Returns a box around the bot. Tight gives a unit cube centred on Position. Loose rounds
        /// the corners to whole voxels and widens them by one on each side. With Position (4, 2, 7)
        /// the remainder is 0: localMin -0.5 rounds to 0 then -1, and localMax 0.5 rounds to 1 then
        /// +2, giving (3, 1, 6) to (6, 4, 9), three voxels per axis.
        /// </summary>
        public override BoundingBox AvatarBounds(bool tight)
        {
            // Applies that magic box method of hurting without true
            // collision detection.
            var translate = new Vector3i(Position);
            // Fractional part of Position left after the Vector3i conversion.
            var translateRemainder = new Vector3(Position.X - translate.X,Position.Y - translate.Y,Position.Z - translate.Z);

            var translateOrigin = translate.asVector3();
            // get the bounding box of the bot as if it were in the center of the
            // magic box.
            Vector3 localMin = translateRemainder - new Vector3(.5f, .5f, .5f);
            Vector3 localMax = translateRemainder + new Vector3(.5f, .5f, .5f);
            if (!tight)
            {
                //round localmax and localmin to integer boundaries.
                //rounding all dimensions gives the smallest voxel bounding box that
                // fits the actual bounding box confortably
                localMin.X = (int)(localMin.X + .5) - 1;
                localMin.Y = (int)(localMin.Y + .5) - 1;
                localMin.Z = (int)(localMin.Z + .5) - 1;

                localMax.X = (int)(localMax.X + .5) + 1;
                localMax.Y = (int)(localMax.Y + .5) + 1;
                localMax.Z = (int)(localMax.Z + .5) + 1;
            }

            return new BoundingBox(localMin + translateOrigin, localMax + translateOrigin);
        }
        #endregion
    }
}
