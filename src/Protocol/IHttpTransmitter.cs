namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// The outgoing HTTP message that Transport writes to; the caller implements it.
    /// </summary>
    public interface IHttpTransmitter
    {
        bool IsSecure();

        void AddHeader(string name, string value);

        void SetBody(byte[] body, string contentType);
    }
}
