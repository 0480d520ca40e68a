/*
 * Bridges a page's JavaScript to the .NET methods of an exports object inside a ChromiumFx
 * browser. The constructor puts one object with a single entry function on the page's global
 * object. Each call of that function lands in InteractionFunction_Execute, which reads a method
 * name and an argument string and passes them to the base class's Handle along with a
 * MethodExecutionContext of callbacks tied to that call. CreateProxy builds the listener for one
 * exported method: it converts the argument string into parameters, invokes the method by
 * reflection, and answers either through the handler's return value or, for awaitable methods,
 * through Exports.PostCallback under a callback id. JavaScript functions passed with the call
 * become .NET delegates on the request payload through WrapMethods, and each delegate queues its
 * function on the V8 context's task runner.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Chromium;
using Chromium.Remote.Event;
using Chromium.Remote;
using Newtonsoft.Json.Linq;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using GalsaRio.BrowserHost.Interactions;
using GalsaRio.Infrastructure.Interactions;

namespace GalsaRio.BrowserHost.ChromiumFx
{
    /// <summary>
    /// TExports must implement IJsFunctionsHandler, which supplies the Entry scope and function
    /// name used in the constructor and the PostCallback used for async results.
    /// </summary>
    public class ChromiumFxInterProcessCommunicator<TExports> : BrowserInterProcessCommunicatorBase
        where TExports: IJsFunctionsHandler
    {
        private readonly TExports _exports;
        private readonly ChromiumWebBrowser _browser;
        /// <summary>
        /// The page-side object created under Entry.Scope that carries the entry function.
        /// </summary>
        private readonly JSObject _interactionJsObject;

        public TExports Exports => _exports;

        public ChromiumFxInterProcessCommunicator(TExports exports, ChromiumWebBrowser browser)
        {
            _exports = exports;
            _browser = browser;
            // Page code reaches the host as <Scope>.<FunctionName>(methodName, argsString,
            // ...functions), with both names taken from Exports.Entry.
            _interactionJsObject = _browser.GlobalObject.AddObject(Exports.Entry.Scope);
            _interactionJsObject.AddFunction(Exports.Entry.FunctionName).Execute += InteractionFunction_Execute;

            // Runs after _exports is assigned; the listeners that CreateProxy returns call their
            // methods on Exports.
            InitFunctions<TExports>();
        }

        /// <summary>
        /// Returns an async listener for one exported method. The method's return type decides
        /// whether the answer goes back synchronously or through a posted callback.
        /// </summary>
        protected override InteractionRequestActionListener CreateProxy(MethodInfo item)
        {
            return async (string args, MethodExecutionContext ctx) =>
            {
                //  Always wrap the current thread inside a remote call context
                //  when entered async-void method
                var parameterInfos = item.GetParameters();
                object[] methodParameters = null;
                // Captured before the first await so that the delegates built in WrapMethods can
                // enter this context later, after the call that started them has returned.
                var ctxOfV8 = CfrV8Context.GetCurrentContext();
                var remoteCallContext = ctx.CurrentRemoteCallContext as CfxRemoteCallContext;

                // A parameterless method leaves methodParameters null, which MethodInfo.Invoke
                // accepts for a method with no parameters.
                if ((parameterInfos?.Length ?? 0) > 0)
                {
                    methodParameters = new object[parameterInfos.Length];
                    for (var i = 0; i < parameterInfos.Length; i++)
                    {
                        var parameterInfo = parameterInfos[i];
                        var type = parameterInfo.ParameterType;
                        // Every parameter is built from the whole args string, so a method (int a,
                        // string b) called with "42" gets a = 42 and b = "42".
                        if (type.IsValueType)
                        {
                            if (type == typeof(int))
                            {
                                methodParameters[i] = Convert.ToInt32(args);
                            }
                            else if(type == typeof(DateTime))
                            {
                                methodParameters[i] = DateTime.Parse(args);
                            }
                        }
                        else if (type == typeof(string))
                        {
                            methodParameters[i] = args;
                        }
                        else 
                        {
                            // Any other reference type is read from args as JSON. A request
                            // payload then gets delegates for the page's function arguments
                            // through WrapMethods.
                            var parameterInstance = JsonConvert.DeserializeObject(args, type);
                            WrapMethods(parameterInstance, type, ctxOfV8, remoteCallContext, ctx);
                            methodParameters[i] = parameterInstance;
                        }
                    }
                }

                // Any return type with a GetAwaiter method counts as awaitable: Task and Task<T>
                // qualify, while void and plain values do not.
                var isAsyncMethod = item.ReturnType.GetMethod(nameof(Task.GetAwaiter)) != null;
                
                //  The callbackId should always be provided.
                string callbackId = null;
                if (isAsyncMethod)
                {
                    if (methodParameters != null && methodParameters.Length > 0)
                    {
                        // The first converted parameter either derives from
                        // ClientMethodAsyncRequestPayloadBase or is read dynamically, and in that
                        // case a missing callbackId member throws at run time.
                        dynamic firstParam = methodParameters[0];
                        if (firstParam is ClientMethodAsyncRequestPayloadBase)
                        {
                            callbackId = ((ClientMethodAsyncRequestPayloadBase)firstParam)?.CallbackId;
                        }
                        else
                        {
                            callbackId = firstParam.callbackId;
                        }
                    }
                    else
                    {
                        // With no converted parameters, the id is read straight from the JSON
                        // args; Newtonsoft matches names case-insensitively, so {"callbackId":"7"}
                        // gives "7".
                        callbackId = JsonConvert.DeserializeObject<ClientMethodAsyncRequestPayloadBase>(args)?.CallbackId;
                    }

                    // This check runs before the try block, so a missing id escapes the listener
                    // instead of being reported through errMsg.
                    if (string.IsNullOrWhiteSpace(callbackId))
                    {
                        throw new ArgumentNullException("CallbackId is required for async method");
                    }
                }

                var outerErrMsg = string.Empty;
                var outerErrStack = string.Empty;
                var isQueryCompleted = false;
                object retVal = null;
                try
                {
                    if (isAsyncMethod)
                    {
                        // A generic awaitable is awaited through dynamic so its result can be
                        // taken without knowing T. A non-generic one is cast to Task.
                        if (item.ReturnType.IsGenericType)
                        {
                            //Task<XXX>
                            retVal = await (dynamic)item.Invoke(Exports, methodParameters);
                        }
                        else
                        {
                            await (Task)item.Invoke(Exports, methodParameters);
                        }
                    }
                    else
                    {
                        if (item.ReturnType == typeof(void))
                        {
                            item.Invoke(Exports, methodParameters);
                        }
                        else
                        {
                            retVal = item.Invoke(Exports, methodParameters);
                        }
                    }

                    // Reached only when the method returned, or its awaitable completed, without
                    // throwing.
                    isQueryCompleted = true;
                }
                catch (Exception ex)
                {
                    // Failures are not rethrown; for async methods they reach the page through
                    // errMsg and errStack with isQueryCompleted left false. A synchronous method's
                    // own exception comes wrapped by the reflection call.
                    var error = (ex as TargetInvocationException)?.InnerException ?? ex;
                    outerErrMsg = error.Message;
                    outerErrStack = error.StackTrace;
                }

                if (isAsyncMethod)
                {
                    // The await above may resume after the page's handler call has ended, so the
                    // captured remote call context is entered around posting the result and exited
                    // again afterwards.
                    remoteCallContext.Enter();
                    // For example, a Task<int> method named Sum that returns 5 posts cmdMethodName
                    // "Sum", isQueryCompleted true, retVal 5, and an empty errMsg and errStack.
                    ctx?.CallbackPost?.Invoke(callbackId, ToJson(new
                    {
                        cmdMethodName = item?.Name,
                        isQueryCompleted,
                        retVal,
                        errMsg = outerErrMsg,
                        errStack = outerErrStack
                    }));
                    remoteCallContext.Exit();
                }
                else
                {
                    // Synchronous results go back as the call's return value, and a failure as the
                    // exception the page's call throws; async results travel only through the
                    // posted callback.
                    var v8Val = TryConvertToV8Value(retVal);
                    ctx.ReturnValueSetter(v8Val);
                    // The return value is set even on failure, so a failed call also carries a V8
                    // null alongside its exception message.
                    if (!isQueryCompleted)
                    {
                        ctx.ExceptionSetter(outerErrMsg);
                    }
                }
            };
        }

        private CfrV8Value ToCfrV8Value(JToken json)
        {
            CfrV8Value cfrVal = null;
            if (json.Type == JTokenType.Array)
            {
                var count = json.Count();
                cfrVal = CfrV8Value.CreateArray(count);
                for (var i = 0; i != count; ++i)
                {
                    cfrVal.SetValue(i, ToCfrV8Value(json[i]));
                }
            }
            else if(json.Type == JTokenType.Object)
            {
                cfrVal = CfrV8Value.CreateObject(new CfrV8Interceptor());
                var children = json.Children();
                foreach (dynamic child in children)
                {
                    cfrVal.SetValue(child.Name, ToCfrV8Value(child), CfxV8PropertyAttribute.None);
                }
            }
            else if(json.Type == JTokenType.Property)
            {
                var val = ((JProperty)json).Value;
                switch(val.Type)
                {
                    case JTokenType.String:
                        cfrVal = CfrV8Value.CreateString(val.Value<string>());
                        break;
                    case JTokenType.Boolean:
                        cfrVal = CfrV8Value.CreateBool(val.Value<bool>());
                        break;
                    case JTokenType.Integer:
                        cfrVal = CfrV8Value.CreateInt(val.Value<int>());
                        break;
                    case JTokenType.Float:
                        cfrVal = CfrV8Value.CreateDouble(val.Value<double>());
                        break;
                    case JTokenType.Null:
                        cfrVal = CfrV8Value.CreateNull();
                        break;
                    case JTokenType.Date:
                        cfrVal = CfrV8Value.CreateDate(CfrTime.FromUniversalTime(val.Value<DateTime>()));
                        break;
                }
            }

            return cfrVal;
        }

        /// <summary>
        /// Maps a synchronous result to V8. Null becomes null, bool and int keep their type, and
        /// anything else becomes its ToString text. For example, a long 5 turns into the string "5"
        /// because only an exact int match is checked.
        /// </summary>
        private CfrV8Value TryConvertToV8Value(object result)
        {
            var retVal = CfrV8Value.CreateNull();
            if(result == null)
            {
                return retVal;
            }

            var retType = result.GetType();
            if (retType == typeof(bool))
            {
                retVal = CfrV8Value.CreateBool((bool)result);
            }
            else if(retType == typeof(int))
            {
                retVal = CfrV8Value.CreateInt((int)result);
            }
            else
            {
                retVal = CfrV8Value.CreateString(result.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Only payloads derived from ClientMethodAsyncRequestPayloadBase are changed; any other
        /// argument is left as deserialized.
        /// </summary>
        private void WrapMethods(object argInstance, Type pType, CfrV8Context v8Context, CfxRemoteCallContext remoteCallCtx, MethodExecutionContext ctx)
        {
            if(argInstance == null)
            {
                return;
            }

            //  For closures created in js side, both request instance and callback function instance can be injected directly.
            //  Please define immediately executed functions instead of constraining last args to be function instance.

            //  Let's wrap each of the methods into js object-accessible closure explicitly, so mark specific 
            //  parameter as function
            var argAsRequestPayload = argInstance as ClientMethodAsyncRequestPayloadBase;
            if (argAsRequestPayload != null && ctx.Functions != null)
            {
                // Functions is the lazy filter from InteractionFunction_Execute, and ToArray below
                // enumerates it once. So a page call entry("Save", "{...}", onProgress, onDone)
                // gives CallbackFunctions[0] for onProgress and CallbackFunctions[1] for onDone.
                var funcs = ctx.Functions as IEnumerable<CfrV8Value>;
                argAsRequestPayload.CallbackFunctions = funcs.Select(func => new Func<object, bool>((args) =>
                {
                    // Each delegate serializes its argument to JSON and queues the page function
                    // on the V8 context's task runner. It then returns true at once, without
                    // waiting for the function to run.
                    remoteCallCtx.Enter();

                    var cfrTask = new CfrTask();
                    var argsJson = ToJson(args);
                    cfrTask.Execute += (o, taskArgs) =>
                    {
                        // The task body enters the captured V8 context before calling the function
                        // with a null receiver and the JSON as its only argument, then exits the
                        // context.
                        v8Context.Enter();
                        func.ExecuteFunction(null, new CfrV8Value[] { argsJson });
                        v8Context.Exit();
                        lock (cfrTask)
                        {
                            // Wakes any thread waiting on cfrTask once the page function has run.
                            System.Threading.Monitor.PulseAll(cfrTask);
                        }
                    };

                    lock (cfrTask)
                    {
                        //  Somehow a lock acquired in task body will either get stuck or crash the process
                        v8Context.TaskRunner.PostTask(cfrTask);
                    }

                    remoteCallCtx.Exit();

                    return true;
                })).ToArray();
            }
        }

        /// <summary>
        /// Entry point for every page call. Argument 0 names the method, or is empty if absent, and
        /// argument 1 carries its arguments, or "{}" if absent.
        /// </summary>
        private void InteractionFunction_Execute(object sender, CfrV8HandlerExecuteEventArgs e)
        {
            var funcName = e.Arguments != null && e.Arguments.Length > 0 && e.Arguments[0] != null
                ? e.Arguments[0].StringValue : "";
            var argsStr = e.Arguments != null && e.Arguments.Length > 1 && e.Arguments[1] != null
                ? e.Arguments[1].StringValue : "{}";
            // The setters write into this event's arguments, and the remote call context is
            // created while the event is still running so that later code can enter it.
            Handle(funcName, argsStr, new MethodExecutionContext
            {
                CallbackPost = (callbackId, parameters) => Exports?.PostCallback(callbackId, parameters),
                ReturnValueSetter = (val) => e.SetReturnValue(val as CfrV8Value),
                ExceptionSetter = (message) => e.Exception = message,
                CurrentRemoteCallContext = e.Object.CreateRemoteCallContext(),
                Functions = e.Arguments.Where(it => it.IsFunction)
            });
        }
    }
}
