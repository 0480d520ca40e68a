/*
 * The three meeting buttons: schedule, edit and remove a meeting.
 */
namespace GalsaRio.RibbonExtensions
{
    public enum MeetingButtonEnum
    {
        ScheduleMeeting,
        EditMeeting,
        RemoveMeeting
    }
}
