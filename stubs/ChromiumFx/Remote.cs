// Stand-in for the ChromiumFx remote (render process) types: V8 values keep the .NET value they
// were made from, a function value is backed by a .NET delegate, and a V8 context's task runner
// runs posted tasks at once on the posting thread.
using System;
using System.Collections.Generic;
using Chromium.Remote.Event;

namespace Chromium.Remote
{
    public class CfrObject
    {
        public CfxRemoteCallContext CreateRemoteCallContext()
        {
            return new CfxRemoteCallContext();
        }
    }

    public class CfxRemoteCallContext
    {
        public void Enter()
        {
        }

        public void Exit()
        {
        }
    }

    public class CfrV8Interceptor
    {
    }

    public class CfrTime
    {
        public DateTime Value { get; private set; }

        public static CfrTime FromUniversalTime(DateTime dateTime)
        {
            return new CfrTime { Value = dateTime.ToUniversalTime() };
        }
    }

    public class CfrV8Value : CfrObject
    {
        private readonly Func<CfrV8Value[], CfrV8Value> _function;

        private CfrV8Value(object value, Func<CfrV8Value[], CfrV8Value> function = null)
        {
            Value = value;
            _function = function;
        }

        /// <summary>
        /// The string, bool, int, double, DateTime, array (CfrV8Value[]) or object
        /// (property name to CfrV8Value) the value holds; null for null and for a function.
        /// </summary>
        public object Value { get; }

        public bool IsFunction => _function != null;

        public string StringValue => Value as string ?? string.Empty;

        public static CfrV8Value CreateString(string value) => new CfrV8Value(value ?? string.Empty);

        public static CfrV8Value CreateBool(bool value) => new CfrV8Value(value);

        public static CfrV8Value CreateInt(int value) => new CfrV8Value(value);

        public static CfrV8Value CreateDouble(double value) => new CfrV8Value(value);

        public static CfrV8Value CreateNull() => new CfrV8Value(null);

        public static CfrV8Value CreateDate(CfrTime date) => new CfrV8Value(date.Value);

        public static CfrV8Value CreateArray(int length) => new CfrV8Value(new CfrV8Value[length]);

        public static CfrV8Value CreateObject(CfrV8Interceptor interceptor) => new CfrV8Value(new Dictionary<string, CfrV8Value>());

        /// <summary>
        /// A page function; ExecuteFunction calls the delegate with the call's arguments.
        /// </summary>
        public static CfrV8Value CreateFunction(Func<CfrV8Value[], CfrV8Value> function)
        {
            return new CfrV8Value(null, function ?? throw new ArgumentNullException(nameof(function)));
        }

        public static implicit operator CfrV8Value(string value) => CreateString(value);

        public bool SetValue(int index, CfrV8Value value)
        {
            if (!(Value is CfrV8Value[] array) || index < 0 || index >= array.Length)
            {
                return false;
            }

            array[index] = value;
            return true;
        }

        public bool SetValue(string key, CfrV8Value value, CfxV8PropertyAttribute attribute)
        {
            if (!(Value is Dictionary<string, CfrV8Value> properties))
            {
                return false;
            }

            properties[key] = value;
            return true;
        }

        public CfrV8Value ExecuteFunction(CfrV8Value thisObject, CfrV8Value[] arguments)
        {
            return _function?.Invoke(arguments ?? new CfrV8Value[0]);
        }
    }

    public class CfrTask
    {
        public event EventHandler<CfrEventArgs> Execute;

        internal void Run() => Execute?.Invoke(this, new CfrEventArgs());
    }

    public class CfrTaskRunner
    {
        public bool PostTask(CfrTask task)
        {
            task.Run();
            return true;
        }
    }

    public class CfrV8Context
    {
        private static readonly CfrV8Context Current = new CfrV8Context();

        public static CfrV8Context GetCurrentContext() => Current;

        public CfrTaskRunner TaskRunner { get; } = new CfrTaskRunner();

        public bool Enter() => true;

        public bool Exit() => true;
    }
}

namespace Chromium.Remote.Event
{
    public class CfrEventArgs : EventArgs
    {
    }

    public class CfrV8HandlerExecuteEventArgs : CfrEventArgs
    {
        public CfrV8HandlerExecuteEventArgs(CfrV8Value thisObject, CfrV8Value[] arguments)
        {
            Object = thisObject;
            Arguments = arguments ?? new CfrV8Value[0];
        }

        public CfrV8Value Object { get; }

        public CfrV8Value[] Arguments { get; }

        public CfrV8Value ReturnValue { get; private set; }

        public void SetReturnValue(CfrV8Value returnValue)
        {
            ReturnValue = returnValue;
        }

        /// <summary>
        /// The message of the exception the page's call throws, when set.
        /// </summary>
        public string Exception { get; set; }
    }
}
