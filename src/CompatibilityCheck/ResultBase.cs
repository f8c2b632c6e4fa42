/*
 * Shared base for findings and statements: a Reaction with an internal setter, and a display
 * message that only derived classes can replace after construction. The parameterless form starts
 * with NoWarning and an empty message.
 */
namespace Siemens.Automation.CompatibilityCheck
{
	public abstract class ResultBase
	{
		private string m_DisplayMessage;
		
		
		#region [Properties]
		public Reaction Reaction { get; internal set; }

		public string DisplayMessage
		{
			get { return m_DisplayMessage; }
		}
		#endregion
		
		#region [Constructors]
		internal ResultBase(Reaction reaction, string displayMessage)
		{
			Reaction = reaction;
			m_DisplayMessage = displayMessage;
		}
		
		internal ResultBase()
			: this(Reaction.NoWarning, string.Empty)
		{
		}
		#endregion
		
		#region [Methods]
		protected void SetDisplayMessage(string value)
		{
			m_DisplayMessage = value;
		}
		#endregion
	}
}
