namespace GalsaRio.BrowserHost.Interactions
{
	/// <summary>
	/// 負責宣告要註冊與 InterProcess 溝通的 actions.
	/// </summary>
	public interface IBrowserInteractionRegister
	{
		/// <summary>
		/// Declares the actions available to the other process.
		/// </summary>
		void Register();
	}
}
