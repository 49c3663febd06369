/*
 * Sign request that carries a digest as the HTTP body, with its algorithm name and an optional
 * description as headers. It is tied to the Sign state through its StateTransition attribute.
 */
using eIDSigner.Shared.Protocol;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    [StateTransition(ProtocolState.Sign)]
    public class SignRequestMessage : ProtocolMessage
    {
        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignRequestMessage).Name;

        [HttpHeader("X-AppletProtocol-DigestAlgo")][NotNull]
        public string DigestAlgo;

        [HttpHeader("X-AppletProtocol-Description")]
        public string Description;

        [HttpBody][NotNull]
        public byte[] DigestValue;

        public SignRequestMessage()
        {
        }

        /// <summary>
        /// Stores the three values as given, and the digest becomes the body.
        /// </summary>
        public SignRequestMessage(byte[] digestValue, string digestAlgo, string description)
        {
            DigestValue = digestValue;
            DigestAlgo = digestAlgo;
            Description = description;
        }
    }
}
