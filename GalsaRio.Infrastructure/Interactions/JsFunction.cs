/*
 * Value type pairing a scope string with a function name.
 */
namespace GalsaRio.Infrastructure.Interactions
{
    public struct JsFunction
    {
        public string Scope { get; set; }

        public string FunctionName { get; set; }
    }
}
