namespace TimeClockAdmin
{
    /// <summary>
    /// Messenger tokens
    /// </summary>
    public static class MessengerTokens
    {
        /// <summary>
        /// Token to inform all modules, that device was reboot - need to reload data from device.
        /// </summary>
        public static readonly string DeviceRebooted = "DeviceRebooted";

        /// <summary>
        /// Token strings must stay distinct, because messenger channels match by token equality.
        /// </summary>
        public static readonly string DeviceInfoUpdated = "DeviceInfoUpdated";
    }
}
