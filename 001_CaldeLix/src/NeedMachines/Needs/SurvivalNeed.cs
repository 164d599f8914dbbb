/*
 * A need that seeds its stored value at random between the DEFAULT_MIN and NEED_MAX constants when
 * Initialize runs; the constructor only passes the soul and type on to Need.
 */
using CaldeLix.NeedMachines.Souls;
using static Prilerel.GlobalHelpers;



namespace CaldeLix.NeedMachines.Needs
{
    public class SurvivalNeed : Need
    {
        #region Constructors
        // ---------------------------------------------------------------------------------
        public SurvivalNeed( Soul soul, NeedTypes type ) : base( soul, type ) { }
        #endregion Constructors

        /// <summary>
        /// Initialize with a random value
        /// </summary>
        protected override void Initialize()
        {
            // The draw is made as int and then narrowed back to byte, so both bounds must fit in
            // 0–255 for the stored value to match the draw.
            _value = ( byte ) GlobalRandom.Next( ( int ) DEFAULT_MIN, ( int ) NEED_MAX );
        }
    }
}
