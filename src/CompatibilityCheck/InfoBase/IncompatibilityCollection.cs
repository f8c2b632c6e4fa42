/*
 * Lists findings and counts an item as already present when any stored finding Matches it,
 * ignoring reference identity.
 */
namespace Siemens.Automation.CompatibilityCheck.InfoBase
{
	using System.Collections.Generic;
	
	
	internal class IncompatibilityCollection : List<Incompatibility>
	{
		public new bool Contains(Incompatibility item)
		{
			foreach (Incompatibility incompatibility in this)
			{
				if (incompatibility.Matches(item))
					return true;
			}
			
			return false;
		}
	}
}
