namespace SBComServer
{
    /// <summary>
    /// Stores properties about the Situation Board
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Whether all boxes will be applied to all satellite SB windows OR will open all at once
        /// </summary>
        public bool ApplyLayoutToAll { get; set; }

        /// <summary>
        /// Stores whether the satellite window can edit the primary layout
        /// </summary>
        public bool SatelliteCanSetLayout { get; set; }

        /// <summary>
        /// Stores whether the satellite window can edit the other window layout boxes
        /// </summary>
        public bool SatelliteCanEditBoxes { get; set; }
    }
}
