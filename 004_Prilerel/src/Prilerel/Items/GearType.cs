namespace Prilerel.Items
{
    /// <summary>
    /// Different types of gears, where they'd go, and what the player's gears directionality is based on
    /// </summary>
    public enum GearType
    {
        None = 0,
        Head,
        Body,
        Feet,
        Storage,
        Tank,
        Belt,
        Tool, //melee
        Item, //first aid kit goes here too
        Battery
    }
}
