/*
 * Request accepted only in protocol state SignCerts. It carries only the inherited headers and its
 * own discriminator, and FinishedMessage is its only allowed response.
 */
using System;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(FinishedMessage))]

    [ProtocolStateAllowed(ProtocolState.SignCerts)]
    public class SignCertificatesCancelledMessage : ProtocolMessage
    {
        [HttpHeader(HttpHeaderPrefix + "Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignCertificatesCancelledMessage).Name;
    }
}
