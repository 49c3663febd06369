/*
 * Checks how Transport writes a message into HTTP headers and a body, and how Unmarshaller
 * rebuilds it. The tests cover header names and values, and round trips of the sign request,
 * signature data, certificate data and wait-for-lock messages. They also cover refusal of insecure
 * channels, of a message lacking a required field, of bad headers on receipt, and of a catalog
 * that lists one class twice. Most tests use the statically imported Sent and RoundTrip helpers.
 */
using System;
using System.Linq;
using System.Security;
using eIDSigner.Shared.Data;
using eIDSigner.Shared.Enums;
using eIDSigner.Shared.Messages;
using eIDSigner.Shared.Protocol;
using Xunit;
using static eIDSigner.Shared.Tests.InMemoryHttpMessage;

namespace eIDSigner.Shared.Tests
{
    public class TransportTests
    {
        private static readonly byte[] Digest = { 1, 2, 3, 4 };

        [Fact]
        public void TransferWritesEveryHeaderWithAValueAndTheBody()
        {
            // Description is null here, so its header is expected to be absent, not empty.
            var http = Sent(new SignRequestMessage(Digest, "SHA-256", null) { MultiSign = 2, ShowMultiSignWarning = true });

            // The Type header carries the class name and Version is 1. Changing either makes
            // receiving fail, as the theory below shows.
            Assert.Equal("SignRequestMessage", http.Headers["X-AppletProtocol-Type"]);
            Assert.Equal("1", http.Headers["X-AppletProtocol-Version"]);
            Assert.Equal("SHA-256", http.Headers["X-AppletProtocol-DigestAlgo"]);
            Assert.Equal("2", http.Headers["X-AppletProtocol-MultiSign"]);
            // A bool travels as its ToString form, True with a capital T.
            Assert.Equal("True", http.Headers["X-AppletProtocol-ShowMultiSignWarning"]);
            Assert.False(http.Headers.ContainsKey("X-AppletProtocol-Description"));
            // For a sign request the body is just the digest.
            Assert.Equal(Digest, http.Body);

            // An error code travels as its number, not its name.
            Assert.Equal("7", Sent(new FinishedMessage((ErrorCode)7)).Headers["X-AppletProtocol-ErrorCode"]);
        }

        [Fact]
        public void SignRequestComesBackWithDigestAlgorithmAndDescription()
        {
            var received = RoundTrip(new SignRequestMessage(Digest, "SHA-256", "contract"));

            Assert.Equal(Digest, received.DigestValue);
            Assert.Equal("SHA-256", received.DigestAlgo);
            Assert.Equal("contract", received.Description);
        }

        [Fact]
        public void SignatureDataComesBackSplitIntoSignatureAndChain()
        {
            var chain = new[] { SelfSigned("Signature"), SelfSigned("CA"), SelfSigned("Root") };
            var signature = new byte[] { 9, 8, 7 };

            // The signature and the chain come back as separate values, and RootCertificate is
            // expected to be the last certificate sent.
            var received = RoundTrip(new SignatureDataMessage(signature, chain));

            Assert.Equal(signature, received.SignatureValue);
            Assert.Equal(chain.Select(c => c.Thumbprint), received.CertificateChain.Select(c => c.Thumbprint));
            Assert.Equal(chain[2].Thumbprint, received.RootCertificate.Thumbprint);
        }

        [Fact]
        public void SignCertificatesDataComesBackWithTheCardFilesSent()
        {
            var chain = new[] { SelfSigned("Signature"), SelfSigned("CA"), SelfSigned("Root") };
            var data = new EidData { IdentityFile = new byte[] { 1, 1 }, AddressFile = new byte[] { 2, 2, 2 }, Atr = new byte[] { 3 } };

            // The certificates go in as raw bytes and come back as certificates, so they are
            // compared by thumbprint.
            var received = RoundTrip(new SignCertificatesDataMessage(chain[0].RawData, chain[1].RawData, chain[2].RawData, data));

            Assert.Equal(chain.Select(c => c.Thumbprint), received.CertificateChain.Select(c => c.Thumbprint));
            Assert.Equal(data.IdentityFile, received.IdentityData);
            Assert.Equal(data.AddressFile, received.AddressData);
            Assert.Equal(data.Atr, received.ATRBytes);
            // No photo was given, so PhotoData is expected to be null after the trip.
            Assert.Null(received.PhotoData);
        }

