/*
 * Request accepted only in protocol state Sign. It carries just the inherited headers plus its own
 * discriminator, and its sole allowed response is FinishedMessage.
 */
using System;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(FinishedMessage))]

    [ProtocolStateAllowed(ProtocolState.Sign)]
    public class SignatureCancelledMessage : ProtocolMessage
    {
        [HttpHeader(HttpHeaderPrefix + "Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignatureCancelledMessage).Name;
    }
}
