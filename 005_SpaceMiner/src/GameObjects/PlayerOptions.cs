/*
 * Holds the difficulty mode and the multipliers it implies, all in static fields. SetMode chooses
 * a set of factors for Easy, Normal or Hard, and the Adjust methods scale a caller's value in
 * place by the current factor. The private instance's initializer calls SetMode("Normal"), so the
 * Normal factors are in place before any static member is used.
 */
namespace SpaceMiner.GameObjects
{
    public class PlayerOptions
    {
        public static readonly string[] Modes = new string[] { "Easy", "Normal", "Hard" };
        private static readonly PlayerOptions Options = new PlayerOptions();

        public const float LowAirWarning    = 1.50f;
        public const float VeryLowAirWarning= 1.00f;
        public const float LowBattery       = 75f;
        public const float VeryLowBattery   = 50f;
        
        private static float _airAdjust;
        private static float _radAdjust;
        private static float _damageAdjust;
        private static float _powerAdjust;
        private static float _chargeAdjust;

        /// <summary>
        /// Mode can only be Easy, Normal or Hard because SetMode normalizes it; anything other than
        /// Easy or Hard yields 2.
        /// </summary>
        public static int GetDifficulty()
        {
            switch (Mode)
            {
                case "Easy":
                    return 1;

                case "Hard":
                    return 3;
            }

            return 2;
        }

        /// <summary>
        /// Inverse of GetDifficulty; numbers outside 1 to 3 give "Unknown" rather than a mode
        /// SetMode would accept.
        /// </summary>
        public static string GetDifficultyMode(int difficulty)
        {
            switch (difficulty)
            {
                case 1:
                    return "Easy";
                case 2:
                    return "Normal";
                case 3:
                    return "Hard";
            }

            return "Unknown";
        }

        public static string Mode { get; private set; }

        private PlayerOptions()
        {
            SetMode("Normal");
        }

        /// <summary>
        /// Unknown or null names fall to the default branch and are stored as "Normal", so Mode
        /// always holds one of the three names in Modes.
        /// </summary>
        public static void SetMode(string mode)
        {
            switch (mode)
            {
                case "Easy":
                    _airAdjust = 0.25f;
                    _radAdjust = 0.50f;
                    _damageAdjust = 0.25f;
                    _powerAdjust = 0.25f;
                    _chargeAdjust = 2f;
                    break;

                case "Hard":
                    _airAdjust = 1.00f;
                    _radAdjust = 2.00f;
                    _damageAdjust = 1.00f;
                    _powerAdjust = 1.00f;
                    _chargeAdjust = 1.00f;
                    break;

                default:
                    mode = "Normal";
                    _airAdjust = 0.50f;
                    _radAdjust = 1.00f;
                    _damageAdjust = 0.50f;
                    _powerAdjust = 0.50f;
                    _chargeAdjust = 1.50f;
                    break;
            }

            Mode = mode;
        }

        /// <summary>
        /// Multiplies in place, e.g. 10 air on Easy becomes 10 × 0.25 = 2.5.
        /// </summary>
        public static void AdjustAir(ref float air)
        {
            air *= _airAdjust;
        }

        public static void AdjustRadation(ref float radiation)
        {
            radiation *= _radAdjust;
        }

        public static void AdjustDamage(ref float damage)
        {
            damage *= _damageAdjust;
        }

        public static void AdjustPower(ref float power)
        {
            power *= _powerAdjust;
        }

        /// <summary>
        /// The charge factor is the only one above 1 on Easy and Normal, so charge is multiplied by
        /// 2 or 1.5 there and left unchanged on Hard.
        /// </summary>
        public static void AdjustCharge(ref float power)
        {
            power *= _chargeAdjust;
        }
    }
}
