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
        PreventInstallation = -3,
        /// <summary>
        /// Alias of NoStartup, the name that is written into a setup's file.
        /// </summary>
        DisplayMessage = NoStartup,
        /// <summary>
        /// Alias of PreventInstallation, the name that is written into a setup's file.
        /// </summary>
        ExitInstallation = PreventInstallation
    }
}
