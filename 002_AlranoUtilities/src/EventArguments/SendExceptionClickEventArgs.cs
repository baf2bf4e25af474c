using System;

namespace Alrano.Utilities.EventArguments
{
    /*************************************************//*!
    \namespace EventArguments
    \brief A file containing event structures.
    \details This file stores event arguments to simplify the amount of 
    parameters passed to the event handlers.
    \version 1.0
    \date 11/14/2013
    **********************************************/

    /*************************************************//*!
    \class SendExceptionClickEventArgs
    \brief A class of data used when sending exception handler data.
    **********************************************/
    public class SendExceptionClickEventArgs : EventArgs
    {
        /*************************************************//*!
        \property SendExceptionDetails
        \brief Whether or not the exception details should be sent.
        **********************************************/
        public Boolean SendExceptionDetails { get; set; }

        /*************************************************//*!
        \property UnhandledException
        \brief The unhandled exception that occured in the application.
        **********************************************/
        public Exception UnhandledException { get; set; }

        /*************************************************//*!
        \property RestartApp
        \brief Whether or not to restart the application following this call.
        **********************************************/
        public Boolean RestartApp { get; set; }

        /*************************************************//*!
        \fn SendExceptionClickEventArgs
        \brief The constructor
        \param sendDetailsArg As per the member description.
        \param exceptionArg As per the member description.
        \param restartAppArg As per the member description.
        **********************************************/
        public SendExceptionClickEventArgs(Boolean sendDetailsArg, Exception exceptionArg, Boolean restartAppArg)
        {
            // Carries the unhandled exception and the user's choices to the handler.
            this.SendExceptionDetails = sendDetailsArg;
            this.UnhandledException = exceptionArg;
            this.RestartApp = restartAppArg;
        }
    }
}
