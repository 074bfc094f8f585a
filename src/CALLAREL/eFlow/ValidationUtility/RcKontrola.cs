/*
 * kontrolujRC checks a 9- or 10-digit string, reading the first six digits as year, month and day
 * and returning an RCStatus for the first test that fails. Ten-digit values may carry 50 and/or 20
 * added to the month, take century 20 for years up to the current two-digit year and must pass a
 * mod-11 check digit. Nine-digit values need a year from 0 to 53 in the 1900s. The day, month and
 * year must finally form a real date.
 */
using System;
using System.Globalization;
using TiS.Core.eFlowAPI;

namespace CALLAREL.eFlow.ValidationUtility
{
    internal static class RcKontrola
    {
        public static RCStatus kontrolujRC(string rodneCislo)
        {
            long rcLong;

            // The length test comes before parsing, which takes digits only.
            if (rodneCislo.Length < 9 || rodneCislo.Length > 10 || !long.TryParse(rodneCislo, NumberStyles.None, CultureInfo.InvariantCulture, out rcLong))
            {
                return RCStatus.CISLICEFAIL;
            }

            int den, mesic;
            int rok = int.Parse(rodneCislo.Substring(0, 2));
            mesic = int.Parse(rodneCislo.Substring(2, 2));
            den = int.Parse(rodneCislo.Substring(4, 2));
            int century = 19;

            if (rodneCislo.Length == 10)
            {
                // Both offsets are removed in turn, so 72 and 22 both become 2.
                if (mesic > 50)
                    mesic -= 50;
                if (mesic > 20)
                    mesic -= 20;

                int aktualniRok = DateTime.Now.Year % 100;
                bool rok20xx = false;
                if (rok >= 0 && rok <= aktualniRok)
                {
                    rok20xx = true;
                    century = 20;
                }
                if ((rok > 99 || rok < 54) && !rok20xx)
                {
                    return RCStatus.ROKFAIL;
                }
                // Example: first nine digits 123456789 give 123456789 % 11 = 5, so the last digit
                // must be 5; a remainder of 10 requires 0.
                long subtraction = rcLong / 10;
                int moduloRemainder = (int)(rcLong % 10);

                long moduloResult = subtraction % 11;
                if (moduloResult == 10)
                    moduloResult = 0;

                if (moduloResult != moduloRemainder)
                {
                    return RCStatus.MODULOFAIL;
                }
            }
            else
            {
                if (rok < 0 || rok > 53)
                {
                    return RCStatus.ROKFAIL;
                }

                // Only 50 is removed here, so a month of 22 stays 22 and fails the date test.
                if (mesic > 50)
                    mesic -= 50;
            }


            string finaldate = den.ToString() + "." + mesic.ToString() + "." + century.ToString("00") + rok.ToString("00");
            DateTime returnedDate;
            if (!DateTime.TryParseExact(finaldate, "d.M.yyyy", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out returnedDate))
            {
                return RCStatus.DATUMFAIL;
            }

            return RCStatus.VALID;
        }
    }
}
