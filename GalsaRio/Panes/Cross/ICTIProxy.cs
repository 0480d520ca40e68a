/*
 * Contract for sending a callback, by id, with string parameters.
 */
namespace GalsaRio.Panes.Cross
{
    public interface ICTIProxy
    {
        void PostCallback(string callbackId, string parameters);
    }
}
