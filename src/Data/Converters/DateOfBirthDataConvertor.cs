/*
 * Turns a birth-date field's UTF-8 text into a DateTime. The text is either a day, a separator, a
 * month abbreviation and a four-digit year, or a bare four-digit year, which becomes 1 January of
 * that year.
 */
using System;
using System.Linq;
using eIDSigner.Shared.Extensions;

namespace eIDSigner.Shared.Data.Converters
{
    public class DateOfBirthDataConvertor : DataConvertor
    {
        /// <summary>
        /// Row i holds the accepted spellings for month i + 1; matching is exact and
        /// case-sensitive.
        /// </summary>
        private static readonly string[][] Months = new[]
        {
            new[] { "JAN" },
            new[] { "FEV", "FEB" },
            new[] { "MARS", "MAAR", "MÄR" },
            new[] { "AVR", "APR" },
            new[] { "MAI", "MEI" },
            new[] { "JUIN", "JUN" },
            new[] { "JUIL", "JUL" },
            new[] { "AOUT", "AUG" },
            new[] { "SEPT", "SEP" },
            new[] { "OCT", "OKT" },
            new[] { "NOV" },
            new[] { "DEC", "DEZ" }
        };

        public override object Convert(byte[] value)
        {
            var dateString = value.Convert().Trim();

            // A dot is the preferred separator after the day; a space is tried only when the text
            // has no dot at all.
            var dotIndex = dateString.IndexOf('.');
            if (dotIndex == -1)
            {
                dotIndex = dateString.IndexOf(' ');
            }
            if (dotIndex > 0)
            {
                var day = int.Parse(dateString.Substring(0, dotIndex));
                // Reads exactly four characters after the separator: "dd.JAN.yyyy" yields "JAN."
                // and the dot is stripped below, "dd JAN yyyy" yields "JAN " which ToMonth trims,
                // and "MARS" fills all four; fewer than four remaining characters throws.
                var monthString = dateString.Substring((dotIndex + 1), 4);
                if (monthString.EndsWith("."))
                {
                    monthString = monthString.Substring(0, monthString.Length - 1);
                }
                var month = ToMonth(monthString);
                // The year is always the last four characters, whatever lies between month and
                // year.
                var year = int.Parse(dateString.Substring(dateString.Length - 4));
                return new DateTime(year, month, day);
            }
            // Reached with no separator or with one at index 0; only a four-character string is
            // then accepted as a year.
            if (dateString.Length == 4)
            {
                var year = int.Parse(dateString);
                return new DateTime(year, 1, 1);
            }
            throw new ApplicationException("Unsupported Birth Date Format [" + dateString + "]");
        }

        /// <summary>
        /// Returns the row index plus one, so "MEI" in row 4 gives 5; text matching no row throws.
        /// </summary>
        private int ToMonth(string monthStr)
        {
            monthStr = monthStr.Trim();
            for (var i = 0; i < Months.Length; i++)
            {
                if (Months[i].Any(monthName => monthName.Equals(monthStr)))
                {
                    return (i + 1);
                }
            }
            throw new ApplicationException("Unknown month: " + monthStr);
        }
    }
}
