/*
 * Carries the signing certificate chain and optional card files as one concatenated HTTP body,
 * with each part's length sent in its own header. The building constructor appends the three
 * certificate files and then each non-null card file in a fixed order, recording every length.
 * PostConstruct reverses this by reading the same order from Body with those lengths: it turns the
 * first three slices into certificates and stores the rest as byte arrays or an optional
 * certificate. The two sides stay aligned only because both follow the same order and a missing
 * part has size 0 on both.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using eIDSigner.Shared.Attributes;
using eIDSigner.Shared.Data;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Messages
{
    /// <summary>
    /// These attributes list the message types allowed to follow this one and the protocol state in
    /// which it is accepted.
    /// </summary>
    [ResponsesAllowed(typeof(SignCertificatesRequestMessage), typeof(SignRequestMessage),
        typeof(WaitForLockMessage), typeof(FinishedMessage))]
    [ProtocolStateAllowed(ProtocolState.SignCerts)]
    public class SignCertificatesDataMessage : ProtocolMessage
    {
        /// <summary>
        /// Static field holding the class name, tagged as the message type header and
        /// discriminator.
        /// </summary>
        [HttpHeader("X-AppletProtocol-Type")]
        [MessageDiscriminator]
        public static string Type = typeof(SignCertificatesDataMessage).Name;

        /// <summary>
        /// Length of the first slice of Body, the signing certificate.
        /// </summary>
        [HttpHeader("X-AppletProtocol-SignCertFileSize")][NotNull]
        public int SignCertFileSize;

        /// <summary>
        /// Length of the second slice, the citizen CA certificate.
        /// </summary>
        [HttpHeader("X-AppletProtocol-CaCertFileSize")][NotNull]
        public int CaCertFileSize;

        /// <summary>
        /// Length of the third slice, the root certificate.
        /// </summary>
        [HttpHeader("X-AppletProtocol-RootCaCertFileSize")][NotNull]
        public int RootCertFileSize;

        /// <summary>
        /// From here on, a size of 0 means the part is absent, and PostConstruct skips it without
        /// moving its read offset.
        /// </summary>
        [HttpHeader("X-AppletProtocol-IdentityFileSize")]
        public int IdentityFileSize;

        [HttpHeader("X-AppletProtocol-AddressFileSize")]
        public int AddressFileSize;

        [HttpHeader("X-AppletProtocol-PhotoFileSize")]
        public int PhotoFileSize;

        [HttpHeader("X-AppletProtocol-IdentitySignatureFileSize")]
        public int IdentitySignatureFileSize;

        [HttpHeader("X-AppletProtocol-AddressSignatureFileSize")]
        public int AddressSignatureFileSize;

        [HttpHeader("X-AppletProtocol-NationalRegistryCertFileSize")]
        public int RrnCertFileSize;

        /// <summary>
        /// Length of the last slice; 0 leaves ATRBytes null.
        /// </summary>
        [HttpHeader("X-AppletProtocol-ATRBytesSize")][NotNull]
        public int ATRBytesSize;

        /// <summary>
        /// Concatenation of every part in the order of the size fields above.
        /// </summary>
        [HttpBody][NotNull]
        public byte[] Body;

        /// <summary>
        /// This and the following byte and certificate fields are filled only by PostConstruct from
        /// Body.
        /// </summary>
        public byte[] ATRBytes;

        public byte[] IdentityData;

        public byte[] AddressData;

        public byte[] PhotoData;

        public byte[] IdentitySignatureData;

        public byte[] AddressSignatureData;

        /// <summary>
        /// Parsed from the third slice, or null if those bytes are not a valid certificate.
        /// </summary>
        public X509Certificate2 RootCertificate;

        /// <summary>
        /// Set only when RrnCertFileSize is above 0, and null if that slice fails to parse.
        /// </summary>
        public X509Certificate2 RrnCertificate;

        /// <summary>
        /// Signing, CA and root certificates in body order; an entry is null if its slice failed to
        /// parse.
        /// </summary>
        public List<X509Certificate2> CertificateChain;

        /// <summary>
        /// Leaves every size at 0 and Body null, so Body must be assigned before PostConstruct,
        /// whose GetBytes throws on a null Body.
        /// </summary>
        public SignCertificatesDataMessage()
        {
        }

        /// <summary>
        /// The three certificate arrays must be non-null. data may be null or have null files,
        /// which are left out with their size at 0.
        /// </summary>
        public SignCertificatesDataMessage(byte[] signCertFile, byte[] citizenCaCertFile, byte[] rootCaCertFile, EidData data)
        {
            using (var stream = new MemoryStream())
            {
                {
                    // Certificate parts are written even when empty, because PostConstruct reads
                    // them unconditionally.
                    stream.Write(signCertFile, 0, signCertFile.Length);
                    SignCertFileSize = signCertFile.Length;
                }

                {
                    stream.Write(citizenCaCertFile, 0, citizenCaCertFile.Length);
                    CaCertFileSize = citizenCaCertFile.Length;
                }

                {
                    stream.Write(rootCaCertFile, 0, rootCaCertFile.Length);
                    RootCertFileSize = rootCaCertFile.Length;
                }

                // Each optional file is appended only when present; otherwise its size stays 0,
                // which tells PostConstruct to skip it.
                if (data?.IdentityFile != null)
                {
                    stream.Write(data.IdentityFile, 0, data.IdentityFile.Length);
                    IdentityFileSize = data.IdentityFile.Length;
                }

                if (data?.AddressFile != null)
                {
                    stream.Write(data.AddressFile, 0, data.AddressFile.Length);
                    AddressFileSize = data.AddressFile.Length;
                }

                if (data?.PhotoFile != null)
                {
                    stream.Write(data.PhotoFile, 0, data.PhotoFile.Length);
                    PhotoFileSize = data.PhotoFile.Length;
                }

                if (data?.IdentitySignFile != null)
                {
                    stream.Write(data.IdentitySignFile, 0, data.IdentitySignFile.Length);
                    IdentitySignatureFileSize = data.IdentitySignFile.Length;
                }

                if (data?.AddressSignFile != null)
                {
                    stream.Write(data.AddressSignFile, 0, data.AddressSignFile.Length);
                    AddressSignatureFileSize = data.AddressSignFile.Length;
                }

                if (data?.NrnCertFile != null)
                {
                    stream.Write(data.NrnCertFile, 0, data.NrnCertFile.Length);
                    RrnCertFileSize = data.NrnCertFile.Length;
                }

                if (data?.Atr != null)
                {
                    stream.Write(data.Atr, 0, data.Atr.Length);
                    ATRBytesSize = data.Atr.Length;
                }
                // Taken after the last write, so Body holds every part in order.
                Body = stream.ToArray();
            }
        }

        /// <summary>
        /// Uses the first three chain entries as signing, CA and root certificates and includes no
        /// card data. Fewer than three entries throws, and extra entries are ignored.
        /// </summary>
        public SignCertificatesDataMessage(X509Certificate2[] signCertChain) : this(
            signCertChain[0].RawData,
            signCertChain[1].RawData,
            signCertChain[2].RawData, 
            null)
        {
        }

        /// <summary>
        /// Must run after Body and every size field are set, because one wrong size shifts every
        /// later slice.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            // Running offset where each part adds its size: sizes 900, 1000 and 1100 put the root
            // certificate at bytes 1900 to 2999.
            var start = 0;

            var signCertFileBytes = GetBytes(start, SignCertFileSize);
            start += SignCertFileSize;
            var signCert = GetCertificate(signCertFileBytes);

            var citizenCaCertFileBytes = GetBytes(start, CaCertFileSize);
            start += CaCertFileSize;
            var citizenCaCert = GetCertificate(citizenCaCertFileBytes);

            var rootCaCertFileBytes = GetBytes(start, RootCertFileSize);
            start += RootCertFileSize;
            RootCertificate = GetCertificate(rootCaCertFileBytes);

            // The list order matches body order.
            CertificateChain = new List<X509Certificate2> { signCert, citizenCaCert, RootCertificate };

            // A size of 0 or below skips the part and leaves its field null.
            if (IdentityFileSize > 0)
            {
                IdentityData = GetBytes(start, IdentityFileSize);
                start += IdentityFileSize;
            }

            if (AddressFileSize > 0)
            {
                AddressData = GetBytes(start, AddressFileSize);
                start += AddressFileSize;
            }

            if (PhotoFileSize > 0)
            {
                PhotoData = GetBytes(start, PhotoFileSize);
                start += PhotoFileSize;
            }

            if (IdentitySignatureFileSize > 0)
            {
                IdentitySignatureData = GetBytes(start, IdentitySignatureFileSize);
                start += IdentitySignatureFileSize;
            }

            if (AddressSignatureFileSize > 0)
            {
                AddressSignatureData = GetBytes(start, AddressSignatureFileSize);
                start += AddressSignatureFileSize;
            }

            // The registry certificate slice is parsed like the chain certificates, so bad bytes
            // give null.
            if (RrnCertFileSize > 0)
            {
                var rrnCertBytes = GetBytes(start, RrnCertFileSize);
                start += RrnCertFileSize;
                RrnCertificate = GetCertificate(rrnCertBytes);
            }

            if (ATRBytesSize > 0)
            {
                ATRBytes = GetBytes(start, ATRBytesSize);
                start += ATRBytesSize;
            }
        }

        /// <summary>
        /// Copies a slice of Body after checking bounds, so a wrong size header throws
        /// ArgumentOutOfRangeException instead of copying part of a slice. A length of 0 at the
        /// very end of Body yields an empty array.
        /// </summary>
        private byte[] GetBytes(int sourceIndex, int length)
        {
            if (Body == null)
            {
                throw new ArgumentNullException(nameof(Body));
            }
            if (sourceIndex < 0 || sourceIndex > Body.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceIndex));
            }
            // Comparing against Body.Length - sourceIndex, not the sum sourceIndex + length, keeps
            // the check from overflowing int.
            if (length < 0 || length > Body.Length - sourceIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(length));
            }
            var bytes = new byte[length];
            Array.Copy(Body, sourceIndex, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Returns null on CryptographicException so PostConstruct continues and later parts are
        /// still extracted; other exceptions propagate.
        /// </summary>
        private X509Certificate2 GetCertificate(byte[] certData)
        {
            try
            {
                return new X509Certificate2(certData);
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }
    }
}
