/*
 * Decodes byte arrays to strings, using UTF-8 by default; the one-argument form returns null for a
 * null array, while the encoding form throws.
 */
using System.Text;

namespace eIDSigner.Shared.Extensions
{
    public static class ByteArrayExtensions
    {
        public static string Convert(this byte[] value)
        {
            return value?.Convert(Encoding.UTF8);
        }

        public static string Convert(this byte[] value, Encoding encoding)
        {
            return encoding.GetString(value);
        }
    }
}
