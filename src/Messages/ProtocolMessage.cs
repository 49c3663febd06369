/*
 * Base for every protocol message. It holds the shared header prefix, the common headers and the
 * ProtocolVersion field that Unmarshaller compares against each incoming version header.
 */
using System;
using eIDSigner.Shared.Attributes;

namespace eIDSigner.Shared.Messages
{
    public abstract class ProtocolMessage
    {
        protected const string HttpHeaderPrefix = "X-AppletProtocol-";
        public const string TypeHttpHeader = HttpHeaderPrefix + "Type";

        [HttpHeader(HttpHeaderPrefix + "Version")]
        [ProtocolVersion]
        public static int ProtocolVersion = 1;

        [HttpHeader(HttpHeaderPrefix + "ClientName")]
        public string ClientName;

        [HttpHeader(HttpHeaderPrefix + "ClientVersion")]
        public string ClientVersion;

        /// <summary>
        /// Transport always sends these two because value types are never null, so they go out as 0
        /// and False by default.
        /// </summary>
        [HttpHeader(HttpHeaderPrefix + "MultiSign")]
        public int MultiSign;

        [HttpHeader(HttpHeaderPrefix + "ShowMultiSignWarning")]
        public bool ShowMultiSignWarning;

        protected ProtocolMessage()
        {
        }
    }
}
