/*
 * Works out the compatibility picture for one planned change: problems among the products
 * installed now, problems after the products to remove are taken out and the products to add are
 * put in, and problems that involve at least one added product. The constructor edits the passed
 * installed list in place, so the before-statement has to be built first. With the parameterless
 * constructor nothing is set, and the caused-by property then returns a shared NoWarning statement
 * with an empty message.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	using InfoBase;
	
	
	public sealed class CompatibilityResult
	{
		private CompatibilityStatement m_IssuesCausedByInstallation;
		
		
		#region [Properties]
		internal CompatibilityStatement IssuesBeforeInstallation { get; set; }
		
		internal CompatibilityStatement IssuesAfterInstallation { get; set; }
		
		internal CompatibilityStatement IssuesCausedByInstallation
		{
			get { return m_IssuesCausedByInstallation ?? s_DefaultStatement; }
			set { m_IssuesCausedByInstallation = value; }
		}
		#endregion
		
		#region [Constructors]
		internal CompatibilityResult()
		{
		}
		
		
		internal CompatibilityResult(IncompatibilitiesBase incompatibilities, ProductInfoList installedProducts, ProductInfoList productsToBeAdded, ProductInfoList productsToBeRemoved)
		{
			IssuesBeforeInstallation = new CompatibilityStatement(incompatibilities, installedProducts);
			
			// Removing runs before upgrading, and both change installedProducts itself, so
			// afterwards the caller's list holds the state after installation.
			installedProducts.RemoveAll(productsToBeRemoved, incompatibilities.ProductLines);
			installedProducts.UpgradeAll(productsToBeAdded, incompatibilities.ProductLines);
			
			IssuesCausedByInstallation = new CompatibilityStatement(incompatibilities, installedProducts, productsToBeAdded);
			IssuesAfterInstallation = new CompatibilityStatement(incompatibilities, installedProducts);
		}
		#endregion
		
		
		#region Fields
		private static readonly CompatibilityStatement s_DefaultStatement = new CompatibilityStatement(Reaction.NoWarning, string.Empty);
		#endregion
	}
}
