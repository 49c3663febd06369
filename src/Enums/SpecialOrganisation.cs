namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// The special organisation code of the identity file; Unspecified when the tag is absent.
    /// </summary>
    public enum SpecialOrganisation
    {
        Unspecified = 0
    }
}
