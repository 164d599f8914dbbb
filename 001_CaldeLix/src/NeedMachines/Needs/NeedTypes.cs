// ITEMS SORTED BY CRITICALNESS
// 100: must be satisfied in 5 minutes

using Microsoft.Xna.Framework;
namespace CaldeLix.NeedMachines.Needs
{
    /// <summary>
    /// Ordered from most to least critical; the comments give how often each must be met.
    /// </summary>
    public enum NeedTypes
    {
        /// <summary>
        /// Values are explicit so the order and numbers stay fixed.
        /// </summary>
        BREATHE         = 0, // Atleast every 5 minutes +++
        THIRST          = 1, // Atleast once a day +
        HUNGER          = 2, // Atleast once a day +
        FATIGUE         = 3, // Atleast every 24 hours + sleep less when high, and recover faster when healthy
        SHELTER         = 4, // Atleast once a week **
        HYGIENE         = 5, // Atleast monthly * -5 social while hungry, -10 social when failed every X hours, *1.1 bathroom frequency when thirsty
        BOREDOM         = 6, // Atleast every 2 days _
        SOCIAL          = 7, // Atleast every month _ (speech ability)
        EMPLOYMENT      = 8, // Atleast every year, get a job -5 social every month unemployed
        SECURITY        = 9, // Atleast every 6 months, avoid those who hurt you # // -40 low social skill, -10 die
        ENVIRONMENT     = 10 // Not environmental (negative work affects neighbors) *
                        // Not civil (not a citizen)
                        // Not religious (-10 social every week at church unless religious)
    }
}
