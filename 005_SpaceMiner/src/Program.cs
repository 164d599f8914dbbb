namespace SpaceMiner {
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main(string[] args) {
            // Hands control to the engine, which creates NorriraGame and runs its loop.
            Prilerel.GameManager.Run<NorriraGame>();
        }
    }
}
