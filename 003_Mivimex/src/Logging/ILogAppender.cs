/*
 * Receives each LogInfo that Logger sends to its registered appenders.
 */
namespace Mivimex.Logging
{
    public interface ILogAppender
    {
        void Logging(LogInfo logInfo);
    }
}
