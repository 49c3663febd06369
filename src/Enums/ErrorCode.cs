namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// The error a FinishedMessage reports; None when the run succeeded.
    /// </summary>
    public enum ErrorCode
    {
        None = 0
    }
}
