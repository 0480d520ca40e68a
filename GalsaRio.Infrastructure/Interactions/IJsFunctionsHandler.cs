/*
 * Contract exposing an entry JsFunction and posting callback parameters by callback id.
 */
namespace GalsaRio.Infrastructure.Interactions
{
    public interface IJsFunctionsHandler
    {
        JsFunction Entry { get; }

        void PostCallback(string callbackId, string parameters);
    }
}
