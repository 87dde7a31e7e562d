using System;

namespace Connectivity.Shared.SVFExtractor.Objects
{
    /// <summary>
    /// Result of a conversion; on failure Exception carries the cause.
    /// </summary>
    public class SVFTranslationStatus
    {
        public bool IsSuccessful { get; private set; }
        public Exception Exception
        {
            get; set;
        }
        public SVFTranslationStatus(bool status, Exception exception)
        {
            this.IsSuccessful = status;
            this.Exception = exception;
        }
        
        /// <summary>
        /// A new status instance signaling success
        /// </summary>
        public static SVFTranslationStatus Success { get { return new SVFTranslationStatus(true, null); } }

        /// <summary>
        /// A new status instance signalling failure with a TimeoutException
        /// </summary>
        public static SVFTranslationStatus TimeoutErr { get { return new SVFTranslationStatus(false, new TimeoutException("Timeout during SVF Generation..")); } }

    }
}
