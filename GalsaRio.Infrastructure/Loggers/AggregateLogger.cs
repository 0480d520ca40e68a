/*
 * Fans each log item out to a set of child loggers, in HashSet order, and forwards Clear to every
 * child as well.
 */
using System;
using System.Collections.Generic;

namespace GalsaRio.Infrastructure.Loggers
{
    public class AggregateLogger : BaseLogger
    {
        private readonly HashSet<ILogger> _loggers;

        public AggregateLogger()
        {
            _loggers = new HashSet<ILogger>();
        }

        #region Logger Handling

        /// <summary>
        /// Returns false without adding when that logger is already registered; null throws.
        /// </summary>
        public bool Add(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            return _loggers.Add(logger);
        }

        #endregion

        #region Logger Implementation

        public override void WriteLog(LogItem log)
        {
            // Every child gets the same LogItem instance, so a child that stamps its Tag changes
            // what later children see; a child's exception ends the loop.
            foreach (ILogger logger in _loggers)
            {
                logger.WriteLog(log);
            }
        }

        public override void Clear()
        {
            foreach (ILogger logger in _loggers)
            {
                logger.Clear();
            }
        }

        #endregion
    }
}
