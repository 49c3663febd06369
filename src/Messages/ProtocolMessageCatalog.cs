/*
 * Lists every message type the Unmarshaller may build. The Unmarshaller constructor maps each
 * class's Type value to its class, and it throws if two classes share a value or disagree on
 * discriminator header, version header or version.
 */
using System;
using System.Collections.Generic;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    public class ProtocolMessageCatalog : IProtocolMessageCatalog
    {
        public IEnumerable<Type> GetCatalogClasses()
        {
            // Receive rejects any type left out of this list as unsupported.
            yield return typeof(HelloMessage);
            yield return typeof(SignCertificatesRequestMessage);
            yield return typeof(SignCertificatesDataMessage);
            yield return typeof(SignCertificatesCancelledMessage);
            yield return typeof(SignRequestMessage);
            yield return typeof(WaitForLockMessage);
            yield return typeof(WaitForLockFinishedMessage);
            yield return typeof(WaitForLockCancelledMessage);
            yield return typeof(SignatureDataMessage);
            yield return typeof(SignatureCancelledMessage);
            yield return typeof(FinishedMessage);
        }
    }
}
