/*
 * Checks the static Validation helpers on plain strings: check digits, formats, ranges, barcodes
 * and address numbers. It then covers the Common field rewrites, CALLARELGlobalModule tagging,
 * logging and file deletion, configuration defaults and the form config reader. FormDefinition
 * writes an Excel 2003 XML workbook, a Def sheet of the given rows followed by an Other sheet;
 * DictionaryTests builds its SML definition with it too.
 */
using System;
using System.IO;
using System.Linq;
using CALLAREL.eFlow.Alvenix;
using CALLAREL.eFlow.ValidationUtility;
using eFLOW;
using Xunit;

namespace CALLAREL.Tests
{
   public class ValidationTests
   {
      /// <summary>
      /// The empty string and 100 are accepted, and a trailing letter is rejected.
      /// </summary>
      [Theory]
      [InlineData("1232", true)]
      [InlineData("1233", false)]
      [InlineData("", true)]
      [InlineData("5", false)]
      [InlineData("100", true)]
      [InlineData("123x", false)]
      public void Modulo11(string value, bool valid)
      {
         Assert.Equal(valid, Validation.ValidateModulo11(value));
      }

      /// <summary>
      /// With weights 8 down to 2 over the first seven digits, each row hits another remainder.
      /// 1000007 sums to 22, remainder 0, digit 1; 1000002 to 12, remainder 1, digit 0; 1000001 to
      /// 10, digit 1. 1000004 sums to 16, remainder 5, digit 6, so 10000045 fails.
      /// </summary>
      [Theory]
      [InlineData("10000071", "")]
      [InlineData("10000020", "")]
      [InlineData("10000011", "")]
      [InlineData("10000046", "")]
      [InlineData("10000045", "Chyba kontrolní číslice. Neplatné IČO.")]
      [InlineData("1000004a", "Chybna: IČO může obsahovat pouze číslice.")]
      public void IcoCheckDigitForEachRemainder(string value, string message)
      {
         Assert.Equal(message, Validation.isICOValid(value));
      }

      /// <summary>
      /// 2000000061 differs from a passing value only in its first digit and fails on format before
      /// any modulo.
      /// </summary>
      [Theory]
      [InlineData("1000000061", "")]
      [InlineData("1000000010", "")]
      [InlineData("1000000001", "")]
      [InlineData("1000000087", "")]
      [InlineData("1000000011", "Neplatný IDOB, nesouhlasí modulo.")]
      [InlineData("2000000061", "Neplatný IDOB, neodpovídá formát")]
      public void IdobCheckDigitForEachRemainder(string value, string message)
      {
         Assert.Equal(message, Validation.ValidateIDOB(value));
      }

      /// <summary>
      /// Each input returns its own code, from 1 for empty to 5 for a domain without a dot;
      /// isEmailValid returns an empty message only for code 0.
      /// </summary>
      [Theory]
      [InlineData("", 1)]
      [InlineData("jan.example.cz", 2)]
      [InlineData("@example.cz", 3)]
      [InlineData("a@b.", 4)]
      [InlineData("jan@example", 5)]
      [InlineData("jan@example.info", 0)]
      public void EmailReturnCodes(string value, int code)
      {
         Assert.Equal(code, Validation.isEmailValidWithReturnCode(value).Key);
         Assert.Equal(code == 0, Validation.isEmailValid(value) == "");
      }

      /// <summary>
      /// Values are trimmed first: a blank value is reported empty, a.cz is too short while ab.cz
      /// passes, and a value without a dot fails.
      /// </summary>
      [Theory]
      [InlineData("  ", "Prázdná doménová adresa.")]
      [InlineData("a.cz", "Doménová adresa je příliš krátká.")]
      [InlineData(" ab.cz ", "")]
      [InlineData("abcdef", "Nevalidní adresa domény, zkontrolujte tečku.")]
      public void Domain(string value, string message)
      {
         Assert.Equal(message, Validation.isDomainValid(value));
      }

      [Fact]
      public void DatesNumbersAndMonthYears()
      {
         // 29.2 passes in the leap year 2024 and fails in 2023. The calls that follow cover range
         // bounds, the ddMMyyyy overload, digit and range checks for numbers, and month.year with
         // a dot or a given separator.
         Assert.Equal("", Validation.isDateValid("29.2.2024"));
         Assert.Equal("Neplatné datum.", Validation.isDateValid("29.2.2023"));
         Assert.Equal("Datum není v platném rozsahu.", Validation.isDateValid("1.1.1899", new DateTime(1900, 1, 1), DateTime.MaxValue));
         Assert.Equal(0, Validation.isDateValidWithReturnCode("01022000", DateTime.MinValue, DateTime.MaxValue, "ddMMyyyy").Key);
         Assert.Equal("Obsahuje neplatnou číslici.", Validation.isNumberValid("1a", 0, 9));
         Assert.Equal("Číslo není v platném rozsahu 0 až 9", Validation.isNumberValid("10", 0, 9));
         Assert.Equal("", Validation.isMonthYearValid("12.2020", 2000, 2030));
         Assert.Equal("Číslo není v platném rozsahu 1 až 12", Validation.isMonthYearValid("13.2020", 2000, 2030));
         Assert.Equal("Číslo není v platném rozsahu 2000 až 2030", Validation.isMonthYearValid("1/1999", '/', 2000, 2030));
         Assert.Equal("Špatný formát pole 'měsíc.rok'.", Validation.isMonthYearValid("2020", 2000, 2030));
      }

