namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// The special status code of the identity file, cast from its number.
    /// </summary>
    public enum SpecialStatus
    {
    }
}
