namespace CaldeLix.NeedMachines.Needs {
    
    /// <summary>
    /// Basic Need
    /// </summary>
    public class BasicNeed : Need {
        #region Public

        /// <summary>
        /// Basic Need
        /// </summary>
        /// <param name="soul">Soul</param>
        /// <param name="type">Need Type</param>
        public BasicNeed(Souls.Soul soul, NeedTypes type) : base(soul, type) {
        }        
        #endregion Public
    }
}
