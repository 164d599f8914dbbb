/*
 * Adds an equipment slot type, a radiation resistance that drops with wear, and a list of
 * input-bound interactions on top of BaseItem. Subclasses register interactions with
 * AddInteraction, and HandleInteraction runs the first one whose button or key fires. Serialize
 * and Deserialize extend BaseItem's XML with the undamaged resistance and the slot type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.GameObjects.Items;
using Prilerel;
using Prilerel.Primitive;
using System.Xml.Linq;
using SpaceMiner.Screens;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner.GameObjects
{
    /// <summary>
    /// A gear item that has extra properties compared to a BaseItem 
    /// and can be equipped. Extention gear are armor and tools not including Consumables
    /// Consumables are single use and dissapear, unlike a tool that is stored and re-used
    /// </summary>
    public abstract class  Gear : BaseItem
    {
        
        #region Properties

        public GearType Type { get; private set; }
        #endregion
        #region Constrcutor
        protected Gear(string name, GearType gearType) : this(name, gearType,0f)
        {

        }

        protected Gear(string name, GearType gearType, float radResistance)
        {
            // Gear starts off the hotbar. The resistance given here is the undamaged value that
            // RadResistance scales down.
            Name = name;
            HotbarItem = false;
            _radResistance = radResistance;
            Type = gearType;
        }

        /// <summary>
        /// Leaves Type and resistance at their defaults until Deserialize reads them.
        /// </summary>
        public Gear()
        {
        }
        #endregion

        #region Equip
        /// <summary>
        /// Checks if this gear is currently equipped by its owner
        /// </summary>
        /// <returns></returns>
        public bool IsEquipped()
        {
            // Compares references, so a different instance with the same name in the slot does not
            // count.
            if (Owner == null) return false;
            return (Owner.GetEquipedItem(Type) == this);
        }

        public virtual void Equip(bool equip) { }
        #endregion
        #region Radiation
        private float _radResistance;

        /// <summary>
        /// Falls linearly with Damage: a base of 10 at damage 25 gives 10 - 0.25 * 10 = 7.5, and at
        /// damage 100 it gives 0.
        /// </summary>
        public float RadResistance { get { return _radResistance - Damage / 100 * _radResistance; } }
        #endregion
        #region Interaction Menu

        private readonly List<InteractiveInfo> _interactionList=new List<InteractiveInfo>();

       

        public virtual void Targeted(float delta) { }

        protected void AddInteraction(Buttons button, GameActions keyAction, Action<PlayerIndex, GameTime> action)
        {
            AddInteraction(button, keyAction, action, false);
        }

        protected void AddInteraction(Buttons button, GameActions keyAction, Action<PlayerIndex, GameTime> action, bool pressInteraction)
        {
            _interactionList.Add(new InteractiveInfo
            {
                Button=button,
                KeyAction=keyAction,
                InteractiveAction=action,
                IsPressInteraction=pressInteraction,
            });
        }

        public bool HasInteraction { get { return _interactionList.Count > 0; } }

        public virtual bool HandleInteraction(GameTime gameTime, InputState input, PlayerIndex playerIndex)
        {
            // Checks interactions in the order they were added and runs at most one per call.
            // Press interactions fire on every call while their button or key is held; the others
            // fire only on a new press.
            bool handled = false;
            Keys key;
            foreach (var button in _interactionList)
            {
                key=ActionMap.Map[button.KeyAction];
                if (button.IsPressInteraction)
                {
                    
                    // A press interaction that is not held is skipped without reaching the
                    // new-press check below.
                    if (!input.IsButtonDown(button.Button, playerIndex) && !input.IsKeyDown(key, playerIndex))
                        continue;
                    button.InteractiveAction(playerIndex, gameTime);
                    handled = true;
                    break;
                }
                if (input.IsNewButtonPress(button.Button, playerIndex) || input.IsNewKeyPress(ActionMap.Map[button.KeyAction],playerIndex))
                {
                    button.InteractiveAction(playerIndex, gameTime);
                    handled = true;
                    break;
                }
            }
            return handled;
        }

        public virtual void SelectInteraction() { }

        public virtual void ResetInteraction() { }
        #endregion
        #region Description
        protected string GetRadiation()
        {
            // Truncates to one decimal place, so 7.56 becomes 7.5.
            return string.Format("Radiation Resistance: {0}", (int)(RadResistance * 10) / 10f);
        }
        #endregion
        #region Xml

        private const string XmlRadResist = "RadResist";
        private const string XmlGearType = "GearType";

        public override XElement Serialize(string elementName)
        {
            XElement element = base.Serialize(elementName);
            // Stores the undamaged base value rather than RadResistance, because wear is saved
            // separately in BaseItem's Damage attribute.
            element.Add(new XAttribute(XmlRadResist, _radResistance));
            element.Add(new XAttribute(XmlGearType, (int)Type));
            return element;
        }

        public override void Deserialize(XElement element)
        {
            //load the rad resist and gear type
            _radResistance = XmlUtils.GetFloatAttribute(element, XmlRadResist);
            // A missing attribute falls back to the GearType whose value is 0.
            Type = (GearType)XmlUtils.GetIntAttribute(element, XmlGearType, 0);
            base.Deserialize(element);
        }

        #endregion
    }
}
