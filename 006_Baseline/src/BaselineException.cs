using System;

namespace Baseline
{
    /// <summary>
    /// An exception that can occur in Baseline
    /// </summary>
    public class BaselineException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        public BaselineException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaselineException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="innerException">The exception which lead to this exception.</param>
        public BaselineException(string message, Exception innerException) : base(message, innerException) { }
    }
}
