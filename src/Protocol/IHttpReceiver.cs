using System.Collections.Generic;

namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// The incoming HTTP message that Unmarshaller reads; the caller implements it.
    /// </summary>
    public interface IHttpReceiver
    {
        bool IsSecure();

        /// <summary>
        /// Returns null when the header is missing.
        /// </summary>
        string GetHeaderValue(string name);

        IEnumerable<string> GetHeaderNames();

        byte[] GetBody();
    }
}
