namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// Holds the protocol state of one run; the caller implements it.
    /// </summary>
    public interface IProtocolContext
    {
        ProtocolState GetProtocolState();

        void SetProtocolState(ProtocolState protocolState);

        void RemoveProtocolState();
    }
}
