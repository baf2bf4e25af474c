/*
 * WCF service contract for remote logging, where a client gets an authentication token for a user
 * name, opens a session with it, adds log entries to that session and then stops it.
 */
using System;
using System.ServiceModel;

namespace LoggingService.Public
{
    [ServiceContract]
    public interface ILoggingService
    {
        [OperationContract]
        string GetAuthenticationToken(string userName);

        [OperationContract]
        int StartSession(string authenticationToken, string application, string version);

        [OperationContract]
        bool StopSession(string authenticationToken, int sessionId);

        [OperationContract]
        bool AddLogEntry(string authenticationToken, int sessionId, string logLevel, DateTime timestamp,
                         string message, string logger);
    }
}
