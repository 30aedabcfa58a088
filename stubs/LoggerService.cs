// Stand-in for the maker's common library (Jalrovik.CSharp.Common), which cannot be had:
// the logger, handed on to log4net with one logger per type.
using System;
using log4net;

namespace Jalrovik.CSharp.Common.Services
{
    public class LoggerService
    {
        private readonly ILog log;

        public LoggerService(Type type)
        {
            log = LogManager.GetLogger(type);
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            log.Error(message, exception);
        }
    }
}
