namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// The states of a protocol run. Initial is the state of a context before any run and after
    /// its state is removed.
    /// </summary>
    public enum ProtocolState
    {
        Initial,
        Init,
        SignCerts,
        Sign,
        Wait
    }
}
