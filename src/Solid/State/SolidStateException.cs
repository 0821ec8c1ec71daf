using System;
using UnityEngine;

namespace Solid.State
{
    /// <summary>
    /// Represents errors that occur during Solid State.
    /// </summary>
    public class SolidStateException : Exception
    {

        /// <summary>
        /// Constructs the solid state exception.
        /// </summary>
        /// <param name="errorId">
        /// A uniquer id for the error.
        /// </param>
        /// <param name="message">
        /// A message about the exception.
        /// </param>
        public SolidStateException(int errorId, string message)
            : base(message)
        {
            // ErrorId has a private setter, so only these constructors assign it. Code outside
            // this class cannot change it.
            ErrorId = errorId;
        }
        

        /// <summary>
        /// Constructs the solid state exception.
        /// </summary>
        /// <param name="errorId">
        /// A uniquer id for the error.
        /// </param>
        /// <param name="message">
        /// A message about the exception.
        /// </param>
        /// <param name="innerException">
        /// An inner exception to be wrapped.
        /// </param>
        public SolidStateException(int errorId, string message, Exception innerException)
            : base(message, innerException)
        {
            // The inner exception is kept as InnerException, and this exception's message and
            // ErrorId are what callers see first.
            ErrorId = errorId;
        }
        
            /// <summary>
            /// A unique error id.  All exceptions will be wrapped with additional
            /// contextual information, and their own error ids will be overwritten.
            /// </summary>
            public int ErrorId { get; private set; }
    }
}
