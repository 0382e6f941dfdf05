/*
 * Wraps an NLog logger looked up by name, passing warnings with their exception to NLog's Warn,
 * exception first.
 */
using System;
using NLog;

namespace caltevia.Common.Core.Logging
{
    /// <summary>
    /// A named logger on NLog.
    /// </summary>
    public class LogProviderLogger
    {
        private readonly Logger _logger;

        public LogProviderLogger(string name)
        {
            _logger = LogManager.GetLogger(name);
        }

        public void WarnException(string message, Exception exception)
        {
            _logger.Warn(exception, message);
        }
    }
}
