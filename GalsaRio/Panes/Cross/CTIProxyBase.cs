/*
 * Sends requests to script code through the delegate supplied at construction.
 * TelraRioManager.GetInteractionFunctionBody builds a script string from an action name and
 * parameter text. Object arguments are first serialized with Formatting.None, so the JSON has no
 * indentation. String arguments pass through unchanged. PostCallback takes the string path and
 * uses the callback id as the action.
 */
namespace GalsaRio.Panes.Cross
{
    using System;
    using Newtonsoft.Json;
    using GalsaRio.Infrastructure.Interactions;
    using GalsaRio.OutlookLogics;

    public class CTIProxyBase : ICTIProxy
    {
        private readonly Action<string> _jsExecuter;

        public CTIProxyBase(Action<string> jsExecuter)
        {
            // A null executer throws here, so later sends never check for null.
            _jsExecuter = jsExecuter ?? throw new ArgumentNullException();
        }

        protected void ExecuteJavascript(string js)
        {
            _jsExecuter(js);
        }

        protected void SendRequest(string action, object args)
        {
            string parameter = args.ToJson(Formatting.None);
            string js = TelraRioManager.GetInteractionFunctionBody(action, parameter);

            ExecuteJavascript(js);
        }

        protected void SendRequest(string action, string parameters)
        {
            string js = TelraRioManager.GetInteractionFunctionBody(action, parameters);

            ExecuteJavascript(js);
        }

        public void PostCallback(string callbackId, string parameters)
        {
            SendRequest(callbackId, parameters);
        }
    }
}
