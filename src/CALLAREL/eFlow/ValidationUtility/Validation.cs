/*
 * Field validators for data-entry forms: each returns an empty string when the value passes and an
 * error message otherwise, and the WithReturnCode variants also return a numeric code where 0
 * means success. Dictionary checks read the dictionary name and MinOccurrences for a field through
 * DefConfig, so DefConfig.Initialize must have run for the form type. They then call
 * DictionaryDatabase, replacing the ref value with a suggested word on failure. OMR checks look up
 * allowed values per field in OmrDictionary, a static cache filled from the database. The rest are
 * checksum and format checks for Modulo 11 numbers, IČO, IDOB, barcodes, emails, dates and address
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Text;

namespace CALLAREL.eFlow.ValidationUtility
{
  /// <summary>
  /// Process-wide cache mapping field or dictionary names to allowed OMR values, shared by every
  /// OMR validator below.
  /// </summary>
  internal static class OmrDictionary
  {
    private static Dictionary<string, int[]> _omrDictionary = new Dictionary<string, int[]>();

    public static void SetDictionaryData(ISCSConfigConstants constants)
    {
        // Loads only while the cache is empty, so the database is queried on first use; if it
        // returns no entries, each later call queries again.
        if (_omrDictionary.Count == 0)
            _omrDictionary = DictionaryDatabase.GetDictDataOmr(constants);
    }

    public static int Count()
    {
        return _omrDictionary.Count;
    }

    public static bool ContainsKey(string key)
    {
        return _omrDictionary.ContainsKey(key);
    }

    /// <summary>
    /// Unlike ContainsKey, a missing key throws instead of returning null.
    /// </summary>
    public static int[] GetFieldDictionary(string key)
    {
        if (_omrDictionary.ContainsKey(key))
            return _omrDictionary[key];
        else
            throw new Exception("Nenalezen slovník pro OMR " + key);
    }
  }

  public class Validation
  {
    /// <summary>
    /// Weights for barcode positions 0 to 6 in ValidateBarcode.
    /// </summary>
    public static int[] barcodeVeights = new int[] { 3, 4, 5, 6, 7, 8, 9 };

        #region global validation

    /// <summary>
    /// kontroluje cislo podle modulu 11
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static bool ValidateModulo11(string value)
    {
        // Null or empty counts as valid, so a blank field passes.
        if (string.IsNullOrEmpty(value))
            return true;

        if (value.Length < 1)
            return false;

        long cislo = 0;

        // All characters but the last must parse as a long; a one-character value leaves an empty
        // prefix, which fails.
        if (!long.TryParse(value.Substring(0, value.Length - 1), out cislo))
            return false;

        // A last character that is not a digit fails the check.
        int poslednicislice;
        if (!int.TryParse(value.Substring(value.Length - 1, 1), out poslednicislice))
            return false;
        // The prefix is taken modulo 11, then modulo 10, so remainder 10 expects check digit 0.
        // For 1232: 123 % 11 = 2, and the last digit is 2, so it is valid.
        int vysledek = (int) ((cislo % 11) % 10);

        return vysledek == poslednicislice;
    }

    /// <summary>
    /// overuje shodu IČ na checksum
    /// </summary>
    /// <param name="Value">IČ jako string</param>
    /// <returns>vraci blank je-li vstup OK nebo zprávu s chybou.</returns>
    public static string isICOValid(string Value)
    {
      string ICO = Value;
      if (ICO.Length != 8)
      {
        return "Neplatné IČO, Hodnota musí mít 8 číslic.";
      }
      int dummy;
      // int.TryParse also accepts a leading sign, as in -1234567; short.Parse on the sign then
      // throws and the catch returns the generic error.
      if (!int.TryParse(ICO, out dummy))
      {
        return "Chybna: IČO může obsahovat pouze číslice.";
      }
      else
      {
        int ckontrolni = 0;
        int cicislicSoucet = 0;
        try
        {
          // Digits 0 to 6 are weighted 8 down to 2. For 25596641: 16+35+30+45+24+18+8 = 176, and
          // 176 % 11 = 0, so the check digit must be 1, which it is.
          for (int h = 8; h > 1; h--)
          {
            cicislicSoucet += (h * short.Parse(ICO[8 - h].ToString()));
          }
          int RemainderDeleniMod11 = cicislicSoucet % 11;
          // Remainder 0 or 10 expects 1, remainder 1 expects 0, and any other r expects 11 − r, so
          // r = 3 gives 8.
          switch (RemainderDeleniMod11)
          {
            case 0:
              ckontrolni = 1;
              break;
            case 10:
              ckontrolni = 1;
              break;
            case 1:
              ckontrolni = 0;
              break;
            default:
              ckontrolni = (11 - RemainderDeleniMod11);
              break;
          }
          if (short.Parse(ICO[7].ToString()) != ckontrolni)
          {
            return "Chyba kontrolní číslice. Neplatné IČO.";
          }
          return string.Empty;
        }
        catch
        {
          return "Chyba při validaci IČO.";
        }
      }
    }

    /// <summary>
    /// vraci blank pokud je validni, jinak zpravu o chybe
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string isEmailValid(string fieldValue)
    {
      // Drops the code and keeps only the message.
      return isEmailValidWithReturnCode(fieldValue).Value;
    }

    /// <summary>
    /// Code 0 means valid; codes 1 to 5 follow the checks in order, and the first failing check
    /// decides.
    /// </summary>
    public static KeyValuePair<int, string> isEmailValidWithReturnCode(string fieldValue)
    {
      if (string.IsNullOrEmpty(fieldValue))
      {
        return new KeyValuePair<int, string>(1, "Prázdná emailová adresa.");
      }
      if (!fieldValue.Contains("@"))
        return new KeyValuePair<int, string>(2, "Neplatná emailová adresa.");
      // Rejects an address whose last @ is its first character.
      if (!(fieldValue.LastIndexOf('@') > 0))
        return new KeyValuePair<int, string>(3, "Chybí identifikace uživatele.");
      // At least 5 characters also keeps the index Length − 5 below in range.
      if (fieldValue.Length < 5)
        return new KeyValuePair<int, string>(4, "Emailová adresa je příliš krátká.");
      if (fieldValue[fieldValue.Length - 3] == '.' 
        || fieldValue[fieldValue.Length - 4] == '.' 
        || fieldValue[fieldValue.Length - 5] == '.')
      {
        return new KeyValuePair<int, string>(0, string.Empty);
      }
      else
      {
        return new KeyValuePair<int, string>(5, "Nevalidní doména u emailové adresy, zkontrolujte tečku.");
      }
    }
    public static string isDomainValid(string fieldValue)
    {
      // Trimmed first, so surrounding spaces neither count toward the length nor push the dot out
      // of position.
      fieldValue = fieldValue.Trim();
      if (string.IsNullOrEmpty(fieldValue))
      {
        return "Prázdná doménová adresa.";
      }
      // Five or more characters keeps the Length − 5 index in range; the dot rule is the same as
      // in isEmailValidWithReturnCode.
      if (!(fieldValue.Length > 4))
        return "Doménová adresa je příliš krátká.";
      if (fieldValue[fieldValue.Length - 3] == '.'
        || fieldValue[fieldValue.Length - 4] == '.'
        || fieldValue[fieldValue.Length - 5] == '.')
      {
        return string.Empty;
      }
      else
      {
        return "Nevalidní adresa domény, zkontrolujte tečku.";
      }
    }

    /// <summary>
    /// validace datumu
    /// </summary>
    /// <param name="date"></param>
    /// <returns></returns>
    public static string isDateValid(string date)
    {
      // No range limits, only the format check.
      return isDateValid(date, DateTime.MinValue, DateTime.MaxValue);
    }

    public static string isDateValid(string date, DateTime dateFrom, DateTime dateTo)
    {
      // Fixed format d.M.yyyy; the code is dropped.
      return isDateValidWithReturnCode(date, dateFrom, dateTo, "d.M.yyyy").Value;
    }

    public static KeyValuePair<int, string> isDateValidWithReturnCode(string date, DateTime dateFrom, DateTime dateTo, string dateFormat)
    {
      DateTime dt;
      // Exact parse with the current culture's format info; any other layout gives code 1.
      if (!(DateTime.TryParseExact(date, dateFormat, System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out dt)))
      {
        return new KeyValuePair<int, string>(1, "Neplatné datum.");
      }
      else if (!(dt >= dateFrom && dt <= dateTo))
      {
        return new KeyValuePair<int, string>(2, "Datum není v platném rozsahu.");
      }
      return new KeyValuePair<int, string>(0, string.Empty);
    }

    /// <summary>
    /// validace cisla
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static string isNumberValid(string number, int numberFrom, int numberTo)
    {
      int hodnota;
      // Non-integers, including values outside the int range, get the first message; both bounds
      // are inclusive.
      if (!int.TryParse(number, out hodnota))
      {
        return "Obsahuje neplatnou číslici.";
      }
      if (hodnota < numberFrom || hodnota > numberTo)
      {
        return "Číslo není v platném rozsahu " + numberFrom + " až " + numberTo;
      }
      return string.Empty;
    }

    public static string isMonthYearValid(string monthYear, char separator, int yearFrom, int yearTo)
    {
      // Needs exactly one separator: 3.15 splits into month 3 and year 15, while 3.1.15 or 315
      // give the format message.
      var result=monthYear.Split(new char[] {separator});
      if (result.Length!=2) 
        return "Špatný formát pole 'měsíc" + separator + "rok'.";
      
      var monthResult = isNumberValid(result[0], 1, 12);

      // The month is checked first and its message returned as is, so a bad month hides a bad
      // year.
      if (monthResult!="") 
        return monthResult;

      return isNumberValid(result[1], yearFrom, yearTo);
    }

    public static string isMonthYearValid(string monthYear, int yearFrom, int yearTo)
    {
        return isMonthYearValid(monthYear, '.', yearFrom, yearTo);
    }

    /// <summary>
    /// Univerzalni validace podle slovniku definovanem v def configu
    /// </summary>
    /// <param name="formType"></param>
    /// <param name="fieldName"></param>
    /// <param name="constants"></param>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateUniversalDictionaryFromDef(string formType, string fieldName, ISCSConfigConstants constants, ref string fieldValue)
    {
      // Null when DefConfig has no reader for the form type, which leads to the message below.
      string dicName = DefConfig.GetConfigValue(formType, "DictionaryName", fieldName);

      if (dicName == null || dicName == string.Empty)
        return "Hodnota pro název slovníku (DictionaryName) z Def configu není platná pro přiřazení slovníku";

      // Validate may rewrite fieldValue through ref. On failure the value is replaced by the
      // closest dictionary word while the error is still returned, so the caller gets both.
      bool valid = DictionaryDatabase.Validate(dicName, constants, ref fieldValue);
      if (!valid)
      {
        fieldValue = DictionaryDatabase.GetSimilarWord(dicName, fieldValue, constants);
        return "Tato hodnota není ve slovníku.";
      }
      return "";
    }

    /// <summary>
    /// Univerzalni validace podle slovniku definovanem v def configu
    /// pro vice hodnot v jednom poli, oddelenych mezerou nebo carkou;
    /// kazda hodnota se validuje zvlast
    /// </summary>
    /// <param name="formType"></param>
    /// <param name="fieldName"></param>
    /// <param name="constants"></param>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateUniversalDictionaryFromDefMoreValuesCondition(string formType, string fieldName, ISCSConfigConstants constants, bool splitOnSpace, ref string fieldValue)
    {
      string dicName = DefConfig.GetConfigValue(formType, "DictionaryName", fieldName);

      if (dicName == null || dicName == string.Empty)
        return "Hodnota pro název slovníku (DictionaryName) z Def configu není platná pro přiřazení slovníku";


      // Defaults to 10 when MinOccurrences is missing; a non-numeric setting makes TryParse store
      // 0 in minocc.
      int minocc = 10;

      string defminocc = DefConfig.GetConfigValue(formType, "MinOccurrences", fieldName);

      if (defminocc != null && defminocc != string.Empty)
      {
        int.TryParse(defminocc, out minocc);
      }

      string[] fieldValues;

      ///carky se nahradi mezerou, vice mezer se sloučí do jedne
      if (splitOnSpace)
      {
        // Commas become spaces and whitespace runs collapse, so "A,  B" yields A and B. Leading or
        // trailing whitespace still leaves an empty first or last element, which is validated too.
        fieldValue = fieldValue.Replace(",", " ");
        Regex rg = new Regex(@"\s+", RegexOptions.IgnoreCase);
        fieldValue =  rg.Replace(fieldValue, " ");


        ///rozdeli retezec na dilci cast podle mezery
        fieldValues = fieldValue.Split(' ');
      }
      else
      {
        ///rozdeli retezec podle carky
        fieldValues = fieldValue.Split(',');
      }
      // With a single element, the else branch checks the whole untrimmed value.
      if (fieldValues.Length > 1)
      {
        bool valid = true;
        ///pozice prvni chybne hodnoty
        int count = 0;
        // Stops at the first failure; count holds its 1-based position, so a failing second value
        // gives a message starting "2.".
        for (int x = 0; x < fieldValues.Length; x++)
        {
          ///odstrani prebytecne mezery
          fieldValues[x] = fieldValues[x].Trim();
          ///validuje aktualni hodnotu 
          valid = DictionaryDatabase.ValidateCondition(dicName, constants, minocc, ref fieldValues[x]);

          ///pokud validace nevysla, hodnota se nahradi podobnym slovem ze slovniku
          ///a ulozi se pozice chybne hodnoty
          if (!valid)
          {
            fieldValues[x] = DictionaryDatabase.GetSimilarWordDiacriticsCondition(dicName, fieldValues[x], minocc, constants);
            count = x + 1;
            break;
          }
        }

        /// hodnoty se spoji zpet carkou a vrati se hlaska s pozici chybne hodnoty
        if (!valid)
        {
          // The array is written back only on failure, joined by commas even after a space split,
          // so A B C with B failing becomes A,suggestion,C. On success fieldValue keeps the
          // normalised text and per-element ref changes are dropped.
          fieldValue = string.Join(",", fieldValues);
          return count + ". hodnota není ve slovníku";
        }

      }
      else
      {
        ///validace jedine hodnoty
        bool valid = DictionaryDatabase.ValidateCondition(dicName, constants, minocc, ref fieldValue);

        if (!valid)
        {
          fieldValue = DictionaryDatabase.GetSimilarWordDiacriticsCondition(dicName, fieldValue, minocc, constants);
          return "Tato hodnota není ve slovníku.";
        }
      }


      return "";
    }

    /// <summary>
    /// Univerzalni validace podle slovniku definovanem v def configu;
    /// pro typ DIACRITICS se pri neuspechu hodnota nahradi podobnym slovem ze slovniku
    /// </summary>
    /// <param name="formType"></param>
    /// <param name="fieldName"></param>
    /// <param name="constants"></param>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateUniversalDictionaryFromDefCondition(string formType, string fieldName, ISCSConfigConstants constants, DictionaryValidationType type, ref string fieldValue)
    {
      // Same lookups as above; type only decides whether a failing value is replaced by a
      // suggestion.
      string dicName = DefConfig.GetConfigValue(formType, "DictionaryName", fieldName);

      if (dicName == null || dicName == string.Empty)
        return "Hodnota pro název slovníku (DictionaryName) z Def configu není platná pro přiřazení slovníku";


      int minocc = 10;
      string defminocc = DefConfig.GetConfigValue(formType, "MinOccurrences", fieldName);

      if (defminocc != null && defminocc != string.Empty)
      {
        int.TryParse(defminocc, out minocc);
      }

      bool valid = DictionaryDatabase.ValidateCondition(dicName, constants, minocc, ref fieldValue);

      if (!valid)
      {
        if (type == DictionaryValidationType.DIACRITICS)
          fieldValue = DictionaryDatabase.GetSimilarWordDiacriticsCondition(dicName, fieldValue, minocc, constants);

        return "Tato hodnota není ve slovníku.";
      }
      return "";
    }

    /// <summary>
    /// OMR validace
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string ValidateOmr(string fieldName, ref string fieldValue, ISCSConfigConstants constants, bool validateZero)
    {
      OmrDictionary.SetDictionaryData(constants);

      int[] dictValues;

      if (OmrDictionary.ContainsKey(fieldName))
      {
        dictValues = OmrDictionary.GetFieldDictionary(fieldName);
      }
      else
      {
        return "Kontaktujte administrátora. Field: " + fieldName + " není obsažen ve slovníku pro převod OMR polí.";
      }


      int hodnota;
     
      // A non-numeric entry such as "1 + 4" is replaced with the sum of its numeric parts, 5, and
      // the error is still returned.
      if (!int.TryParse(fieldValue, out hodnota))
      {
        fieldValue=AddingSeparateValues(fieldValue).ToString();
        return "Hodnotu nelze převést na číslo.";
      }

      // Only this overload rejects 0; with no bits set, 0 would otherwise pass the loop.
      if (validateZero && hodnota == 0)
        return "Hodnota '0' není platná hodnota.";

      // Binary digits are reversed so index i is the bit worth 2^i.
      string binarniRetezec = Convert.ToString(hodnota, 2);
      char[] znaky = binarniRetezec.ToCharArray();
      Array.Reverse(znaky);

      // Treats the last dictionary entry as the largest mark: with 1, 2, 4, 8 the limit is 16, so
      // 15 is allowed and 16 is not.
      int maxMozna = dictValues[dictValues.Length - 1] * 2;

      if (hodnota >= maxMozna) {
        return "Hodnota překročila maximum.";
      }

      // Each set bit must be a listed value: with 1, 2, 8 the entry 5 (bits 1 and 4) fails on 4.
      for (int i = 0; i < znaky.Length; i++)
      {
        if (znaky[i] == '1')
        {
          int x = (int)Math.Pow(2, i);

          if (Array.IndexOf(dictValues, x) == -1) {
              return "Neplatná hodnota, zkontolujte správnost součtu."; 
          }
        }
      }

      return "";
    }

    /// <summary>
    /// Same steps as the overload above without the zero check, so 0 passes.
    /// </summary>
    public static string ValidateOmr(string fieldName, ref string fieldValue, ISCSConfigConstants constants)
    {
        OmrDictionary.SetDictionaryData(constants);

        int[] dictValues;

        if (OmrDictionary.ContainsKey(fieldName))
        {
            dictValues = OmrDictionary.GetFieldDictionary(fieldName);
        }
        else
        {
            return "Kontaktujte administrátora. Field: " + fieldName + " není obsažen ve slovníku pro převod OMR polí.";
        }


        int hodnota;

        if (!int.TryParse(fieldValue, out hodnota))
        {
            fieldValue = AddingSeparateValues(fieldValue).ToString();
            return "Hodnotu nelze převést na číslo.";
        }

        string binarniRetezec = Convert.ToString(hodnota, 2);
        char[] znaky = binarniRetezec.ToCharArray();
        Array.Reverse(znaky);

        int maxMozna = dictValues[dictValues.Length - 1] * 2;

        if (hodnota >= maxMozna)
        {
            return "Hodnota překročila maximum.";
        }

        for (int i = 0; i < znaky.Length; i++)
        {
            if (znaky[i] == '1')
            {
                int x = (int)Math.Pow(2, i);

                if (Array.IndexOf(dictValues, x) == -1)
                {
                    return "Neplatná hodnota, zkontolujte správnost součtu.";
                }
            }
        }

        return "";
    }

        /// <summary>
        /// Overi, ze kazda hodnota (oddelena mezerou, carkou nebo strednikem) je obsazena v OMR slovniku pole.
        /// Samotna hodnota 0 je platna.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
    public static string ValidateOmrByDictionary(string formType, string fieldName, string fieldValue, ISCSConfigConstants constants)
    {
        // Unlike ValidateOmr, the entry is a list of marked values rather than their sum.
        OmrDictionary.SetDictionaryData(constants);

        int[] dictValues;

        if (OmrDictionary.ContainsKey(fieldName))
        {
            dictValues = OmrDictionary.GetFieldDictionary(fieldName);
        }
        else
        {
            // A field without its own entry may name a shared dictionary in the OmrDictionary
            // column. No setting means no check, while a named but unknown dictionary throws from
            // GetFieldDictionary.
            string dicName = DefConfig.GetConfigValue(formType, "OmrDictionary", fieldName);

            if (dicName == null)
            {
                return "";
            }

            dictValues = OmrDictionary.GetFieldDictionary(dicName);
        }

        // An empty dictionary accepts any input.
        if (dictValues.Length == 0)
            return "";

        // Empty or separator-only input gives no tokens, so the loops find nothing and the method
        // returns blank.
        string[] enteredValues = fieldValue.Split(new char[]{' ', ',', ';'}, StringSplitOptions.RemoveEmptyEntries);
        int[] enteredValuesInt = new int[enteredValues.Length];
        int y;

        for (int x = 0; x < enteredValues.Length; x++)
        {
            // Non-numeric tokens become -1, so they fail the lookup below unless the dictionary
            // lists -1.
            if (Int32.TryParse(enteredValues[x], out y))
                enteredValuesInt[x] = y;
            else
                enteredValuesInt[x] = -1;
        }

        // A lone 0 is allowed even when 0 is not listed; a 0 among other values is not exempt.
        if (enteredValuesInt.Length == 1 && enteredValuesInt[0] == 0)
            return "";

        for (int x = 0; x < enteredValuesInt.Length; x++)
        {
            if (Array.IndexOf(dictValues, enteredValuesInt[x]) == -1)
            {
                return "Neplatná hodnota, zkontolujte správnost součtu.";
            }
        }

        return "";

    }


    /// <summary>
    /// Sums every integer token split on spaces, plus signs and commas, so "1 + 4, 8" gives 13.
    /// Other tokens are skipped, and input with no numbers gives 0.
    /// </summary>
    private static int AddingSeparateValues(string hodnota)
    {
      string[] preklad = hodnota.Split(new char[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries);

      int cislo = 0;
      int vysledek = 0;

      foreach (string s in preklad)
      {
        if (Int32.TryParse(s, out cislo))
          vysledek += cislo;
      }

      return vysledek;
    }

    /// <summary>
    /// Overi že v arraye hodnot jsou zadne duplikovane hodnoty
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string CheckOmrArray(ref string fieldValue)
    {
      // Sorts the tokens as strings, so "10" precedes "2", and rewrites fieldValue space-separated
      // even when duplicates are found.
      string[] arr=fieldValue.Split(new char[] { ' ',',', ';' }, StringSplitOptions.RemoveEmptyEntries);
      Array.Sort(arr);
      fieldValue = string.Join(" ",arr);

      for (int x = 1; x < arr.Length; x++)
      {
        // Equal neighbours after sorting mean a duplicate; the match is textual, so 01 and 1
        // differ.
        if (arr[x] == arr[x - 1])
          return "Pole obsahuje více stejných hodnot";
      }
      return "";
    }

    /// <summary>
    /// Prevede numerickou cast kodu (8 cislic od pozice 7) do soustavy o zakladu 36,
    /// tj. prevod numericke casti na alfanumerickou cast.
    /// </summary>
    /// <param name="hodnota"></param>
    /// <returns></returns>
    public static string BarCodeConvert(String hodnota)
    {
      // Shorter or non-digit input is returned unchanged.
      if (hodnota.Length < 16)
        return hodnota;

      const string alph = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
      Regex isNumber = new Regex("^\\d*$");

      int i;

      if(isNumber.IsMatch(hodnota)==false)
        return hodnota;

      // Digits 7 to 14 are read as one integer; digit 15 is kept as the last character and
      // anything after it is dropped.
      string numericValue = hodnota.Substring(7, 8);

      i = Convert.ToInt32(numericValue);

      var sb = new StringBuilder();

      // Base-36 digits are built from the right: 35 gives Z, 36 gives 10, and 0 leaves the builder
      // empty.
      while (i != 0)
      {
        int remainder = i % 36;
        sb.Insert(0, alph[remainder]);
        i /= 36;
      }

        // Padding gives at least five characters, so 36 becomes 00010. Values of 36^5 = 60,466,176
        // or more give six, because PadLeft never truncates.
        return String.Format("{0}{1}{2}", hodnota.Substring(0, 7), sb.ToString().PadLeft(5, '0'), hodnota.Substring(15, 1));
    }

    /// <summary>
    /// vraci blank pokud je validni, jinak hlavicku chybove hlasky
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateBarcode(string fieldValue)
    {
      // Only 8-character values are checked.
      if (fieldValue.Length != 8)
      {
        return "Neplatná délka čárového kódu.";
      }

      // Checked separately because all zeros has sum 0 and check digit 0, so the checksum alone
      // would accept it.
      if (fieldValue == "00000000")
      {
        return "Neplatná hodnota pro čárový kód.";
      }

      Regex rg = new Regex("^[0-9a-f]*$", RegexOptions.IgnoreCase);
      if (!rg.IsMatch(fieldValue))
      {
        return "Zadaná hodnota obsahuje neplatné znaky.";
      }

      //vazeny kontrolni soucet prvnich 7 znaku modulo 16 musi odpovidat poslednimu znaku
      int kontrolniSoucet = 0;

      // Weights 3 to 9 apply to the first seven hex digits. For 10000003: 1 × 3 = 3, 3 % 16 = 3,
      // and the last digit is 3, so it is valid. For A000000E: 10 × 3 = 30, 30 % 16 = 14, which is
      // E.
      for (int x = 0; x < 7; x++)
      {
        int a = Convert.ToInt32(fieldValue[x].ToString(), 16);
        kontrolniSoucet += (barcodeVeights[x] * a);
      }

      int mod16 = kontrolniSoucet % 16;

      // Formats as one uppercase hex digit and the last character is uppercased, so lowercase
      // input passes.
      string test = String.Format("{0:X}", mod16);

      if (test != fieldValue.Substring(7, 1).ToUpper())
      {
        return "Neplatná hodnota pro čárový kód.";
      }

      return "";
    }

        #endregion

    public static string ValidateIDOB(string fieldValue)
    {
      // Ten digits starting with 1.
      Regex rg = new Regex(@"^1\d{9}$");
      if (!rg.IsMatch(fieldValue))
        return "Neplatný IDOB, neodpovídá formát";

      long cij = 0;
      if (!long.TryParse(fieldValue, out cij))
      {
        return "Neplatný IDOB, hodnota musí být číselná.";
      }
      else
      {
        // The leading 1 means the round trip through long keeps all ten digits, so indexes 0 to 9
        // stay valid.
        String lcij = cij.ToString();

        int ckontrolni = 0;
        int cicislicSoucet = 0;
        int constcij = 0;

        // Digits 0 to 8 are weighted 10 down to 2. 1000000001 sums to 10, remainder 10, so check
        // digit 1 is required and present.
        for (int h = 1; h <= 9; h++)
        {
          constcij = int.Parse(lcij[h - 1].ToString());
          cicislicSoucet += (constcij * (11 - h));
        }

        int inCD = int.Parse(lcij[9].ToString());
        int RemainderDeleniMod11 = cicislicSoucet % 11;
        // Same remainder mapping as isICOValid: 0 or 10 expects 1, 1 expects 0, otherwise 11 minus
        // the remainder.
        if (RemainderDeleniMod11 == 0 || RemainderDeleniMod11 == 10)
        {
          if (inCD != 1)
            return "Neplatný IDOB, nesouhlasí modulo.";
        }
        else if (RemainderDeleniMod11 == 1)
        {
          if (inCD != 0)
            return "Neplatný IDOB, nesouhlasí modulo.";
        }
        else
        {
          ckontrolni = (11 - RemainderDeleniMod11);

          if (ckontrolni != inCD)
            return "Neplatný IDOB, nesouhlasí modulo.";
        }
        return "";
      }
    }

        #region pomocne overeni

    /// <summary>
    /// overi cislo bytu
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateFlatNumber(string fieldValue)
    {
      int cisloBytu = 0;

      // Surrounding spaces are ignored.
      if (!int.TryParse(fieldValue.Trim(), out cisloBytu))
      {
        return "Zadaná hodnota nelze převést na číslo.";
      }


      // Valid numbers are 1 to 999 and 3001 to 6999 except 4000, 5000 and 6000. So 3500 passes,
      // while 0, 2000 and 7000 fail.
      if ((cisloBytu <= 0 || cisloBytu > 999) &&
          (cisloBytu <= 3000 || cisloBytu >= 7000 || cisloBytu == 4000 || cisloBytu == 5000 || cisloBytu == 6000)
        )
      {
        return "Zadaná hodnota nemá platný rozsah.";
      }

      return "";
    }

    /// <summary>
    /// overi cislo domu
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateBuildingNumber(string fieldValue)
    {
      // Exactly six digits with a first digit of 1 to 5: 123456 passes, while 623456 and 12345
      // fail.
      Regex rg = new Regex("^[1-5][0-9]{5}$");
      if (!rg.IsMatch(fieldValue))
        return "Nesouhlasí formát čísla domu.";

      return "";
    }

    /// <summary>
    /// overi cislo orientacni 
    /// </summary>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    public static string ValidateBuildNumberOnStreet(string fieldValue)
    {
      // One to three digits without a leading zero, then an optional letter in either case: 7, 12a
      // and 999B pass, while 012 and 1ab fail.
      Regex rg = new Regex(@"^[1-9][0-9]{0,2}[a-z]?$", RegexOptions.IgnoreCase);
      if (!rg.IsMatch(fieldValue))
        return "Číslo orientační nemá správný formát.";

      return "";
    }

    #endregion
  }
}
