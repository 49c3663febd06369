/*
 * Provides in-memory versions of the caller's HTTP, context and listener interfaces for the tests,
 * plus helpers that pass a message through Transport and Unmarshaller. Sent returns the filled
 * HTTP message so that a test can inspect or change its headers, body or Secure flag before
 * receiving it. RoundTrip chains Sent and Receive.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using eIDSigner.Shared.Messages;
using eIDSigner.Shared.Protocol;

namespace eIDSigner.Shared.Tests
{
    /// <summary>
    /// In-memory doubles of the caller's interfaces, and the way a caller joins Transport and
    /// Unmarshaller.
    /// </summary>
    public class InMemoryHttpMessage : IHttpTransmitter, IHttpReceiver
    {
        /// <summary>
        /// Secure is a public field so a test can make the channel insecure after sending and check
        /// that receiving refuses it.
        /// </summary>
        public bool Secure = true;
        /// <summary>
        /// Keys ignore case, and a repeated AddHeader keeps only the last value.
        /// </summary>
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body;

        public bool IsSecure() => Secure;

        public void AddHeader(string name, string value) => Headers[name] = value;

        public void SetBody(byte[] body, string contentType) => Body = body;

        public string GetHeaderValue(string name) => Headers.TryGetValue(name, out var value) ? value : null;

        public IEnumerable<string> GetHeaderNames() => Headers.Keys;

        public byte[] GetBody() => Body;

        public static InMemoryHttpMessage Sent(object message)
        {
            var http = new InMemoryHttpMessage();
            Transport.Transfer(message, http);
            return http;
        }

        public static T RoundTrip<T>(T message)
        {
            // A new Unmarshaller is built for each call, so round trips share no state. The cast
            // assumes the same class comes back.
            return (T)new Unmarshaller(new ProtocolMessageCatalog()).Receive(Sent(message));
        }

        public static X509Certificate2 SelfSigned(string subject)
        {
            return new CertificateRequest("CN=" + subject, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        }
    }

    public class InMemoryProtocolContext : IProtocolContext
    {
        private ProtocolState _protocolState;

        public ProtocolState GetProtocolState() => _protocolState;

        public void SetProtocolState(ProtocolState protocolState) => _protocolState = protocolState;

        /// <summary>
        /// Resets to Initial, the value a new context starts with.
        /// </summary>
        public void RemoveProtocolState() => _protocolState = ProtocolState.Initial;
    }

    public class RecordingListener : IProtocolStateListener
    {
        /// <summary>
        /// Events are kept in the order they arrive, so a test can compare the whole sequence at
        /// once.
        /// </summary>
        public readonly List<string> Heard = new List<string>();

        public void StartProtocolRun() => Heard.Add("start");

        public void StopProtocolRun() => Heard.Add("stop");

        public void ProtocolStateTransition(ProtocolState protocolState) => Heard.Add(protocolState.ToString());
    }
}
