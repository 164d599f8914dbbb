/*
 * Two DaisyDialog subclasses that differ only in the title each passes to the base constructor,
 * one for materials and one for M.U.L.E.
 */
namespace SpaceMiner
{
    public class AskDaisyScreenMaterials : DaisyDialog
    {
        private const string Materials = "Materials";

        public AskDaisyScreenMaterials()
            : base("Ask Daisy - Materials")
        {
        }
    }

    public class AskDaisyScreenMULE : DaisyDialog
    {
        private const string MULE = "MULE";

        public AskDaisyScreenMULE()
            : base("Ask Daisy - M.U.L.E.")
        {
        }
    }
}
