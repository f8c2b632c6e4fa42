/*
 * Reaches one compatibility verdict over a product list. Each unordered pair is looked up in an
 * incompatibility source, and each hit whose reaction isn't NoWarning is recorded once. The most
 * severe hit supplies the message template. An obligatority detector decides which pairs are
 * checked: by default every pair, or, with an explicit list, only pairs in which at least one
 * product is on that list. When the source is an Incompatibilities instance and a problem was
 * found, the template is filled with text built from the recorded hits and a caption is set.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	using System;
	using System.Reflection;
	using System.IO;
	using InfoBase;
	
	
	public sealed class CompatibilityStatement : ResultBase
	{
		private readonly IncompatibilityCollection m_Incompatibilities = new IncompatibilityCollection();
		public string DisplayMessageCaption { get { return m_DisplayMessageCaption; } }
		private readonly string m_DisplayMessageCaption;
		
		
		#region [Constructors]
		/// <summary>
		/// Uses the portal source with the installed UI culture. The installation path is taken
		/// from the entry assembly; with no entry assembly that path is null and the product list
		/// stays empty.
		/// </summary>
		public CompatibilityStatement() : this(new PortalIncompatibilities(System.Globalization.CultureInfo.InstalledUICulture), new InstalledProducts(GetInstallationPath()))
		{
		}
		
		internal CompatibilityStatement(Reaction reaction, string displayMessage)
			: base(reaction, displayMessage)
		{
		}
		
		
		internal CompatibilityStatement(IIncompatibilities incompatibilities, ProductInfoList products)
			: this(incompatibilities, products, new CommonObligatorityDetector())
		{
		}
		
		internal CompatibilityStatement(IIncompatibilities incompatibilities, ProductInfoList products, ProductInfoList obligatoryProducts)
			: this(incompatibilities, products, new ExplicitObligatorityDetector(obligatoryProducts))
		{
		}
		
		private CompatibilityStatement(IIncompatibilities incompatibilities, ProductInfoList products, IObligatorityDetector obligatorityDetector)
		{
			Reaction worstReaction = Reaction.NoWarning;
			string worstDisplayMessage = string.Empty;
			
			// The outer index stops one short of the end, so each pair (i, j) with j > i is
			// visited once; 3 products give (0,1), (0,2) and (1,2). Fewer than two products give
			// no pairs and a NoWarning result.
			for (int i = 0; i < products.Count - 1; ++i)
			{
				// This is asked once per i. When product i is obligatory, the inner loop doesn't
				// consult the detector for j.
				bool isFirstProductObligatory = obligatorityDetector.IsObligatory(products[i].Id);
				
				for (int j = i + 1; j < products.Count; ++j)
				{
					if (isFirstProductObligatory || obligatorityDetector.IsObligatory(products[j].Id))
					{
						Incompatibility incompatibility = incompatibilities.Incompatibility(products[i], products[j]);
						if (incompatibility == null)
							continue;
						
						Reaction incompatibilityReaction = incompatibility.Reaction;
						if (incompatibilityReaction == Reaction.NoWarning)
							continue;
                        
                        /* add only explicit Incompatibilities */
                        AddIncompatibility(incompatibility);
                        // A hit replaces the current worst only if its Reaction value is lower, so
                        // a lower enum value counts as more severe. On equal values the pair found
                        // first keeps the message.
                        if (worstReaction > incompatibilityReaction)
						{
							worstDisplayMessage = incompatibility.DisplayMessage;
							worstReaction = incompatibilityReaction;
						}
					}
				}
			}
			
			Reaction = worstReaction;
			
			// Only the concrete Incompatibilities type supplies a caption and a message parameter.
			// For any other source the caption stays null and the parameter stays empty.
			var informationIncompatibilities = incompatibilities as Incompatibilities;
			
			string messageTextParameter = string.Empty;
			if (informationIncompatibilities != null && worstReaction != Reaction.NoWarning)
			{
				messageTextParameter = informationIncompatibilities.MessageTextParameter(m_Incompatibilities, worstReaction);
				m_DisplayMessageCaption = informationIncompatibilities.DisplayMessageCaption(worstReaction);
			}
			
			// The worst hit's message is used as a format string, with the parameter as {0}. With
			// no hit the template is empty, so the message stays empty.
			SetDisplayMessage(string.Format(worstDisplayMessage, messageTextParameter));
		}
		#endregion
		
		
		internal IncompatibilityCollection Incompatibilities
		{
			get { return m_Incompatibilities; }
		}
		
		/// <summary>
		/// Duplicates are detected through IncompatibilityCollection.Contains, which compares with
		/// Matches, not with reference equality.
		/// </summary>
		internal void AddIncompatibility(Incompatibility incompatibility)
		{
			if (!m_Incompatibilities.Contains(incompatibility))
				m_Incompatibilities.Add(incompatibility);
		}
		
		
		/// <summary>
		/// Goes two directory levels up from the entry assembly's file: X\Bin\app.exe gives X.
		/// </summary>
		private static string GetInstallationPath()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly != null)
				return Path.GetDirectoryName(Path.GetDirectoryName(entryAssembly.Location));
			return null;
		}
		
		
		#region Nested type: IObligatorityDetector
		private interface IObligatorityDetector
		{
			bool IsObligatory(string productId);
		}
		#endregion
		
		#region Nested type: ExplicitObligatorityDetector
		private sealed class ExplicitObligatorityDetector : IObligatorityDetector
		{
			private readonly ProductInfoList m_ObligatoryProducts;
			
			public ExplicitObligatorityDetector(ProductInfoList obligatoryProducts)
			{
				m_ObligatoryProducts = obligatoryProducts;
			}
			
			bool IObligatorityDetector.IsObligatory(string productId)
			{
				return m_ObligatoryProducts.ContainsId(productId);
			}
		}
		#endregion
		
		#region Nested type: CommonObligatorityDetector
		private sealed class CommonObligatorityDetector : IObligatorityDetector
		{
			bool IObligatorityDetector.IsObligatory(string productId)
			{
				// Makes every product obligatory, so every pair is checked.
				return true;
			}
		}
		#endregion
	}
}