      /// <summary>
      /// Eight hexadecimal characters are expected, lower case included; 00000000 is rejected, as
      /// are a wrong length and a non-hex character.
      /// </summary>
      [Theory]
      [InlineData("10000003", "")]
      [InlineData("a000000e", "")]
      [InlineData("10000004", "Neplatná hodnota pro čárový kód.")]
      [InlineData("00000000", "Neplatná hodnota pro čárový kód.")]
      [InlineData("1000000", "Neplatná délka čárového kódu.")]
      [InlineData("1000000G", "Zadaná hodnota obsahuje neplatné znaky.")]
      public void BarcodeChecksumModulo16(string value, string message)
      {
         Assert.Equal(message, Validation.ValidateBarcode(value));
      }

      /// <summary>
      /// Positions 8 to 15 become five base-36 characters between the first seven digits and the
      /// last. 00000035 is 35, or Z, giving 0000Z; 16796160 is 10 × 36^4, giving A0000. Fifteen
      /// characters or a non-digit come back unchanged.
      /// </summary>
      [Theory]
      [InlineData("1234567000000351", "12345670000Z1")]
      [InlineData("1234567167961601", "1234567A00001")]
      [InlineData("123456700000035", "123456700000035")]
      [InlineData("12345670000003x1", "12345670000003x1")]
      public void BarCodeConvertWritesDigitsEightToFifteenInBase36(string value, string converted)
      {
         Assert.Equal(converted, Validation.BarCodeConvert(value));
      }

      [Fact]
      public void AddressNumbersAndOmrArrays()
      {
         // Flat numbers are trimmed; 999 and 3001 pass, while 0 and 4000 fail the range and 1a
         // fails conversion.
         Assert.Equal("", Validation.ValidateFlatNumber(" 999 "));
         Assert.Equal("", Validation.ValidateFlatNumber("3001"));
         Assert.Equal("Zadaná hodnota nemá platný rozsah.", Validation.ValidateFlatNumber("4000"));
         Assert.Equal("Zadaná hodnota nemá platný rozsah.", Validation.ValidateFlatNumber("0"));
         Assert.Equal("Zadaná hodnota nelze převést na číslo.", Validation.ValidateFlatNumber("1a"));
         // 512345 passes and 612345 fails; 12B passes and a leading zero fails.
         Assert.Equal("", Validation.ValidateBuildingNumber("512345"));
         Assert.Equal("Nesouhlasí formát čísla domu.", Validation.ValidateBuildingNumber("612345"));
         Assert.Equal("", Validation.ValidateBuildNumberOnStreet("12B"));
         Assert.Equal("Číslo orientační nemá správný formát.", Validation.ValidateBuildNumberOnStreet("012"));
         // Semicolons, commas and spaces all separate OMR values, which are sorted and rejoined
         // with single spaces; a repeated value is rejected.
         string omr = "3;1, 2";
         Assert.Equal("", Validation.CheckOmrArray(ref omr));
         Assert.Equal("1 2 3", omr);
         omr = "2 1 2";
         Assert.Equal("Pole obsahuje více stejných hodnot", Validation.CheckOmrArray(ref omr));
      }

      [Fact]
      public void BirthNumberMatchesABirthDateWithAOneDigitMonth()
      {
         // Kontrola gets day 5, month 3, year 1990, birth-number date 900305 and suffix 0001;
         // after SetValues with the same date, CanChange is expected to be true.
         var check = new RCvsDatNar();
         check.Kontrola("5", "3", "1990", "900305", "0001");
         check.SetValues("5", "3", "1990", "900305");
         Assert.True(check.CanChange());
      }

      [Fact]
      public void CommonRewritesConfiguredFieldsAndFindsStars()
      {
         var batch = new Batch();
         var date = batch.Field("DatumNarozeni", "01,02.2020");
         var shortDate = batch.Field("DatumPodpisu", "1.2.20");
         var number = batch.Field("CisloPopisne", "0012");
         var other = batch.Field("Jine", "01,02.2020");

         // After both calls, DatumNarozeni gets dots (01.02.2020), DatumPodpisu 1.2.20 becomes
         // 1220 and CisloPopisne 0012 becomes 12, while the unconfigured Jine keeps its comma.
         Common.AddDotInDateFields(batch.Csm);
         Common.RemoveLeadingZero(batch.Csm);

         Assert.Equal("01.02.2020", date.Contents);
         Assert.Equal("1220", shortDate.Contents);
         Assert.Equal("12", number.Contents);
         Assert.Equal("01,02.2020", other.Contents);
         // A star anywhere marks the value as unfit for export; an empty value does not.
         Assert.True(Common.CheckWrongValueForExport("ab*"));
         Assert.False(Common.CheckWrongValueForExport(""));
      }

