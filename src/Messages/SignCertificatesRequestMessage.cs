/*
 * Request message whose four boolean headers choose which card data to include alongside the
 * signing certificates. Its StateTransition attribute names the SignCerts state.
 */
using eIDSigner.Shared.Protocol;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    [StateTransition(ProtocolState.SignCerts)]
    public class SignCertificatesRequestMessage : ProtocolMessage
    {
        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignCertificatesRequestMessage).Name;

        /// <summary>
        /// All four flags start false with the parameterless constructor, so nothing extra is
        /// requested unless they are set.
        /// </summary>
        [HttpHeader("X-AppletProtocol-IncludeIdentity")]
        public bool IncludeIdentity;

        [HttpHeader("X-AppletProtocol-IncludeAddress")]
        public bool IncludeAddress;

        [HttpHeader("X-AppletProtocol-IncludePhoto")]
        public bool IncludePhoto;

        [HttpHeader("X-AppletProtocol-IncludeIntegrityData")]
        public bool IncludeIntegrityData;

        public SignCertificatesRequestMessage()
        {
        }
    }
}
