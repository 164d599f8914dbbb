/*
 * Recharges the batteries in the player's personal store. Action turns Recharge times count into
 * one charge pool and offers it to each battery in store order, passing the pool by reference. It
 * then counts the batteries that took a noticeable share, shows a HUD message and plays a sound.
 * AdjustMax caps count at the number of uses the batteries' missing power can absorb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prilerel.Audio;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Screens.Hud;

namespace SpaceMiner.GameObjects.Actions
{
    public class BatteryRechargeAction : ActionItem
    {
        #region Properties
        public float Recharge
        {
            get;
            private set;
        }
        #endregion // Properties

        #region Constructors
        public BatteryRechargeAction(string name, float charge)
            : base(name)
        {
            Recharge = charge;
        }

        public BatteryRechargeAction() { }
        #endregion // Constructors

        #region Methods
        public override void Action(Player player, int count)
        {
            var batteries = GetBatteries(player);

            var charge = Recharge * count;

            var batCount = 0;

            // A battery counts as recharged only when the pool shrank by more than 0.1 while
            // passing through it.
            foreach (Battery battery in batteries)
            {
                float prev = charge;
                battery.Recharge(ref charge);
                if (prev - charge > 0.1)
                {
                    batCount++;
                }
                // The loop ends after a battery that was offered less than 0.001, so batteries
                // later in the store are not visited.
                if (prev < 0.001)
                {
                    break;
                }
            }

            // Zero and several batteries both use the plural text; only exactly one uses the
            // singular.
            var message = batCount == 1 ?
                "Battery recharged" : string.Format("{0} Batteries rechaged", batCount);

            HudMessageBox.AddMessage(message, 30f);
            AudioManager.PlaySound(SoundType.POWER_FIELD_ACTIVATING);
        }

        private IEnumerable<Battery> GetBatteries(Player player)
        {
            return player.PersonalStore.GetType(typeof(Battery)).Cast<Battery>();
        }

        public override int AdjustMax(Player player, int max)
        {
            var consumeable = GetBatteries(player)
                .Sum(x => x.Power - x.PowerAmount);

            // The missing power is summed over all batteries and divided by the charge per use,
            // rounded up. For example, 30 missing with Recharge 20 gives ceil(1.5) = 2, so a
            // requested max of 5 becomes 2.
            return Math.Min(max, (int)Math.Ceiling(consumeable / Recharge));
        }

        protected override BaseItem Clone()
        {
            return new BatteryRechargeAction(Name, Recharge);
        }
        #endregion // Methods
    }
}
