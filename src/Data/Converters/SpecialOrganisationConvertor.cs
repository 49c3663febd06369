/*
 * Parses the field's UTF-8 text as an integer and casts it to SpecialOrganisation, returning
 * Unspecified for a null array.
 */
using eIDSigner.Shared.Enums;
using eIDSigner.Shared.Extensions;
using System;

namespace eIDSigner.Shared.Data.Converters
{
    public class SpecialOrganisationConvertor : DataConvertor
    {
        public override object Convert(byte[] value)
        {
            if (value == null)
            {
                return SpecialOrganisation.Unspecified;
            }
            try
            {
                // The cast does not check the number, so an integer matching no enum member is
                // still returned; non-numeric or empty text is rethrown below with the cause kept.
                return (SpecialOrganisation) Int32.Parse(value.Convert());
            }
            catch (Exception e)
            {
                throw new ApplicationException("String error: " + e.Message, e);
            }
        }
    }
}
