/*
 * Message with no payload for the Wait state. Its allowed replies are the same four types as after
 * SignCertificatesDataMessage: a certificate request, a sign request, another wait, or finish.
 */
using System;
using eIDSigner.Shared.Protocol;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(SignCertificatesRequestMessage), typeof(SignRequestMessage),
        typeof(WaitForLockMessage), typeof(FinishedMessage))]
    [ProtocolStateAllowed(ProtocolState.Wait)]
    public class WaitForLockFinishedMessage : ProtocolMessage
    {

        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(WaitForLockFinishedMessage).Name;

        public WaitForLockFinishedMessage()
        {
        }
    }
}
