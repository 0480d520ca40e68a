/*
 * Holds the page size for contact fetching, and status values tagged through Attach with "paging",
 * "finished" and "error".
 */
namespace GalsaRio.Panes.MainPane.Models
{
    using GalsaRio.Infrastructure;
    using GalsaRio.Infrastructure.Interactions;

    public class FetchContactsSchedulerPayload : ClientMethodAsyncRequestPayloadBase
    {
        public int PageSize { get; set; }
    }

    public enum FetchContactsStatus
    {
        [Attach("paging")]
        Paging,

        [Attach("finished")]
        Finished,

        [Attach("error")]
        Error
    }
}
