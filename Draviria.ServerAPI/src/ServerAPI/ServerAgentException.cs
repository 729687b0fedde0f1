using System;
using Draviria.Storage;

namespace Draviria.ServerAPI
{
    /// <summary>
    /// Exception carrying a numeric failure code, which may be either a raw ulong or a MessageID.
    /// </summary>
    public class ServerAgentException : HiException
    {
        /// <summary>
        /// ServerAgentException constructor
        /// </summary>
        public ServerAgentException(System.String message, ulong code)
            : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// ServerAgentException constructor based on the error reason and code
        /// </summary>
        /// <param name="code">The failure code</param>
        public ServerAgentException(System.String message, MessageID code)
            : base(message)
        {
            // MessageID is widened to ulong so both constructors fill the same Code.
            Code = (ulong)code;
        }

        /// <summary>
        /// Leaves Code and the message at their base defaults.
        /// </summary>
        public ServerAgentException() { }

        /// <summary>
        /// Always throws. The message is empty, so callers must rely on the code alone.
        /// </summary>
        public static void Throw(ulong code)
        {
            throw new ServerAgentException("", code);
        }

        public static void Throw(string message, ulong code)
        {
            throw new ServerAgentException(message, code);
        }

        /// <summary>
        /// Always throws with an empty message, storing the MessageID as its ulong value.
        /// </summary>
        public static void Throw(MessageID code)
        {
            throw new ServerAgentException("", code);
        }
        /// <summary>
        /// Throws a HiException based on the error reason and code
        /// </summary>
        /// <param name="code">The failure code</param>
        public static void Throw(string message, MessageID code)
        {
            throw new ServerAgentException(message, code);
        }

    }
}
