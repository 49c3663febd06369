namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// Why a WaitForLockMessage asks the peer to wait; it travels by name.
    /// </summary>
    public enum WaitReason
    {
    }
}
