using System;

namespace GalsaRio.BrowserHost.Interactions
{
	/// <summary>
	/// 處理 InterProcess 對應到的其他程序中的 actions.
	/// </summary>
	public class InteractionManager
	{
		/// <summary>
		/// Groups the registration step, the dispatcher and the callback poster for one interaction
		/// channel.
		/// </summary>
		public IBrowserInteractionRegister Register { get; set; }

		public IBrowserInterProcessCommunicator Exector { get; set; }

		public Action<string, string> PostCallback { get; set; }
	}
}
