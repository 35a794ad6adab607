namespace DorsaLor.Network.InApp
{
    /// <summary>
    /// The game server validates a purchase receipt against the store that issued it.
    /// </summary>
    public class InAppValidationApi
    {
        /// <summary>
        /// Sent by name in purchase requests ("google", "apple").
        /// </summary>
        public enum Store
        {
            google,
            apple
        }
    }
}
