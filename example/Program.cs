/*
 * Runs a complete signing exchange inside one process, acting as both the signer and the service.
 * Main reads the identity and address files named on the command line. It then passes six messages
 * through Exchange in protocol order: hello, certificate request, certificate data, sign request,
 * signature data and finished. Every message is written onto a fresh InMemoryHttpMessage, read
 * back and checked by one shared ProtocolStateMachine whose state lives in ProtocolContext, so
 * these calls must keep their order. At the end, the card files that travelled in the certificate
 * data message are parsed and printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using eIDSigner.Shared.Data;
using eIDSigner.Shared.Messages;
using eIDSigner.Shared.Protocol;

namespace Example
{
    /// <summary>
    /// Plays both ends of one signing run in one process: every message goes through Transport into
    /// an in-memory HTTP message, comes back through Unmarshaller, and is checked by the state
    /// machine.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Both fields are shared by every Exchange call, and the state machine carries the run's
        /// state from one message to the next. A message sent out of turn makes its check throw
        /// instead of being printed.
        /// </summary>
        private static readonly Unmarshaller Unmarshaller = new Unmarshaller(new ProtocolMessageCatalog());
        private static readonly ProtocolStateMachine StateMachine = new ProtocolStateMachine(new ProtocolContext());

        public static int Main(string[] args)
        {
            // Exactly two paths are required. Any other count prints the usage line and exits with
            // 1 before any file is read.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- IDENTITY_FILE ADDRESS_FILE");
                return 1;
            }

            var identityFile = File.ReadAllBytes(args[0]);
            var addressFile = File.ReadAllBytes(args[1]);
            // The listener is added before the first Exchange so that the run start and the move
            // to Init after Hello are printed.
            StateMachine.AddProtocolStateListener(new PrintingListener());

            // The flag true marks a message the signer sends, which is checked as a request. The
            // flag false marks one the service sends, which is checked as a response.
            Exchange(new HelloMessage("en"), true);
            Exchange(new SignCertificatesRequestMessage { IncludeIdentity = true, IncludeAddress = true }, false);

            // Each certificate gets its own new RSA key, and only the key of chain[0] is used for
            // signing below.
            var chain = new[] { SelfSigned("Signature"), SelfSigned("Citizen CA"), SelfSigned("Root CA") };
            var eidData = new EidData { IdentityFile = identityFile, AddressFile = addressFile };
            // The certificates are sent as raw DER bytes and come back as CertificateChain,
            // together with the identity and address bytes.
            var certificates = Exchange(new SignCertificatesDataMessage(chain[0].RawData, chain[1].RawData, chain[2].RawData, eidData), true);
            foreach (var certificate in certificates.CertificateChain)
            {
                Console.WriteLine("  certificate: " + certificate.Subject);
            }

            // The digest is SHA-256 of the identity file, which matches the SHA-256 algorithm name
            // sent with it.
            var signRequest = Exchange(new SignRequestMessage(SHA256.HashData(identityFile), "SHA-256", "identity file"), false);

            // Signing uses the local chain[0], which CreateSelfSigned returned with its private
            // key. The received certificates are used only for their public keys.
            var signature = chain[0].GetRSAPrivateKey().SignHash(signRequest.DigestValue, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var signatureData = Exchange(new SignatureDataMessage(signature, chain), true);
            // The check uses the digest from the received sign request and the first received
            // certificate, so it passes only if all three survived their round trips. A mismatch
            // prints False and does not stop the run.
            var verifies = signatureData.CertificateChain[0].GetRSAPublicKey().VerifyHash(signRequest.DigestValue,
                signatureData.SignatureValue, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Console.WriteLine("  signature verifies: " + verifies);

            // Finished, sent by the service, ends the run, and the listener prints that the run
            // stopped.
            Exchange(new FinishedMessage(), false);

            // The card files are parsed from the bytes that came back in the certificate data
            // message, not from the files read at startup.
            var identity = TlvParser.Parse<Identity>(certificates.IdentityData);
            var address = TlvParser.Parse<Address>(certificates.AddressData);
            Console.WriteLine("name: " + identity.Name);
            Console.WriteLine("first name: " + identity.FirstName);
            Console.WriteLine("national number: " + identity.NationalNumber);
            Console.WriteLine("birth date: " + identity.DateOfBirth.ToString("yyyy-MM-dd"));
            Console.WriteLine("gender: " + identity.Gender);
            Console.WriteLine("address: " + address.StreetAndNumber + ", " + address.Zip + " " + address.Municipality);
            return 0;
        }

        /// <summary>
        /// Sends the message and receives it back; what the signer sends is checked as a request,
        /// what the service sends as a response.
        /// </summary>
        private static T Exchange<T>(T message, bool fromSigner)
        {
            // A new HTTP message for each exchange keeps one message's headers from mixing with
            // the next.
            var http = new InMemoryHttpMessage();
            Transport.Transfer(message, http);
            // The cast assumes the received message has the class that was sent. A different class
            // would throw InvalidCastException here.
            var received = (T)Unmarshaller.Receive(http);
            if (fromSigner)
            {
                StateMachine.CheckRequestMessage(received);
            }
            else
            {
                StateMachine.CheckResponseMessage(received);
            }
            Console.WriteLine("received " + received.GetType().Name);
            return received;
        }

        /// <summary>
        /// Creates a certificate valid from now for one year, with a new 2048-bit RSA key, signed
        /// with SHA-256 and PKCS#1 padding.
        /// </summary>
        private static X509Certificate2 SelfSigned(string name)
        {
            return new CertificateRequest("CN=" + name, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        }
    }

    /// <summary>
    /// One HTTP message kept in memory; secure, since nothing leaves the process.
    /// </summary>
    public class InMemoryHttpMessage : IHttpTransmitter, IHttpReceiver
    {
        /// <summary>
        /// Header names are compared without regard to case, and adding a header again replaces its
        /// earlier value.
        /// </summary>
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private byte[] _body;

        /// <summary>
        /// The message always reports itself secure, so Transport and Unmarshaller accept it; the
        /// tests show that both throw SecurityException for an insecure one.
        /// </summary>
        public bool IsSecure() => true;

        public void AddHeader(string name, string value) => _headers[name] = value;

        /// <summary>
        /// The content type is dropped and only the bytes are kept for GetBody.
        /// </summary>
        public void SetBody(byte[] body, string contentType) => _body = body;

        /// <summary>
        /// A missing header gives null, as IHttpReceiver expects.
        /// </summary>
        public string GetHeaderValue(string name) => _headers.TryGetValue(name, out var value) ? value : null;

        public IEnumerable<string> GetHeaderNames() => _headers.Keys;

        public byte[] GetBody() => _body;
    }

    public class ProtocolContext : IProtocolContext
    {
        private ProtocolState _protocolState;

        public ProtocolState GetProtocolState() => _protocolState;

        public void SetProtocolState(ProtocolState protocolState) => _protocolState = protocolState;

        /// <summary>
        /// Removing the state sets it back to Initial, the value a new context starts with, so the
        /// same context can begin another run.
        /// </summary>
        public void RemoveProtocolState() => _protocolState = ProtocolState.Initial;
    }

    public class PrintingListener : IProtocolStateListener
    {
        public void StartProtocolRun() => Console.WriteLine("run started");

        public void StopProtocolRun() => Console.WriteLine("run stopped");

        public void ProtocolStateTransition(ProtocolState protocolState) => Console.WriteLine("state " + protocolState);
    }
}
