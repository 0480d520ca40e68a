/*
 * Selects which window kind a logo location refers to.
 */
namespace GalsaRio.RibbonExtensions
{
    public enum LogoLocationEnum
    {
        MailComposingExplorer,

        Explorers,

        ReadEmailExplorer,

        AppointmentExplorer,

        TaskExplorer
    }
}