        [Fact]
        public void WaitForLockAndItsRepliesTravelAndAreAcceptedInWait()
        {
            var waitForLock = new WaitForLockMessage { LockDuration = 30 };
            // The reason is cast from 2 and only compared, never interpreted.
            waitForLock.SetReason((WaitReason)2);

            var received = RoundTrip(waitForLock);

            Assert.Equal(30, received.LockDuration);
            Assert.Equal((WaitReason)2, received.GetReason());

            foreach (var reply in new ProtocolMessage[] { new WaitForLockFinishedMessage(), new WaitForLockCancelledMessage() })
            {
                // A fresh state machine for each reply, so the second reply is not checked against
                // the state the first one left.
                var stateMachine = new ProtocolStateMachine(new InMemoryProtocolContext());
                stateMachine.CheckRequestMessage(new HelloMessage());
                // The received WaitForLock message is accepted as a service response right after
                // Hello.
                stateMachine.CheckResponseMessage(received);

                var receivedReply = RoundTrip(reply);

                Assert.IsType(reply.GetType(), receivedReply);
                // Both the finished reply and the cancelled reply must then be accepted as signer
                // requests.
                stateMachine.CheckRequestMessage(receivedReply);
            }
        }

        [Fact]
        public void InsecureChannelsAreRefused()
        {
            var message = new SignRequestMessage(Digest, "SHA-256", null);
            var insecure = new InMemoryHttpMessage { Secure = false };

            // The refusal comes before any header is written, which the next assertion confirms.
            Assert.Throws<SecurityException>(() => Transport.Transfer(message, insecure));
            Assert.Empty(insecure.Headers);

            var received = Sent(message);
            // Turning Secure off after sending checks that the receiving side refuses on its own.
            received.Secure = false;
            Assert.Throws<SecurityException>(() => new Unmarshaller(new ProtocolMessageCatalog()).Receive(received));
        }

        [Fact]
        public void MessageWithoutItsNotNullFieldIsRefusedBeforeAnyHeader()
        {
            var http = new InMemoryHttpMessage();

            // A null digest value is refused before anything reaches the HTTP message, leaving
            // both its headers and body empty.
            Assert.Throws<ApplicationException>(() => Transport.Transfer(new SignRequestMessage(null, "SHA-256", null), http));
            Assert.Empty(http.Headers);
            Assert.Null(http.Body);
        }

        [Theory]
        [InlineData("X-AppletProtocol-Version", "2", "Protocol version mismatch")]
        [InlineData("X-AppletProtocol-Type", "UnknownMessage", "Unsupported message: UnknownMessage")]
        [InlineData("X-AppletProtocol-SignatureValueSize", "50", "Signature data sizes do not match the message body")]
        public void ReceivedMessageWithBadHeaderIsRefused(string header, string value, string error)
        {
            // A valid signature data message is sent first and then one header is replaced, so
            // each case tests a single bad header.
            var http = Sent(new SignatureDataMessage(new byte[] { 1 }, new byte[] { 2 }, new byte[] { 3 }, new byte[] { 4 }));
            http.Headers[header] = value;

            var e = Assert.Throws<ApplicationException>(() => new Unmarshaller(new ProtocolMessageCatalog()).Receive(http));
            Assert.Equal(error, e.Message);
        }

        [Fact]
        public void CatalogListingAClassTwiceIsRefusedAtConstruction()
        {
            // The duplicate is caught when the Unmarshaller is built, and the message names the
            // repeated class.
            var e = Assert.Throws<ApplicationException>(() => new Unmarshaller(new TwiceCatalog()));
            Assert.Contains("HelloMessage", e.Message);
        }

        private class TwiceCatalog : IProtocolMessageCatalog
        {
            public System.Collections.Generic.IEnumerable<Type> GetCatalogClasses()
            {
                return new[] { typeof(HelloMessage), typeof(HelloMessage) };
            }
        }
    }
}
