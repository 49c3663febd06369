namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// The document type code of the identity file, cast from its number.
    /// </summary>
    public enum DocumentType
    {
    }
}
