/*
 * Carries a signature value and a three-certificate chain in one HTTP body. The sending
 * constructor concatenates the four byte arrays and records their lengths as size headers. On
 * receipt, Unmarshaller fills the body and sizes, then calls PostConstruct, which slices the body
 * apart again and parses the certificates. The message is accepted only in protocol state Sign.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    [ResponsesAllowed(typeof(SignCertificatesRequestMessage), typeof(SignRequestMessage), typeof(WaitForLockMessage), typeof(FinishedMessage))]
    [ProtocolStateAllowed(ProtocolState.Sign)]
    public class SignatureDataMessage : ProtocolMessage
    {
        [HttpHeader(HttpHeaderPrefix + "Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignatureDataMessage).Name;

        /// <summary>
        /// The four size headers tell PostConstruct where each part ends inside Body.
        /// </summary>
        [HttpHeader(HttpHeaderPrefix + "SignatureValueSize")]
        [NotNull]
        public int SignatureValueSize;

        [HttpHeader(HttpHeaderPrefix + "SignCertFileSize")]
        [NotNull]
        public int SignCertFileSize;

        [HttpHeader(HttpHeaderPrefix + "CaCertFileSize")]
        [NotNull]
        public int CaCertFileSize;

        [HttpHeader(HttpHeaderPrefix + "RootCaCertFileSize")]
        [NotNull]
        public int RootCertFileSize;

        /// <summary>
        /// Holds all four parts back to back, in the order signature, signing certificate, CA
        /// certificate, root certificate.
        /// </summary>
        [HttpBody(null)]
        [NotNull]
        public byte[] Body;

        /// <summary>
        /// These three fields have no header or body attribute, so Transport never sends them;
        /// PostConstruct fills them on receipt.
        /// </summary>
        public byte[] SignatureValue;

        public X509Certificate2 RootCertificate;

        public List<X509Certificate2> CertificateChain;

        public SignatureDataMessage()
        {
        }

        public SignatureDataMessage(byte[] signatureValue, byte[] signCertFile, byte[] citizenCaCertFile, byte[] rootCaCertFile)
        {
            using (var stream = new MemoryStream())
            {
                stream.Write(signatureValue, 0, signatureValue.Length);
                stream.Write(signCertFile, 0, signCertFile.Length);
                stream.Write(citizenCaCertFile, 0, citizenCaCertFile.Length);
                stream.Write(rootCaCertFile, 0, rootCaCertFile.Length);

                Body = stream.ToArray();

                SignatureValueSize = signatureValue.Length;
                SignCertFileSize = signCertFile.Length;
                CaCertFileSize = citizenCaCertFile.Length;
                RootCertFileSize = rootCaCertFile.Length;
            }
        }

        /// <summary>
        /// Expects at least three entries ordered signing, CA, root. Fewer throws
        /// IndexOutOfRangeException, and any entries past the third are ignored.
        /// </summary>
        public SignatureDataMessage(byte[] signatureValue, X509Certificate2[] signCertChain) 
            : this(signatureValue, signCertChain[0].RawData, signCertChain[1].RawData, signCertChain[2].RawData)
        {
        }

        /// <summary>
        /// Example: sizes 256, 1200, 1100 and 900 with a 3456-byte body give signature bytes 0-255,
        /// signing certificate 256-1455, CA certificate 1456-2555 and root 2556-3455. Bytes past
        /// the last size are not read.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            var offset = 0;

            SignatureValue = GetBytes(offset, SignatureValueSize);
            offset += SignatureValueSize;

            var signCertData = GetBytes(offset, SignCertFileSize);
            offset += SignCertFileSize;
            var signCert = GetCertificate(signCertData);

            var caCertData = GetBytes(offset, CaCertFileSize);
            offset += CaCertFileSize;
            var caCert = GetCertificate(caCertData);

            var rootCaCertData = GetBytes(offset, RootCertFileSize);
            RootCertificate = GetCertificate(rootCaCertData);
            offset += RootCertFileSize;

            CertificateChain = new List<X509Certificate2>()
            {
                signCert,
                caCert,
                RootCertificate
            };
        }

        private byte[] GetBytes(int sourceIndex, int length)
        {
            // Comparing length against Body.Length - sourceIndex instead of adding the two avoids
            // int overflow. A negative size, or one that runs past the body, throws, and
            // Unmarshaller passes that ApplicationException on unchanged.
            if (sourceIndex < 0 || length < 0 || sourceIndex > Body.Length || length > Body.Length - sourceIndex)
            {
                throw new ApplicationException("Signature data sizes do not match the message body");
            }

            var data = new byte[length];
            Array.Copy(Body, sourceIndex, data, 0, length);
            return data;
        }

        private X509Certificate2 GetCertificate(byte[] certData)
        {
            return new X509Certificate2(certData);
        }
    }
}
