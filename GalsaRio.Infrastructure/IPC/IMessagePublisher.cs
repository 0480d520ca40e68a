/*
 * Contract for sending a string message asynchronously, returning a Task to await.
 */
using System.Threading.Tasks;

namespace GalsaRio.Infrastructure.IPC
{
    public interface IMessagePublisher
    {
        Task PublishAsync(string message);
    }
}
