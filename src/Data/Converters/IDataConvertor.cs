namespace eIDSigner.Shared.Data.Converters
{
    /// <summary>
    /// Turns the raw value bytes of one TLV tag into the value of its property.
    /// </summary>
    public interface IDataConvertor
    {
        object Convert(byte[] value);
    }
}
