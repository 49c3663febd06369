namespace eIDSigner.Shared.Enums
{
    /// <summary>
    /// The card holder's gender as read from the identity file.
    /// </summary>
    public enum Gender
    {
        Male,
        Female
    }
}
