/*
 * Field validation hooks: each public method reads a field's contents and reports through its ref
 * result int. "Check" methods store their error text as the InvalidMessage parameter of the
 * field's first linked rule and return 0 for valid or 1 for invalid. "SoftCheck" methods instead
 * put the text in eFLOW.CheckProvider.ErrorMessage and pass their raw result (0, 1 or 2) through
 * CheckProvider.SoftCheck, which gives the final value. Most SoftCheck methods clear
 * whitespace-only contents and return without checking, leaving the incoming result untouched.
 * Private helpers compute bank-account and contract-number checksums and compare a contract number
 * with the first page of its form. The GetPC/GetNC pairs add 60 to a score depending on a SQL
 * dictionary lookup.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Text.RegularExpressions; 
using System.Collections.Generic;
using TiS.Core.eFlowAPI;
using TiS.Core.eFlowAPI.Events;
using CALLAREL.eFlow.ValidationUtility;
using System.Data.SqlClient;

namespace CALLAREL.eFlow.Alvenix
{
    /// <summary>
    /// Common validation functions
    /// </summary>
    public class ValidationFunctions : VFunctionAdapter
    {

       #region CONSTs and READONLYs
        /// <summary>
        /// Generic error text the catch blocks use instead of the exception's own message.
        /// </summary>
        private const string dosloKChybe = @"Při validaci došlo k chybě.";
       #endregion
        /// <summary>
        /// Kontrola cisla uctu
        /// </summary>
        /// <param name="cisloUctu">Cislo Uctu</param>
        private string CheckBank(string cisloUctu)
        {
            // Returns an empty string for a valid or skipped number and an error text otherwise.
            // The checks throw, and the catch turns each thrown message into the return value.
            try
            {
                #region NO EMPTY
                // Null, empty or question-mark-containing input is not checked and counts as
                // valid.
                if (string.IsNullOrEmpty(cisloUctu) || cisloUctu.Contains("?"))
                    return string.Empty;
                #endregion

                #region REGEX
                if (!Regex.IsMatch(cisloUctu, "^\\d+$"))
                    throw new Exception("Číslo účtu obsahuje nenumerický znak.");
                #endregion

                #region CALC MODULO
                int maximum = 0;
                // Weights are applied from the leftmost digit. Once all ten are used, the
                // enumerator is reset so the sequence repeats for longer numbers.
                IEnumerator lastEnum =
                new int[] { 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 }.GetEnumerator();

                for (int i = 0; i < cisloUctu.Length; i++)
                {
                    int c;
                    // MoveNext returns false after the tenth weight. Reset followed by MoveNext
                    // puts Current back on the first weight, 6.
                    if (lastEnum.MoveNext() == false)
                    {
                        lastEnum.Reset();
                        lastEnum.MoveNext();
                    }
                    c = (int)lastEnum.Current;
                    // Example: "000019" gives 0*6+0*3+0*7+0*9+1*10+9*5 = 55, which is divisible by
                    // 11, so it passes.
                    maximum += c * int.Parse(cisloUctu[i].ToString());
                }
                // A sum of zero happens only when every digit is 0. Such a number passes only if
                // it has exactly six digits, so "000000" is accepted and "0000" is rejected.
                if (maximum > 0)
                {
                    if (maximum % 11 != 0)
                        throw new Exception("Chybné číslo účtu (modulo 11).");
                }
                else
                    if (cisloUctu.Length != 6)
                    throw new Exception("Číslo účtu má délku různou od 6-ti znaků.");
                #endregion
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Appends a check digit to the digit string C and returns C followed by that digit. The
        /// string must be numeric and fit an Int64, or Convert throws.
        /// </summary>
        private string KCS(string C)
        {
            // Weights for the digits counted from the right: the rightmost digit gets 2, the next
            // 4, and so on.
            int[] B = new int[9];
            long KCS = 0;
            int i = 0, j = 0, n = 0, nKCT = 0, n9 = 0, l9 = 0;

            // vahy
            B[0] = 2;
            B[1] = 4;
            B[2] = 8;
            B[3] = 5;
            B[4] = 10;
            B[5] = 9;
            B[6] = 7;
            B[7] = 3;
            B[8] = 6;

            // At most the last nine digits contribute to the sum. Digits further left are ignored.
            j = 0; nKCT = C.Length; n9 = nKCT; if (n9 > 9) n9 = 9;
            for (l9 = 0; l9 <= n9 - 1; l9++)
            {
                // Picks the l9-th character from the end of C.
                n = Convert.ToInt32(C.Substring(nKCT - l9 - 1, 1));
                j = j + n * B[l9];
            }

            // Example: C = "12" gives 2*2 + 1*4 = 8, then 11 - 8 = 3, so the result is "123". A
            // remainder of 0 or 1 would give 11 or 10, which become 0.
            j = 11 - j % 11; if (j > 9) j = 0;

            // The numeric conversion drops leading zeros of C. An empty C leaves j at 0 but makes
            // Convert.ToInt64 throw.
            KCS = Convert.ToInt64(C) * 10 + j;

            return KCS.ToString();
        }


        #region SOFT KONTROLY

        #region KONTROLY Crma
        /// <summary>
        /// Kontrola emailu
        /// </summary>
        /// <param name="oCSM"> oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void CheckEmail(ITisClientServicesModule oCSM, 
            ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {

            // Validates oFieldData.Contents, not sFieldValue. An empty return means the address is
            // valid.
            string er = CALLAREL.eFlow.ValidationUtility.Validation.isEmailValid(oFieldData.Contents);
            if (string.IsNullOrEmpty(er))
                nValidateResult = 0;
            else
            {
                // The validator's text becomes the InvalidMessage parameter of the field's first
                // linked rule.
                oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", er);
                nValidateResult = 1;
            }
        }
        /// <summary>
        /// Kontrola domeny
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void SoftCheckDomain(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {
            // Raw result before SoftCheck: 0 means the domain is valid, 1 means it is not.
            int nSoftCheckResult = 0;

            #region NO EMPTY
            // Trim requires non-null contents. Whitespace-only contents are cleared, and
            // nValidateResult keeps whatever the caller passed, because SoftCheck is not called.
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                string er = CALLAREL.eFlow.ValidationUtility.Validation.isDomainValid(oFieldData.Contents);
                if (string.IsNullOrEmpty(er))
                    nSoftCheckResult = 0;
                else
                {
                    // The message is set before SoftCheck is called with the raw result.
                    eFLOW.CheckProvider.ErrorMessage = er;
                    nSoftCheckResult = 1;

                }

                // The final result is whatever SoftCheck returns for the raw value.
                nValidateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, nSoftCheckResult);
            }
        }
        /// <summary>
        /// SoftCheck kontrola bankovniho uctu
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void SoftCheckBankAccount(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {
            // Raw result: 0 when CheckBank returns no message, 1 otherwise.
            int nSoftCheckResult = 0;

            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                // CheckBank also returns empty for contents containing a question mark, so those
                // pass the raw check.
                string er = CheckBank(oFieldData.Contents);
                if (string.IsNullOrEmpty(er))
                    nSoftCheckResult = 0;
                else
                {
                    eFLOW.CheckProvider.ErrorMessage = er;
                    nSoftCheckResult = 1;

                }

                nValidateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, nSoftCheckResult);
            }
        }
        #endregion

        #region KONTROLY
        /// <summary>
        /// Kontrola domeny
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void CheckDomain(ITisClientServicesModule oCSM, ITisFieldData oFieldData,
            string sFieldValue, ref int nValidateResult)
        {
            // Reset first, so empty contents return as valid.
            nValidateResult = 0;
            //Prazdny retezec neni chyba.
            if (string.IsNullOrEmpty(oFieldData.Contents))
                return;

            // Unlike SoftCheckDomain, contents are not trimmed here, so leading or trailing spaces
            // reach isDomainValid.
            string er = CALLAREL.eFlow.ValidationUtility.Validation.isDomainValid(oFieldData.Contents);
            if (string.IsNullOrEmpty(er))
                nValidateResult = 0;
            else
            {
                oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", er);
                nValidateResult = 1;
                
            }


        }


        /// <summary>
        /// Kontrola Druhu pobytu
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckF11008ADruhPobytu(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {
            // This check has no empty-value shortcut. The raw result starts from the caller's
            // value and becomes 2 only on a dictionary miss or an exception.
            try
            {
                string str = oFieldData.Contents;
                // The value is looked up in the "DruhPobytu" dictionary. Any change the lookup
                // makes to str is not written back to the field.
                if (!DictionaryDatabase.Validate("DruhPobytu", new CALLARELConfigConstants(), ref str))
                {
                    // A dictionary miss gives raw result 2, where the checksum-based methods use
                    // 1.
                    eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                    validateResult = 2;
                }
            }
            catch (Exception)
            {
                // The exception is swallowed without logging, unlike most other dictionary checks.
                eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                validateResult = 2;
            }

            // aplikujem nastavení správnosti/nesprávnosti validace
            validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
        }


        /// <summary>
        /// kontrola jména
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckFirstName(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                // Same pattern as the other dictionary checks, using the "Jmeno" dictionary. The
                // raw result is left at the caller's value when the lookup succeeds.
                try
                {
                    string str = oFieldData.Contents;
                    if (!DictionaryDatabase.Validate("Jmeno", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    // Only the generic message reaches the user. The exception text goes to the
                    // log.
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola prijimeni
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckLastName(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "Prijmeni" dictionary. A miss or an exception gives raw result
                    // 2.
                    if (!DictionaryDatabase.Validate("Prijmeni", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola PSC
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckPSC(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "PSC" dictionary. The value is not normalised before the
                    // lookup.
                    if (!DictionaryDatabase.Validate("PSC", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola ulice
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckStreet(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {

            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "Ulice" dictionary.
                    if (!DictionaryDatabase.Validate("Ulice", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola mesta
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckCity(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {

            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "Obec" dictionary.
                    if (!DictionaryDatabase.Validate("Obec", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola titulu
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckTitle(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {

            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "Titul" dictionary. Exceptions here are not logged.
                    if (!DictionaryDatabase.Validate("Titul", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// kontrola zkratky statu
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckShortState(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {

            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                try
                {
                    string str = oFieldData.Contents;
                    // Looks up the "StatZkratka" dictionary.
                    if (!DictionaryDatabase.Validate("StatZkratka", new CALLARELConfigConstants(), ref str))
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Hodnota není ve slovníku.";
                        validateResult = 2;
                    }
                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                    Logger.writeError(oCSM, ex.Message);
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        #region IK
        /// <summary>
        /// Kontrola cisla ICO soft check
        /// </summary>
        /// <param name="oCSM"> oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void SoftCheckICO(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                // A non-empty return is an error text. On success nValidateResult is not reset to
                // 0, so the caller's value goes to SoftCheck.
                string retval = CALLAREL.eFlow.ValidationUtility.Validation.isICOValid(oFieldData.Contents);
                if (!string.IsNullOrEmpty(retval))
                {
                    eFLOW.CheckProvider.ErrorMessage = retval;
                    nValidateResult = 1;
                }
                nValidateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, nValidateResult);
            }
        }

        /// <summary>
        /// Kontrola data narození hlídač nepřeskočených hodnot
        /// </summary>
        /// <param name="oCSM"> oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void SoftCheckDate(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {
            #region NO EMPTY
            string dat = string.Empty;
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion
                // Commas are replaced in the field itself, so the correction stays in the stored
                // contents.
                if (oFieldData.Contents.Contains(','))
                    oFieldData.Contents = oFieldData.Contents.Replace(',', '.');
                dat = oFieldData.Contents;
                // Eight characters without dots are split 2-2-4, e.g. "01022000" becomes
                // "01.02.2000". Only the validator sees the dotted form; the field keeps the
                // undotted value.
                if (oFieldData.Contents.Length == 8 && !oFieldData.Contents.Contains('.'))
                {
                    dat = string.Format("{0}.{1}.{2}", oFieldData.Contents.Substring(0, 2), oFieldData.Contents.Substring(2, 2),
                        oFieldData.Contents.Substring(4, 4));
                }


                // An empty return means the date is valid; otherwise the text becomes the
                // soft-check message.
                string retval = CALLAREL.eFlow.ValidationUtility.Validation.isDateValid(dat);
                if (string.IsNullOrEmpty(retval))
                    nValidateResult = 0;
                else
                {
                    eFLOW.CheckProvider.ErrorMessage = retval;
                    nValidateResult = 1;
                }
                nValidateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, nValidateResult);
            }
        }


        /// <summary>
        /// Kontrola císla sml. z formuláře SMLOUVA
        /// </summary>
        /// <param name="oCSM">oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckCisloSmlouvy(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int validateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion

                // The checks run in order: cross-page, numeric, check digit. Each failure
                // overwrites ErrorMessage, so the last failing check's message is shown with raw
                // result 1.
                try
                {

                    //Kontrola císla uvedeného na druhý straně formuláře je shodné s číslem uvedeným na první straně.
                    string retval = CrossPageCheckCisloSmlouvy(oFieldData);
                    if (!string.IsNullOrEmpty(retval))
                    {
                        eFLOW.CheckProvider.ErrorMessage = retval;
                        validateResult = 1;
                    }

                    #region Kontrola numerik
                    long temp = 0;
                    // For non-numeric contents KCS below also throws, so the catch block's generic
                    // message and result 2 replace this one.
                    if (!Int64.TryParse(oFieldData.Contents, out temp))
                    {
                        eFLOW.CheckProvider.ErrorMessage = @"Chyba v číslici.";
                        validateResult = 1;
                    }
                    #endregion

                    #region Kontrola KC
                    // The last character is the check digit. For example, "123" passes because
                    // KCS("12") is "123". One-character contents make KCS("") throw, giving result
                    // 2.
                    if (KCS(oFieldData.Contents.Substring(0, oFieldData.Contents.Length - 1)) != oFieldData.Contents)
                    {
                        eFLOW.CheckProvider.ErrorMessage = @"Chyba v kontrolním číslu.";
                        validateResult = 1;
                    }
                    #endregion



                }
                catch (Exception ex)
                {
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    Logger.writeError(oCSM, ex.Message);
                    validateResult = 2;
                }
                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }

        /// <summary>
        /// Compares a contract number on a later page with the configured field on its form's first
        /// page. Returns an empty string when they match, when the form type has no underscore or
        /// when the field is not configured, and an error text otherwise.
        /// </summary>
        private string CrossPageCheckCisloSmlouvy(ITisFieldData oFieldData)
        {
            //Pokud se soft kontrolu provádí na druhé stránce, pak se snaží načíst první stránku z batche (o \"formtype_count\" formulářů zpět) a načíst hodnotu z pole.
            if (oFieldData.ParentForm.FormType.Contains("_"))
            {
                // The part after the first underscore is a count of forms back. A non-numeric
                // count makes short.Parse throw into the caller's catch. Example: form type "A_1"
                // at OrderInBatch 5 looks up form index 4.
                short count = short.Parse(oFieldData.ParentForm.FormType.Split('_')[1]);
                var firstpage = oFieldData.ParentCollection.get_FormByIndex((short)((oFieldData.ParentForm.OrderInBatch) - count));
                // The earlier form is accepted when the current form type contains its type, e.g.
                // "A_1" contains "A".
                if (oFieldData.ParentForm.FormType.Contains(firstpage.FormType) == false)
                {
                    //Hlasení pokud se nepodaří formulář načíst
                    return (string.Format("Chyba: Predchozi formular neni typu {0}. Zkontrolujte vystup z kodaku!", oFieldData.ParentForm.FormType.Split('_')[0]));
                }
                else
                {
                    string configpath = string.Empty;
                    //Načítá se konfigurační soubor pro kontroly přes více stran
                    CALLARELConfigConstants scsconstant = new CALLARELConfigConstants();
                    configpath = scsconstant.GetConfigFileName();
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the load from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    // The config file is read from the folder of the executing assembly.
                    doc.Load(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + scsconstant.GetConfigFileName());

                    // Each child element's name is a first-page field name. Its text is a comma-
                    // or semicolon-separated list of field names that must match it.
                    XmlNode childs = doc.SelectSingleNode("/config/ContractNumberCrossCheck");

                    if (childs == null)
                        return "Chyba v konfiguraci, chybí element ContractNumberCrossCheck, kontaktujte sw podporu.";
                    var dict = new Dictionary<string, List<string>>();
                    foreach (XmlNode node in childs.ChildNodes)
                    {
                        var name = node.InnerText;
                        // List entries are not trimmed, so spaces around separators become part of
                        // the names.
                        var spl = name.Split(new[] { ',', ';' }).ToList();

                        // Dictionary.Add throws on duplicate element names, which the caller turns
                        // into result 2.
                        dict.Add(node.Name, spl);
                    }

                    //Pokud pole není v konfiguraci, pak bude return bez provedení kontroly.
                    var field = dict.Where(x => x.Value.Contains(oFieldData.Name)).FirstOrDefault().Key;

                    // FirstOrDefault on an empty match yields a pair with a null key, which ends
                    // up here. If a field is listed under several elements, the first one wins.
                    if (string.IsNullOrEmpty(field))
                        return string.Empty;

                    var firstField = firstpage.get_Field(field);

                    if (firstField == null)
                        return string.Format("Chyba validační funkce: Pole {0} nebylo nalezeno. Kontaktujte SW podporu.", field);


                    // The comparison is exact and case-sensitive. The message reports the first
                    // page's OrderInBatch and its value.
                    if (firstField.Contents != oFieldData.Contents)
                        return string.Format("Číslo smlouvy je odlišné od čísla uvedeného na první straně formuláře (Form číslo {0}). Prosím zkontrolujte číslice. Hodnota na první straně: {1}",
                            firstpage.OrderInBatch, firstField.Contents);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Kontrola rodného čísla 
        /// </summary>
        /// <param name="oCSM"> oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="validateResult">validateResult</param>
        public virtual void SoftCheckRC(ITisClientServicesModule oCSM, ITisFieldData oFieldData,
            string sFieldValue, ref int validateResult)
        {
            #region NO EMPTY
            if (string.IsNullOrEmpty(oFieldData.Contents.Trim()))
            {
                oFieldData.Contents = string.Empty;
            }
            else
            {
                #endregion
                try
                {
                    string rc = oFieldData.Contents;
                    // A wrong length sets the message but does not stop the check, so kontrolujRC
                    // still runs and may overwrite that message.
                    if (rc.Length != 9 && rc.Length != 10)
                    {
                        eFLOW.CheckProvider.ErrorMessage = "Chybný formát rodného čísla.";
                        validateResult = 1;

                    }
                    // VALID changes nothing, so a number of wrong length that kontrolujRC still
                    // accepts keeps the length message and result 1.
                    switch (RcKontrola.kontrolujRC(rc))
                    {
                        case RCStatus.CISLICEFAIL:
                            eFLOW.CheckProvider.ErrorMessage = "Chybný formát rodného čísla. Rodné číslo je 9 nebo 10 číslic.";
                            validateResult = 1;

                            break;
                        case RCStatus.DATUMFAIL:
                            eFLOW.CheckProvider.ErrorMessage = "Chybné datum v rodném čísle.";
                            validateResult = 1;

                            break;
                        case RCStatus.ROKFAIL:
                            eFLOW.CheckProvider.ErrorMessage = "Chybný rok v rodném čísle.";
                            validateResult = 1;

                            break;
                        case RCStatus.MODULOFAIL:
                            eFLOW.CheckProvider.ErrorMessage = "Chybné rodné číslo. Nesouhlasí modulo.";
                            validateResult = 1;

                            break;
                        case RCStatus.VALID:
                            break;

                    }

                }
                catch (Exception)
                {
                    // Any exception from the check gives raw result 2 with the generic message.
                    eFLOW.CheckProvider.ErrorMessage = dosloKChybe;
                    validateResult = 2;
                }

                // aplikujem nastavení správnosti/nesprávnosti validace
                validateResult = eFLOW.CheckProvider.SoftCheck(oCSM, oFieldData, validateResult);
            }
        }
        #endregion
        #endregion

        #endregion

        #region GROUP HOOKS

        /// <summary>
        /// Kontrola přítomnosti jedné hodnoty OMR
        /// </summary>
        /// <param name="oCSM"> oCSM</param>
        /// <param name="oFieldData">oFieldData</param>
        /// <param name="sFieldValue">sFieldValue</param>
        /// <param name="nValidateResult">nValidateResult</param>
        public virtual void CheckOMR(ITisClientServicesModule oCSM, ITisFieldData oFieldData, string sFieldValue, ref int nValidateResult)
        {
            int fail = 0;                                                       // status nenalezeného pionu, implixitně je všechno v pořádku
            int zero = 0, one = 0;                                              // indikátor zdali je piona nula nebo jednička ve vybrané skupině
            // Only "0" and "1" are allowed. The message lists them joined as "0, 1".
            if (!oMREnableValues.Contains(oFieldData.Contents))
            {                   // nastavení přípustných hodnot
                oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", "Povolená hodnota je: " + oMREnableValues.Aggregate((x, y) => x + ", " + y));
                nValidateResult = 1;
            }
            else
            {
                // Counts the values of every field linked to the group. Values other than 0 and 1
                // increase fail.
                foreach (ITisFieldData fd in oFieldData.ParentFieldGroup.LinkedFields)
                {   // vyjmutí hodnoty a nastavení příslušných proměnných
                    string val = fd.Contents;
                    switch (val)
                    {                                                 // naplnění indikátorů je pro přehlednost
                        case "0":                                           //file nula
                            zero++;
                            break;
                        case "1":                                           //file jedna
                            one++;
                            break;
                        default:                                            //cokoliv jinyho než nula a jednicka, takže nespravne
                            fail++;
                            break;
                    }
                }
                // More than one "1" in the group is an error.
                if (one > 1)
                {
                    fail = 1;
                    oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", "Chyba, v této skupině je povolen pouze jeden výběr.");
                }
                if (one == 0 && zero == 0)
                {                             // pokud není vyplněna ani nula ani jednička
                    fail = 1;
                    oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", "Chyba, v této skupině musí bejt vyplněno právě jedno pole.");
                }
                // fail can exceed 1, and an invalid value elsewhere in the group sets no message.
                // Example: values "0","1","" give zero 1, one 1, fail 1, so the result is 1 and
                // InvalidMessage is unchanged.
                nValidateResult = fail;
            }
        }

        /// <summary>
        /// Kontrola a zneplatnění zbylých hodnot v dané skupině
        /// </summary>
        /// <param name="nValidateResult"></param>
        /// <param name="oCSM"></param>
        /// <param name="oFieldData"></param>
        /// <param name="sFieldValue"></param>
        public virtual void CheckOMRAndSetOtherZero(ITisClientServicesModule oCSM, ITisFieldData oFieldData,
            string sFieldValue, ref int nValidateResult)
        {
            // status nenalezeného pionu, implixitně je všechno v pořádku  
            int fail = 0;
            //test vstupní hodnoty
            if (!oMREnableValues.Contains(oFieldData.Contents))
            {
                //co je povoleno
                oFieldData.SetupField.get_LinkedRuleByIndex(0).SetParameter("InvalidMessage", "Povolená hodnota je: " + oMREnableValues.Aggregate((x, y) => x + ", " + y));
                // Failing the allowed-value test does not stop the method; a "1" below still
                // resets the group.
                fail = 1;
            }
            //pokud je vstup nastaven na jedničku
            if (oFieldData.Contents == "1")
            {
                //proleze všechny pole
                foreach (ITisFieldData fd in oFieldData.ParentFieldGroup.LinkedFields)
                {
                    // Setting every linked field to "0" and then restoring this one to "1" leaves
                    // this field as the group's only "1".
                    fd.Contents = "0";
                }
                //vrátí mě nastavenou hodnotu
                oFieldData.Contents = "1";
            }
            // The result reflects only the allowed-value test. The rest of the group is not
            // checked.
            nValidateResult = fail;
        }
        #endregion

        /// <summary>
        /// list povolených hodnot
        /// </summary>
        private List<string> oMREnableValues = new List<string>()
        {
            "0",
            "1",
        };

        /// <summary>
        /// Returns pc plus 60 when the name is found in the dictionary table, otherwise pc
        /// unchanged. For the same value, exactly one of GetPC_Jmeno and GetNC_Jmeno adds 60, and
        /// each call runs its own query.
        /// </summary>
        public long GetPC_Jmeno(string Value, long pc)
        {
            if (isJmenoInDB(Value))
                pc += 60;

            return pc;
        }

        /// <summary>
        /// Complement of GetPC_Jmeno: returns nc plus 60 when the name is not found.
        /// </summary>
        public long GetNC_Jmeno(string Value, long nc)
        {
            if (!isJmenoInDB(Value))
                nc += 60;

            return nc;
        }

        private bool isJmenoInDB(string Value)
        {
            bool ret = false;

            // The connection string comes from the SQLSettings/connectionString config parameter.
            // A new connection is opened for each lookup.
            string cpath = CALLARELConfig.GetParamFromConfig("SQLSettings", "connectionString", "", new CALLARELConfigConstants());
            SqlConnection conn = new SqlConnection(cpath);

            // Matches with LIKE under a case- and accent-insensitive collation, counting only rows
            // whose two counts add up to more than 10. A % or _ in the value works as a wildcard.
            string query = "select count(ID) from s_dict_Jmena where (Jmeno COLLATE SQL_Latin1_General_CP1_CI_AI LIKE @Jmeno) and (Source_Count + CALLAREL_Count) > 10";

            SqlCommand cmd = new SqlCommand(query, conn);
            // Punctuation is removed before matching, e.g. "Jan." is searched as "Jan".
            cmd.Parameters.AddWithValue("@Jmeno", RemoveBadChars(Value));

            try
            {

                conn.Open();
                // COUNT returns an int, which is converted through its string form.
                int num = int.Parse(cmd.ExecuteScalar().ToString());

                ret = (num > 0);

            }
            catch (Exception ex)
            {
                // Failures are rethrown, so callers of GetPC/GetNC see connection and query
                // errors.
                throw ex;
            }
            finally
            {
                // The connection is closed whether or not the query succeeded.
                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// Adds 60 to pc when the surname is found in the dictionary table. GetNC_Prijemni adds 60
        /// in the opposite case.
        /// </summary>
        public long GetPC_Prijemni(string Value, long pc)
        {
            if (isPrijemniInDB(Value))
                pc += 60;

            return pc;
        }

        /// <summary>
        /// Adds 60 to nc when the surname is not found.
        /// </summary>
        public long GetNC_Prijemni(string Value, long nc)
        {
            if (!isPrijemniInDB(Value))
                nc += 60;

            return nc;
        }

        private bool isPrijemniInDB(string Value)
        {
            bool ret = false;

            string cpath = CALLARELConfig.GetParamFromConfig("SQLSettings", "connectionString", "", new CALLARELConfigConstants());
            SqlConnection conn = new SqlConnection(cpath);

            // Same filter as the name lookup, applied to the surname table.
            string query = "select count(ID) from s_dict_Prijmeni where (Prijmeni COLLATE SQL_Latin1_General_CP1_CI_AI LIKE @Prijmeni) and (Source_Count + CALLAREL_Count) > 10";

            SqlCommand cmd = new SqlCommand(query, conn);
            cmd.Parameters.AddWithValue("@Prijmeni", RemoveBadChars(Value));

            try
            {

                conn.Open();
                int num = int.Parse(cmd.ExecuteScalar().ToString());

                ret = (num > 0);

            }
            catch (Exception ex)
            {
                // Query failures propagate to the caller.
                throw ex;
            }
            finally
            {
                conn.Close();
            }

            return ret;
        }

        /// <summary>
        /// Removes only commas, periods, question marks and exclamation marks. Other characters,
        /// including spaces, are kept. A null Value throws at the first Replace.
        /// </summary>
        public string RemoveBadChars(string Value)
        {
            string s = Value;
            s = s.Replace(",", "");
            s = s.Replace(".", "");
            s = s.Replace("?", "");
            s = s.Replace("!", "");

            return s;
        }
    }
}
