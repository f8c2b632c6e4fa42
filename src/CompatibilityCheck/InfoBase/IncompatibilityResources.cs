/*
 * Turns findings into localized text read from the assembly's resources for one fixed culture.
 * Subclasses supply the resource ids for captions and for the unknown-product message. The message
 * parameter is built in one of two ways: for UnknownProduct, each distinct product is listed once;
 * for other reactions, each finding with that reaction is formatted into a pair mask. A null
 * resource id, a missing string or one of three resource exceptions yields an empty string.
 */
namespace Siemens.Automation.CompatibilityCheck.InfoBase
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	
	
	public abstract class IncompatibilityResources
	{
		private readonly CultureInfo m_CultureInfo;

		private readonly ResourceManager m_ResourceManager =
			new ResourceManager(
				"Siemens.Automation.CompatibilityCheck",
				Assembly.GetAssembly(typeof(IncompatibilityResources))
			);

		internal IncompatibilityResources(CultureInfo cultureInfo)
		{
			m_CultureInfo = cultureInfo;
		}
		
		
		protected abstract Dictionary<Reaction, string> MessageCaptionResourceIds { get; }
		
		protected abstract string UnknownProductMessageResourceId { get; }
		
		internal string UnknownProductDisplayMessage()
		{
			return GetValueFromResource(UnknownProductMessageResourceId);
		}
		
		internal string DisplayMessageCaption(Reaction reaction)
		{
			// If the subclass's dictionary has no entry for the reaction, the indexer throws
			// KeyNotFoundException. The subclasses here map NoStartup, PreventInstallation and
			// UnknownProduct.
			return GetValueFromResource(MessageCaptionResourceIds[reaction]);
		}
		
		internal string MessageTextParameter(IncompatibilityCollection incompatibilities, Reaction reaction)
		{
			return (reaction == Reaction.UnknownProduct)
				? UnknownnessMessageTextParameter(incompatibilities)
				: IncompatibilityMessageTextParameter(incompatibilities, reaction);
		}

		/// <summary>
		/// Exceptions other than the three caught here propagate to the caller.
		/// </summary>
		protected internal string GetValueFromResource(string resourceId)
		{
			if (resourceId == null)
			{
				return string.Empty;
			}
			try
			{
				return m_ResourceManager.GetString(resourceId, m_CultureInfo) ?? string.Empty;
			}
			catch (InvalidOperationException)
            {
				return string.Empty;
			}
            catch (MissingManifestResourceException)
            {
				return string.Empty;
			}
            catch (MissingSatelliteAssemblyException)
            {
				return string.Empty;
			}
		}


        private string IncompatibilityMessageTextParameter(IEnumerable<Incompatibility> incompatibilities, Reaction reaction)
		{
			string textParameter = string.Empty;
			
			// The mask receives the two full display names as {0} and {1}. Results are appended in
			// collection order, and findings with a different reaction are skipped; two matching
			// findings give the mask twice, joined with nothing between them.
			string incompatibilityMask = GetValueFromResource("IncompatibilityMask");
			foreach (Incompatibility incompatibility in incompatibilities)
			{
				if (incompatibility.Reaction == reaction)
					textParameter += string.Format(incompatibilityMask, incompatibility.ProductDisplayName1, incompatibility.ProductDisplayName2);
			}
			
			return textParameter;
		}
		
		private string UnknownnessMessageTextParameter(IEnumerable<Incompatibility> incompatibilities)
		{
			string textParameter = string.Empty;
			string unknownnessMask = GetValueFromResource("UnknownProductMask");
			
			// Duplicates are removed by display name. Findings (A,B) and (A,C) give A, B and C,
			// each formatted once. The first product is always added, even if its name is null; an
			// empty second name is skipped.
			var products = new List<string>();
			foreach (Incompatibility incompatibility in incompatibilities)
			{
				string productDisplayName1 = incompatibility.ProductDisplayName1;
				if (!products.Contains(productDisplayName1))
					products.Add(productDisplayName1);
				
				string productDisplayName2 = incompatibility.ProductDisplayName2;
				if ((!string.IsNullOrEmpty(productDisplayName2)) && (!products.Contains(productDisplayName2)))
					products.Add(productDisplayName2);
			}
			foreach (string productDisplayName in products)
				textParameter += string.Format(unknownnessMask, productDisplayName);
			
			return textParameter;
		}
	}
}
