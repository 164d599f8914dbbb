/*
 * Pairs a named item type with its total amount.
 */
namespace SpaceMiner.GameObjects.Items
{
    public class AvailableType
    {
        public string Name { get; set; }
        public int Amount { get; set; }
    }
}
