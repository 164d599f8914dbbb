/*
 * Holds one cost row: the needed and available amounts as numbers and display strings, plus a
 * label. Enough compares the two numbers.
 */
namespace SpaceMiner.Screens
{
    public class CostData
    {
        public int CostValue { get; set; }
        public string Cost { get; set; }
        public int AvailableValue { get; set; }
        public string Available { get; set; }
        public bool Enough=> CostValue <= AvailableValue;
        public string Text { get; set; }
    }
}