      [Fact]
      public void GlobalModuleTagsLogsAndDeletes()
      {
         var batch = new Batch();
         var field = batch.Field("Jmeno", "Jan");

         // Adding a tag returns true only when it is new, so repeating A leaves two tags with B at
         // index 1.
         Assert.True(CALLARELGlobalModule.DefineFieldDataException(field, "A"));
         Assert.True(CALLARELGlobalModule.DefineFieldDataException(field, "B"));
         Assert.False(CALLARELGlobalModule.DefineFieldDataException(field, "A"));
         Assert.Equal(2, field.NumberOfSpecialTags);
         Assert.Equal("B", field.get_SpecialTags(1));
         Assert.True(CALLARELGlobalModule.IsFieldDataExceptionDefined(field, "B"));
         Assert.False(CALLARELGlobalModule.IsFieldDataExceptionDefined(field, "C"));

         // The line starts with the FatalError level, module name and class(method) and ends with
         // the exception message and a period.
         CALLARELGlobalModule.LogError(new InvalidOperationException("boom"), batch.Csm, "Test", "Run");
         Assert.StartsWith("[FatalError] CALLAREL: Test(Run): Error", batch.Csm.Logger.Lines.Last());
         Assert.EndsWith("- boom.", batch.Csm.Logger.Lines.Last());

         string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(folder);
         File.WriteAllText(Path.Combine(folder, "a.tmp"), "");
         File.WriteAllText(Path.Combine(folder, "b.tmp"), "");
         File.WriteAllText(Path.Combine(folder, "c.xml"), "");
         // The wildcard removes only matching files and returns true; a missing folder returns
         // false rather than throwing.
         Assert.True(CALLARELGlobalModule.SafeDeleteFiles(Path.Combine(folder, "*.tmp")));
         Assert.Equal(new[] { "c.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName));
         Assert.False(CALLARELGlobalModule.SafeDeleteFiles(Path.Combine(folder, "missing", "*.tmp")));
      }

      [Fact]
      public void ConfigGivesTheDefaultForAMissingEntry()
      {
         // A missing key gives an empty string from the two-argument form, the four-argument form
         // falls back to its default, and FieldsAddDotInDomain lists Domena.
         var constants = new CALLARELConfigConstants();
         Assert.Equal("", CALLARELConfig.GetParamFromConfig("Missing", constants));
         Assert.Equal("dflt", CALLARELConfig.GetParamFromConfig("ListEFI", "BarCode_X", "dflt", constants));
         Assert.Equal("Domena", CALLARELConfig.GetParamFromConfig("FieldsAddDotInDomain", constants));
      }

      [Fact]
      public void FormConfigReaderReadsTheFirstWorksheet()
      {
         // ss:Index puts MinOccurrences in column 3, leaving column 2 without a header; in the
         // Obec row, column 3 holds 5 padded with spaces.
         string path = FormDefinition.Write("READER", "<Row><Cell><Data>Field</Data></Cell><Cell ss:Index='3'><Data>MinOccurrences</Data></Cell></Row>" +
            "<Row><Cell><Data>Obec</Data></Cell><Cell><Data>x</Data></Cell><Cell><Data> 5 </Data></Cell></Row>");

         // The constructor flag makes header and row-key matching case-insensitive, and the last
         // GetFieldValue argument trims the value.
         var exact = new CALLARELFormConfigReader(path, false);
         Assert.Equal(" 5 ", exact.GetFieldValue("MinOccurrences", "Obec", false));
         Assert.Equal("5", exact.GetFieldValue("MinOccurrences", "Obec", true));
         Assert.Null(exact.GetFieldValue("minoccurrences", "Obec", true));
         Assert.Null(exact.GetFieldValue("MinOccurrences", "Ulice", true));
         Assert.Equal("5", new CALLARELFormConfigReader(path, true).GetFieldValue("minoccurrences", "OBEC", true));
         // GetFieldNames lists the data-row keys from the first column, not the header.
         Assert.Equal(new[] { "Obec" }, exact.GetFieldNames());
      }
   }

   /// <summary>Writes a form definition Form_&lt;type&gt;.xls.xml (Excel 2003 XML) with the given rows; returns its path.</summary>
   public static class FormDefinition
   {
      /// <summary>
      /// One fixed folder under the temp path is shared by all tests, so writing the same form type
      /// again overwrites its file.
      /// </summary>
      public static readonly string Folder = Path.Combine(Path.GetTempPath(), "formdef");

      public static string Write(string formType, string rows)
      {
         Directory.CreateDirectory(Folder);
         string path = Path.Combine(Folder, "Form_" + formType + ".xls.xml");
         // Def comes before Other, so a reader that takes the first worksheet sees the given rows.
         File.WriteAllText(path, "<Workbook xmlns='urn:schemas-microsoft-com:office:spreadsheet' xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet'>" +
            "<Worksheet ss:Name='Def'><Table>" + rows + "</Table></Worksheet><Worksheet ss:Name='Other'><Table><Row><Cell><Data>X</Data></Cell></Row></Table></Worksheet></Workbook>");
         return path;
      }
   }
}
