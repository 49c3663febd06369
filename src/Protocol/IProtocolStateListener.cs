namespace eIDSigner.Shared.Protocol
{
    /// <summary>
    /// Told by ProtocolStateMachine when a run starts, stops or moves to a new state; the caller
    /// implements it.
    /// </summary>
    public interface IProtocolStateListener
    {
        void StartProtocolRun();

        void StopProtocolRun();

        void ProtocolStateTransition(ProtocolState protocolState);
    }
}
