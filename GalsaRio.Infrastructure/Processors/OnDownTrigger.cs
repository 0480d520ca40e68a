/*
 * Lists two down-trigger kinds, Loop and Mutex, numbered from zero.
 */
namespace GalsaRio.Infrastructure.Processors
{
    public enum OnDownTrigger
    {
        Loop,
        Mutex,
    }
}
