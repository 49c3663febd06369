/*
 * Final response of a protocol run. Its StopResponseMessage mark makes
 * ProtocolStateMachine.CheckResponseMessage notify listeners that the run stopped and remove the
 * protocol state. The error code and optional error text travel as HTTP headers.
 */
using System;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Enums;

namespace eIDSigner.Shared.Messages
{
    [StopResponseMessage]
    public class FinishedMessage : ProtocolMessage
    {
        [HttpHeader(HttpHeaderPrefix + "Type")]
        [MessageDiscriminator]
        public static string Type = typeof(FinishedMessage).Name;

        [HttpHeader(HttpHeaderPrefix + "ErrorCode")]
        public ErrorCode ErrorCode;

        [HttpHeader(HttpHeaderPrefix + "ErrorMessage")]
        public string ErrorMessage;

        public FinishedMessage(ErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Defaults to ErrorCode.None. Unmarshaller.Receive builds incoming messages through this
        /// parameterless constructor.
        /// </summary>
        public FinishedMessage() : this(ErrorCode.None)
        {
        }

        public FinishedMessage(ErrorCode errorCode, [NotNull] string errorMessage) : this(errorCode)
        {
            ErrorMessage = errorMessage;
        }
    }
}
