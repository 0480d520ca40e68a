/*
 * Signature of a registered action handler: the raw argument string plus its execution context.
 */
namespace GalsaRio.BrowserHost.Interactions
{
	public delegate void InteractionRequestActionListener(string args, MethodExecutionContext ctx);
}
