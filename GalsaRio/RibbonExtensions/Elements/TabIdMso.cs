/*
 * Ribbon tab identifiers for tasks, mail, calendar, contacts and item windows.
 */
namespace GalsaRio.RibbonExtensions.Elements
{
    public enum TabIdMso
    {
        TabTasks,

        TabMail,

        TabCalendar,

        TabContacts,

        TabNewMailMessage,

        TabReadMessage,

        TabAppointment
    }
}
