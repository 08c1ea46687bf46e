namespace milavan.BIMDesign.Communication
{
    /// <summary>The key-in handlers that the host calls.</summary>
    public static class KeyinCommands
    {
        /// <summary>EBDCommunicationCmd PlaceCCBStation</summary>
        public static void PlaceCCBStation(string unparsed)
        {
            new PlaceCCBStationCommand().Install(unparsed);
        }
    }
}
