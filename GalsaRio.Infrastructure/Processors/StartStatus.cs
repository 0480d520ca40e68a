/*
 * Outcomes of Processor.Start: already running, newly started, or Start returned false.
 */
namespace GalsaRio.Infrastructure.Processors
{
    public enum StartStatus
    {
        DetectedRunning = 0,
        NewProcessStarted,
        Unknown
    }
}
