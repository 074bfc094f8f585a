using System;
using System.Text.RegularExpressions;


namespace CALLAREL.eFlow.ValidationUtility
{
    internal static class Modifications
    {
        /// <summary>
        /// Returns the dictionary value when the two strings differ by no more than numberOfChars
        /// positions; otherwise returns the typed value. Both results are upper-cased.
        /// </summary>
        public static string MapValue(string filledValue, string dictValue, int numberOfChars)
        {
            filledValue = filledValue.ToUpper();
            dictValue = dictValue.ToUpper();
            int changeCount = 0;
            char[] filledValueChars = filledValue.ToCharArray();
            char[] dictValueChars = dictValue.ToCharArray();
            if (filledValue.Length == dictValue.Length)
            {
                for (int i = 0; i < filledValue.Length; i++)
                {
                    if (filledValueChars[i] != dictValueChars[i])
                        changeCount++;
                }
            }
            else
            {
                // Each extra character counts as one change and only the shared prefix is
                // compared. For example, "ABC" against "ABXD" gives 1 for length plus 1 mismatch,
                // which is 2.
                changeCount += Math.Abs(filledValue.Length - dictValue.Length);
                if (filledValue.Length < dictValue.Length)
                {
                    for (int i = 0; i < filledValue.Length; i++)
                    {
                        if (filledValueChars[i] != dictValueChars[i])
                            changeCount++;
                    }
                }
                else
                {
                    for (int i = 0; i < dictValue.Length; i++)
                    {
                        if (filledValueChars[i] != dictValueChars[i])
                            changeCount++;
                    }
                }
            }

            // The bound is inclusive, so a limit of 0 accepts only identical strings.
            if (changeCount > numberOfChars)
                return filledValue;

            return dictValue;
        }

        //Změena - na "k" silnítka / vlnovky obecně
        //Odstranění  tabulátoru
        //Více mezer za sebou / na konci a na začátku stringu
        public static string GeneralModification(string value)
        {
            // Semicolons become commas so that the trailing-comma trim removes them as well.
            value = value.Replace(";", ",");   //tohle a nasledujici dva radky proto, ze v null poli se vraci jen strednik a tim se omylem trigeruje revalidace
            // Spaces around hyphens are removed before runs of whitespace are collapsed, so "A -
            // B" becomes "A-B".
            var regex = new Regex("\\s*-\\s*", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "-");

            regex = new Regex("\\s+", RegexOptions.IgnoreCase);
            value = regex.Replace(value, " ");

            // Strips leading spaces and hyphens, and trailing spaces, hyphens and commas. For
            // example, " -abc-, " becomes "abc".
            regex = new Regex("^[\\s-]*|[\\s-,]*$", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "");

            return value;
        }


        /// <summary>
        /// Alfanum fields - NázevFirmy,Jméno, Příjmení, MístoNarození, 
        /// MateřskéPříjmení, Město 
        /// 1. Odstranit nepovolené ("„“‘_\\!@\#\$\%\^\&\§\:\?\<\>\+\[\]\{\}\~\|")
        /// 2. Odstranit před  tečkou mezera
        /// 3. Více jak jednu mezeru odstranit  ^\s+ à \s
        /// 4. Za ( jako první znak odstranit mezera  \(/s+ à \(
        /// 5.Před ) jako poslední znak odstranit mezera  /s+\) à \)
        /// 6. Před a za – Jméno, Příjmení, MístoNarození, MateřskéPříjmení, Město
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ModifyAlfanumFieldValues(string value)
        {
            var regex = new Regex("[\\„\\“\\‘_\\\\!@\\#\\$\\%\\^\\&\\§\\:\\?\\<\\>\\+\\[\\]\\{\\}\\~\\|]+", RegexOptions.IgnoreCase); //remove restricted chars
            // Restricted characters become a space rather than being dropped, so words stay apart;
            // the whitespace collapse further down then merges the extra spaces.
            value = regex.Replace(value, " ");

            value = value.Replace(";", ",");

            regex = new Regex("\\s*\\.", RegexOptions.IgnoreCase);       // remove whitespace before dot
            value = regex.Replace(value, ".");

            regex = new Regex("\\s+", RegexOptions.IgnoreCase);
            value = regex.Replace(value, " ");

            regex = new Regex("\\(\\s+", RegexOptions.IgnoreCase);   //jsou v tom i zavorky v pripade cisla smlouvy
            value = regex.Replace(value, "(");

            regex = new Regex("\\s+\\)", RegexOptions.IgnoreCase);
            value = regex.Replace(value, ")");

            regex = new Regex("\\s*-\\s*", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "-");

            regex = new Regex("^[\\s-]*|[\\s-,]*$", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "");

            return value;
        }

        /// <summary>
        /// Num Fields – CísloOP, TelRC, KLForm_Var1, KLForm_Var3 a FRFFormRR
        /// Odstranit  pomlčku před číslicemi v hodnotách čísel
        /// Odstranit nulu na začátku čísel
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ModifyNumFieldValues(string value)
        {
            value = GeneralModification(value);

            // Removes a hyphen or dash run that comes before a digit anywhere in the value, so
            // "12-34" becomes "1234".
            var regex = new Regex("[-–]+(\\d)", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "$1");

            // Keeps the last digit, so "000" becomes "0", and a value that starts with zeros
            // followed by a non-digit is left unchanged.
            regex = new Regex("^0+(\\d)", RegexOptions.IgnoreCase);
            value = regex.Replace(value, "$1");

            return value;
        }
    }
}
