/*
 * A head armor piece that supplies a lamp color and radius, binocular zoom and minimap resizing,
 * and saves its own settings to XML. Initialize binds four D-pad buttons: up and down step through
 * the fixed zoom table, capped by the zoom maximum, and drive the owner's camera zoom and a
 * Binoculars screen; left and right resize the owner's minimap, but only while unzoomed.
 * Unequipping or resetting the interaction returns the zoom to index zero and closes any open
 * binoculars screen. Deserialize restores the saved values and fills a missing zoom maximum from
 * the item name.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.Audio;
using Prilerel.GameObjects;
using Prilerel.Helpers;
using Prilerel.Screens.Menu;

namespace SpaceMiner.GameObjects.Items
{
    public class Helmet : Armor
    {
        private int _radius;
        private int _zoomMax;
        private HelmColor _helmColor;

        /// <summary>
        /// Setting the tint also derives _color, and every branch is scaled by 0.75, alpha
        /// included, so HighPressureSodium gives about (0.75, 0.538, 0.224, 0.75); enum values
        /// outside the three cases fall back to the sodium tint.
        /// </summary>
        private HelmColor Color
        {
            get { return _helmColor; }
            set
            {
                _helmColor = value;
                switch (value)
                {
                    case HelmColor.HighPressureSodium:
                        _color = new Vector4(1, 183 / 255f, 76 / 255f, 1);
                        break;
                    case HelmColor.MercuryVapor:
                        _color = new Vector4(0.59294116f, 0.6780392f, 1, 1);
                        break;
                    case HelmColor.MetalHallide:
                        _color = new Vector4(242 / 255f, 252 / 255f, 1, 1);
                        break;
                    default:
                        _color = new Vector4(1, 183 / 255f, 76 / 255f, 1);
                        break;
                }
                _color = _color * 0.75f;
            }
        }


        /// <summary>
        /// Camera zoom factors indexed by _currentZoom; index 0 means unzoomed, and _zoomMax limits
        /// which factors can be reached by their value, not by their index.
        /// </summary>
        private readonly int[] _zoomLevel = {1, 2, 4, 8};
        private int _currentZoom;

        private Vector4 _color;

        /// <summary>
        /// The screen opened by the first allowed zoom step, kept so it can be exited when zoom
        /// returns to index 0; null while unzoomed.
        /// </summary>
        private Binoculars _binoculars;
        public int Watts { get; private set; }

        public Helmet(string name, float radResistance, float damageResistance, int watts, HelmColor color, int radius, int zoomMax)
            : base(name, GearType.Head, radResistance, damageResistance)
        {
            _radius = radius;
            // Assigned through the property so that _color is computed from the chosen tint.
            Color = color;
            Watts = watts;
            _zoomMax = zoomMax;
        }

        public override void Initialize()
        {
            AddInteraction(Buttons.DPadUp, GameActions.InteractionA, ZoomIn);
            AddInteraction(Buttons.DPadDown, GameActions.InteractionB, ZoomOut);
            AddInteraction(Buttons.DPadRight, GameActions.InteractionC, MapIn);
            AddInteraction(Buttons.DPadLeft, GameActions.InteractionD, MapOut);
        }

        protected override BaseItem Clone()
        {
            return new Helmet(Name, RadResistance, DamageResistance, Watts, Color, _radius, _zoomMax);
        }


        public override void Equip(bool equip)
        {
            // Putting the helmet on needs no setup; only taking it off clears the zoom and the
            // binoculars screen.
            if (equip)
                return;

            ResetZoom();
        }

        public Vector4 GetLightColor(out float radius)
        {
            radius = _radius;
            return _color;
        }

       

        /// <summary>
        /// Moves one entry through _zoomLevel. With _zoomMax 4, presses from index 0 go to factor 2
        /// and then 4; the next would reach 8, which is above 4, so the disabled-menu sound plays
        /// and nothing changes. Zooming out at index 0 also only plays that sound.
        /// </summary>
        void Zoom(bool zoomIn)
        {
            if (zoomIn)
            {
                if (_currentZoom <= _zoomMax)
                {

                    int newZoom = _currentZoom + 1;
                    if (newZoom >= _zoomLevel.Length || _zoomLevel[newZoom] > _zoomMax)
                    {
                        PlaySound();
                        return;
                    }
                    // The binoculars screen opens on the first zoom step that is allowed.
                    if (_binoculars == null)
                    {
                        _binoculars = new Binoculars();
                        GameWorld.AddScreen(_binoculars);
                    }
                    _currentZoom = newZoom;
                    SetZoom();
                }
            }
            else
            {
                if (_currentZoom == 0)
                {
                    PlaySound();
                    return;
                }
                --_currentZoom;
                SetZoom();

                // Landing back on index 0 leaves zoom entirely: the owner's camera zoom is reset
                // and ResetZoom exits the binoculars screen.
                if (_currentZoom == 0)
                {
                    ResetZoom();

                    if (_binoculars != null)
                    {
                        _binoculars.ExitScreen();
                        _binoculars = null;
                    }
                }
            }
        }

        private void PlaySound()
        {
            AudioManager.PlaySound(LookAndFeel.MenuDisabledSelect);
        }

        void SetZoom()
        {
            if (_currentZoom < 0 || _currentZoom >= _zoomLevel.Length)
                return;

            Owner.ZoomCamera(_zoomLevel[_currentZoom]);
        }

        void ResetZoom()
        {
            Owner.ResetZoom();
            _currentZoom = 0;

            if (_binoculars == null)
                return;

            _binoculars.ExitScreen();
            _binoculars = null;
        }

        private void ZoomOut(PlayerIndex playerIndex, GameTime gameTime)
        {
            Zoom(false);
        }

        private void ZoomIn(PlayerIndex playerIndex, GameTime gameTime)
        {
            Zoom(true);
        }


        /// <summary>
        /// Works only at zoom index 0. The size is multiplied and clamped to 200..1100: 400 with
        /// 0.75 becomes 300, and 1000 with 1.33333 becomes about 1333, which is clamped to 1100.
        /// </summary>
        private void ZoomMiniMap(float amount)
        {
            if (_currentZoom != 0)
                return;

            Owner.PlayerController.MiniMapSize = (int)MathHelper.Clamp(Owner.PlayerController.MiniMapSize * amount, 200, 1100);
        }

        private void MapIn(PlayerIndex playerIndex, GameTime gameTime)
        {
            ZoomMiniMap(0.75f);
        }

        private void MapOut(PlayerIndex playerIndex, GameTime gameTime)
        {
            ZoomMiniMap(1.33333f);
        }

        public override void SelectInteraction()
        {

        }

        public override void ResetInteraction()
        {
            // Resetting the helmet's interaction also drops any active zoom.
            ResetZoom();
        }

        public Helmet()
        {

        }

        public override XElement Serialize(string elementName)
        {
            XElement xmainElement = base.Serialize(elementName);


            // The lamp radius, the tint as its enum number, the power use and the zoom maximum are
            // added to the base element under the same four names Deserialize reads.
            xmainElement.Add(new XAttribute("LightRad", _radius));
            xmainElement.Add(new XAttribute("LColor", (int)Color));
            xmainElement.Add(new XAttribute("PowerCon", (int)Watts));
            xmainElement.Add(new XAttribute("Zoom", _zoomMax));

            return xmainElement;
        }

        public override void Deserialize(XElement element)
        {
            // Absent attributes fall back to radius 1, the sodium tint, 2000 watts and a zoom
            // maximum of 0.
            _radius = element.GetIntAttribute("LightRad", 1);
            Color = (HelmColor)element.GetIntAttribute("LColor", 0);
            Watts = element.GetIntAttribute("PowerCon", 2000);
            var zoomMax = element.GetIntAttribute("Zoom", 0);


            // AdjustZoom switches on Name, so it runs only after base.Deserialize has handled the
            // element.
            base.Deserialize(element);

            _zoomMax = AdjustZoom(zoomMax);

        }

        private int AdjustZoom(int zoomMax)
        {
            // A maximum of 0, whether stored or missing, is replaced by 2, 4 or 8 for three known
            // item names; any other name keeps 0, which blocks every zoom step because the first
            // step's factor 2 already exceeds it.
            if (zoomMax == 0)
            {
                switch (Name)
                {
                    case "MineXL Helmet":
                        zoomMax = 2;
                        break;
                    case "Phoenix Helm":
                        zoomMax = 4;
                        break;
                    case "Dok Zaius":
                        zoomMax = 8;
                        break;
                }
            }
            return zoomMax;
        }

        public enum HelmColor
        {
            HighPressureSodium,
            MercuryVapor,
            MetalHallide,
        }
    }
}
