// Stand-in for XNA 4.0's Guide (Microsoft.Xna.Framework.GamerServices), which MonoGame does not have. There is
// no store here: the game counts as a trial unless a test's own call sets SimulateTrialMode to false, and the
// marketplace cannot be shown.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>Simulates the trial licence, as XNA's switch did; true until a test sets it.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>True while the game runs under a trial licence.</summary>
        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>With no store and no LIVE profile, the purchase is refused as XNA refused it.</summary>
        public static void ShowMarketplace( PlayerIndex player )
        {
            throw new GamerPrivilegeException( "No marketplace is available for " + player + "." );
        }
    }
}
