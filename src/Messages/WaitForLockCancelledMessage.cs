/*
 * Message with no payload beyond its type header. It is accepted in the Wait state, and
 * FinishedMessage is the only reply its attribute allows.
 */
using System;
using eIDSigner.Shared.Protocol;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(FinishedMessage))]
    [ProtocolStateAllowed(ProtocolState.Wait)]
    public class WaitForLockCancelledMessage : ProtocolMessage
    {
        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(WaitForLockCancelledMessage).Name;

        public WaitForLockCancelledMessage()
        {
        }
    }
}
