using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Prilerel.IO;
using Prilerel.Network;

namespace Prilerel.GameObjects
{
    /// <summary>
    /// A player avatar: who plays it, its camera, whether it only watches, its name tag, and its
    /// network packets (a full packet written by Write, and a short position update that remote
    /// copies smooth towards).
    /// </summary>
    public abstract class PlayerBase : WorldAvatar
    {
        /// <summary>
        /// The screenPosition of a name tag that is not on screen.
        /// </summary>
        public static Vector2 Offscreen = new Vector2(-10000f, -10000f);

        public Prilerel.Camera Camera { get; set; }
        public ObserverMode ObservationMode { get; set; }
        public int ItemId { get; set; }
        /// <summary>
        /// True once a full packet of this player has been unpacked.
        /// </summary>
        public bool IsNetworkLoaded { get; private set; }
        public Color ScreenNameColor { get; set; }
        public Vector2 screenPosition { get; set; }
        /// <summary>
        /// -1 until the developer check has run, then 0 or 1.
        /// </summary>
        public int isDev { get; set; }

        /// <summary>
        /// Avatars are an Xbox gamer service; on this platform none is loaded and the simple model
        /// is drawn.
        /// </summary>
        public AvatarRenderer avatarRenderer;
        public AvatarAnimation avatarAnimation;

        public override PrilerelNetworkGamer Gamer { get; set; }
        /// <summary>
        /// A player's unique id is its gamer's, which the host hands out (PlayerSystem files players under it).
        /// </summary>
        public override int UniqueId { get { return Gamer != null ? Gamer.UniqueID : 0; } set { } }
        public override bool CacheLocationInWorld { get { return false; } }
        public override string StringTag { get { return GamerTag; } }

        Vector3 _lookVector = Vector3.Forward;
        public override Vector3 LookVector
        {
            get { return Camera != null ? Camera.LookVector : _lookVector; }
            set { _lookVector = value; }
        }

        Vector3 _netPosition;
        Vector3 _netVelocity;
        TimeSpan _netReceivedAt;
        bool _hasNetUpdate;

        protected PlayerBase()
        {
            isDev = -1;
            screenPosition = Offscreen;
            ScreenNameColor = Color.White;
        }

        public string GamerTag { get { return Gamer != null ? Gamer.Gamertag : string.Empty; } }

        public bool IsLocalPlayer
        {
            get { return Gamer != null && Gamer == PrilerelNetworkHandler.NetworkHandler.ThisGamer; }
        }

        /// <summary>
        /// A watching player may not act. The host's own "On" is host mode, not watching.
        /// </summary>
        public bool IsObserver
        {
            get { return ObservationMode == ObserverMode.Observer && Gamer != null && !Gamer.IsHost; }
        }

        /// <summary>
        /// Switches a joined player between watching and playing; returns the new mode, or None
        /// when the mode cannot change (the host, or observer mode permanently off).
        /// </summary>
        public ObserverMode ToggleObserver()
        {
            if (Gamer == null || Gamer.IsHost)
                return ObserverMode.None;
            if (ObservationMode == ObserverMode.On)
                ObservationMode = ObserverMode.Off;
            else if (ObservationMode == ObserverMode.Off)
                ObservationMode = ObserverMode.On;
            else
                return ObserverMode.None;
            return ObservationMode;
        }

        /// <summary>
        /// Xbox avatars are not available here, so no avatar renderer is made for the gamer.
        /// </summary>
        public void LoadGameAvatar(NetworkGamer xnaGamer)
        {
            avatarRenderer = null;
            avatarAnimation = null;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public abstract void DrawPlayer(Camera camera, GameTime gameTime, float brightness, Vector3 lightDirection, Vector4 tint);

        protected abstract void Write(DynamicCustomBinaryBuffer buffer);
        protected abstract void Read(DynamicCustomBinaryBuffer buffer);

        /// <summary>
        /// The full packet of this player under code.
        /// </summary>
        public NetworkMessage PackMessage(NetCode code)
        {
            DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(256);
            Write(buffer);
            return new NetworkMessage { Code = code, Buffer = buffer };
        }

        public void UnpackMessage(DynamicCustomBinaryBuffer buffer)
        {
            Read(buffer);
            IsNetworkLoaded = true;
        }

        /// <summary>
        /// The short position update, broadcast to every gamer.
        /// </summary>
        public NetworkMessage PackUpdateMessage()
        {
            float rotation = Camera != null ? Camera.RightLeftRotation : 0f;
            return PlayerUpdateMessage.PackMessage(UniqueId, Position, Velocity, rotation);
        }

        public void NetworkUpdate(PlayerUpdateMessage msg)
        {
            _netPosition = msg.Position;
            _netVelocity = msg.Velocity;
            _netReceivedAt = msg.ReceivedAt;
            _hasNetUpdate = true;
            if (Camera != null)
                Camera.RightLeftRotation = msg.Rotation;
        }

        /// <summary>
        /// Moves a remote copy towards where its last update says it is by now (the reported
        /// position carried on at the reported velocity), closing a fifth of the gap each frame.
        /// </summary>
        public void UpdateAvatarPosition(GameTime gameTime)
        {
            if (!_hasNetUpdate)
                return;
            float since = (float)Math.Min(1.0, (gameTime.TotalGameTime - _netReceivedAt).TotalSeconds);
            Vector3 target = _netPosition + _netVelocity * Math.Max(0f, since);
            Position = Vector3.Lerp(Position, target, 0.2f);
        }
    }
}
