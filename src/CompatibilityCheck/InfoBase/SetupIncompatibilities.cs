/*
 * Supplies the setup resource ids. Both incompatibility reactions share one caption, unknown
 * products get their own caption and message, and the base constructor receives "setupMessageId"
 * as its second argument.
 */
namespace Siemens.Automation.CompatibilityCheck.InfoBase
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Resources;
	
	
	internal class SetupIncompatibilities : Incompatibilities
	{
		protected override Dictionary<Reaction, string> MessageCaptionResourceIds
		{
			get
			{
				return new Dictionary<Reaction, string>
				{
					{ Reaction.NoStartup, "SetupIncompatibilityMessageCaption" },
					{ Reaction.PreventInstallation, "SetupIncompatibilityMessageCaption" },
					{ Reaction.UnknownProduct, "SetupUnknownnessMessageCaption" }
				};
			}
		}
		
		protected override string UnknownProductMessageResourceId
		{
			get { return "SetupUnknownProduct"; }
		}
		
		
		#region [Constructors]
		internal SetupIncompatibilities(CultureInfo cultureInfo)
			: base(cultureInfo, "setupMessageId")
		{
		}
		#endregion
	}
}
