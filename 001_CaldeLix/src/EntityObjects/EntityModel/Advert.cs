/*
 * Pairs a proposed need change with an integer difficulty.
 */
using CaldeLix.NeedMachines.Needs;

namespace CaldeLix.EntityObjects.EntityModel
{
    public class Advert
    {
        public NeedTuple        Proposition;
        public int              Difficulty;
    }
}
