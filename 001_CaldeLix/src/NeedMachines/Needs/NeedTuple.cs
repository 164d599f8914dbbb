/*
 * Pairs a need type with an integer amount.
 */
namespace CaldeLix.NeedMachines.Needs
{
    public struct NeedTuple
    {
        public NeedTypes NeedType;
        public int Amount;
    }
}
