using Prilerel.Screens;

namespace SpaceMiner
{
    /// <summary>
    /// This is used as the client synchronizes with a host
    /// </summary>
    public class JoinMonitor : ProgressMonitor
    {
        #region Constructors
        public JoinMonitor()
        {
            // No percentage is shown because syncing reports no measurable progress, only that it
            // is running.
            DisplayText = "Synching Data";
            HasPercent = false;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Starts the Monitor
        /// </summary>
        protected override void StartMonitor()
        {
            // Runs the world item sync with the host while the progress screen is shown.
            WorldData.SyncWorldItems();
        }
        #endregion
    }
}
