namespace GalsaRio.BrowserHost.Interactions
{
	/// <summary>
	/// Declares the actions to register for inter-process communication.
	/// </summary>
	public interface IBrowserInteractionRegister
	{
		/// <summary>
		/// Declares the actions available to the other process.
		/// </summary>
		void Register();
	}
}
