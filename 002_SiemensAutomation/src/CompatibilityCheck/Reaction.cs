namespace Siemens.Automation.CompatibilityCheck
{
    /// <summary>
    /// An enumeration of possible reactions.
    /// </summary>
    public enum Reaction
    {
        /// <summary>
        /// No warning.
        /// </summary>
        NoWarning = 0,
        /// <summary>
        /// The product is unknown.
        /// </summary>
        UnknownProduct = -1,
        /// <summary>
        /// A reaction which prevents starting the new TIA Portal.
        /// </summary>
        NoStartup = -2,
        /// <summary>
        /// A reaction which prevents starting the new TIA Portal and performing the upgrade.
        /// </summary>
        PreventInstallation = -3
    }
}
