using System;

namespace GalsaRio.BrowserHost.Interactions
{
	/// <summary>
	/// Handles the actions that inter-process calls map to in the other process.
	/// </summary>
	public class InteractionManager
	{
		/// <summary>
		/// Groups the registration step, the dispatcher and the callback poster for one interaction
		/// channel.
		/// </summary>
		public IBrowserInteractionRegister Register { get; set; }

		public IBrowserInterProcessCommunicator Executor { get; set; }

		public Action<string, string> PostCallback { get; set; }
	}
}
