/*
 * Script to run in the browser; a plain string converts to it implicitly, leaving Url null and
 * Line zero.
 */
namespace GalsaRio.BrowserHost
{
	public class ExecuteJavaScriptRequest
	{
		public string Code { get; set; }

		public string Url { get; set; }

		public int Line { get; set; }

		public static implicit operator ExecuteJavaScriptRequest(string code)
		{
			return new ExecuteJavaScriptRequest {Code = code};
		}
	}
}
