/*
 * Event data for a stop notification, carrying an exception, or null when none was given.
 */
using System;

namespace FlexButtons
{
    public class StoppedEventArgs : EventArgs
    {
        private readonly Exception exception;

        public StoppedEventArgs(Exception exception = null) {
            this.exception = exception;
        }

        public Exception Exception {
            get { return exception; }
        }
    }
}
