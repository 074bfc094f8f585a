/*
 * Converts a Roman numeral to its decimal value as a string with a greedy left-to-right scan. At
 * each position a two-letter subtractive pair (CM, CD, XC, XL, IX, IV) is tried first, and
 * otherwise a single letter. The letters are summed without checking their order, so "VX" gives 15
 * and "IIII" gives 4. jeRimskaCislice only checks that every character is a Roman letter, in
 * either case.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CALLAREL.eFlow.ValidationUtility
{
   /// <summary>
   /// Trida pro prevod rimskych cislic na arabske cislo
   /// </summary>
   internal static class RimskeCislice
   {
      static Dictionary<string, int> preferedRimske;
      static Dictionary<string, int> standardRimske;
      static Regex regex;
      static RimskeCislice()
      {
         preferedRimske = new Dictionary<string, int>();
         standardRimske = new Dictionary<string, int>();
         // Checks characters only, not order or repetition.
         regex = new Regex("^[IVXLCDM]*$", RegexOptions.IgnoreCase);

         // Rimske cislice zapisovane dvema pismeny
         preferedRimske.Add("CM", 900);
         preferedRimske.Add("CD", 400);

         preferedRimske.Add("XC", 90);
         preferedRimske.Add("XL", 40);

         preferedRimske.Add("IX", 9);
         preferedRimske.Add("IV", 4);


         // Rimske cislice a odpovídající
         standardRimske.Add("I", 1);
         standardRimske.Add("V", 5);
         standardRimske.Add("X", 10);
         standardRimske.Add("L", 50);
         standardRimske.Add("C", 100);
         standardRimske.Add("D", 500);
         standardRimske.Add("M", 1000);
      }

      /// <summary>
      /// Funkce slouží k prevodu rimskych cislic na arabske cislice
      /// </summary>
      /// <param name="hodnota"></param>
      /// <returns></returns>
      public static string prevodRimskeCislice(string hodnota)
      {
         int result = 0;

         // Uppercasing lets lowercase input match the uppercase table keys.
         hodnota = hodnota.ToUpper();
         while (hodnota.Length > 0)
         {
            bool nebyloPreferovano = false;
            if (hodnota.Length >= 2)
            {

               // "MCMXCIV" scans as M 1000, CM 900, XC 90, IV 4, giving 1994.
               string pom2 = hodnota.Substring(0, 2);
               if (preferedRimske.ContainsKey(pom2))
               {
                  result += preferedRimske[pom2];
                  hodnota = hodnota.Substring(2);
               }
               else
                  nebyloPreferovano = true;
            }
            else
               nebyloPreferovano = true;

            if (nebyloPreferovano)
            {
               string pom = hodnota.Substring(0, 1);
               // Any character that is not a Roman letter throws and ends the conversion.
               if (!standardRimske.ContainsKey(pom)) throw new Exception("toto římské číslo neexistuje");
               result += standardRimske[pom];
               hodnota = hodnota.Substring(1);
            }
         }

         return result.ToString();
      }

      public static bool jeRimskaCislice(string hodnota)
      {
         return regex.IsMatch(hodnota);
      }
   }
}
