/*
 * Supplies the portal resource ids. Both incompatibility reactions share one caption, unknown
 * products get their own caption and message, and the base constructor receives "portalMessageId"
 * as its second argument.
 */
namespace Siemens.Automation.CompatibilityCheck.InfoBase
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Resources;
	
	
	internal sealed class PortalIncompatibilities : Incompatibilities
	{
		protected override Dictionary<Reaction, string> MessageCaptionResourceIds
		{
			get
			{
				// A new dictionary is built on each access.
				return new Dictionary<Reaction, string>
				{
					{ Reaction.NoStartup, "PortalIncompatibilityMessageCaption" },
					{ Reaction.PreventInstallation, "PortalIncompatibilityMessageCaption" },
					{ Reaction.UnknownProduct, "PortalUnknownnessMessageCaption" }
				};
			}
		}
		
		protected override string UnknownProductMessageResourceId
		{
			get { return "PortalUnknownProduct"; }
		}
		
		
		#region [Constructors]
		internal PortalIncompatibilities(CultureInfo cultureInfo)
			: base(cultureInfo, "portalMessageId")
		{
		}
		#endregion
	}
}
