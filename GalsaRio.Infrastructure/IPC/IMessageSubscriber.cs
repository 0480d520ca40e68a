/*
 * Contract for registering a callback that receives a string message.
 */
using System;

namespace GalsaRio.Infrastructure.IPC
{
    public interface IMessageSubscriber
    {
        void Subscribe(Action<string> callback);
    }
}
