/*
 * Follows InnerException links to reach either the deepest exception or the next one down, and
 * returns their messages.
 */
using System;

namespace GalsaRio.Infrastructure
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Walks the whole chain: A wrapping B wrapping C gives C. An exception with no inner
        /// exception returns itself.
        /// </summary>
        public static Exception GetRootException(this Exception ex)
        {
            var rootException = ex;
            while (rootException.InnerException != null)
            {
                rootException = rootException.InnerException;
            }

            return rootException;
        }

        public static string GetRootMessage(this Exception ex)
        {
            var rootException = ex.GetRootException();
            return rootException.Message;
        }

        /// <summary>
        /// Goes down one level only: A wrapping B wrapping C gives B, and A alone gives A.
        /// </summary>
        public static Exception GetInnerException(this Exception ex)
        {
            if (ex.InnerException == null)
            {
                return ex;
            }

            return ex.InnerException;
        }

        public static string GetInnerMessage(this Exception ex)
        {
            var innerException = ex.GetInnerException();
            return innerException.Message;
        }
    }
}
