namespace ETModel
{
    /// <summary>
    /// The switches of the settings file besides its servers.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Where data acquisition reports go.
        /// </summary>
        public string DataAcquisitionUrl { get; set; }

        public bool DisableGooglePush { get; set; }

        /// <summary>
        /// The key a session's auth checksum is made with.
        /// </summary>
        public string AuthKey { get; set; }
    }
}
