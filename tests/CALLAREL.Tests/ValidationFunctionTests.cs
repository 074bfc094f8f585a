/*
 * Calls the field and group validation functions the way the host does and checks the result code
 * and the InvalidMessage on the first linked rule. Call builds one field and reads the message
 * only for a non-zero result. CheckContract builds a two-form batch for the contract-number check,
 * and Omr builds a group of boxes. Soft checks count repeats in the static
 * CheckProvider.softChecker, which the constructor clears before each test.
 */
using System.Linq;
using CALLAREL.eFlow.Alvenix;
using eFLOW;
using TiS.Core.eFlowAPI;
using Xunit;

namespace CALLAREL.Tests
{
   public class ValidationFunctionTests
   {
      /// <summary>
      /// Matches the host's field-function signature, so ValidationFunctions method groups can be
      /// passed straight to the helpers.
      /// </summary>
      private delegate void FieldFunction(ITisClientServicesModule csm, ITisFieldData field, string value, ref int result);

      private readonly ValidationFunctions functions = new ValidationFunctions();

      public ValidationFunctionTests()
      {
         CheckProvider.softChecker.Clear();
      }

      /// <summary>Calls the function on a new field as the host does; returns the result and the message shown.</summary>
      private static (int, string) Call(FieldFunction function, string value, Batch batch = null, string name = "Pole")
      {
         batch = batch ?? new Batch();
         TisFieldData field = batch.Field(name, value);
         int result = 0;
         function(batch.Csm, field, field.Contents, ref result);
         // The message is read only on failure because a passing check can leave an earlier
         // message on the rule.
         return (result, result == 0 ? null : field.Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
      }

      [Theory]
      [InlineData("jan@example.cz", 0, 0, null)]
      [InlineData("jan@example", 1, 1, "Nevalidní adresa domény, zkontrolujte tečku.")]
      [InlineData("", 1, 0, null)]
      public void EmailAndDomainAreHardChecks(string value, int email, int domain, string domainMessage)
      {
         // An empty value fails CheckEmail with 1 yet passes CheckDomain with 0.
         Assert.Equal(email, Call(functions.CheckEmail, value).Item1);
         Assert.Equal((domain, domainMessage), Call(functions.CheckDomain, value));
      }

      [Fact]
      public void SoftCheckWarnsUntilTheSameValueIsConfirmedThreeTimes()
      {
         var batch = new Batch();
         TisFieldData field = batch.Field("Domena", "examplecz");
         int result = 0;
         // Five checks of the same value give 1, 1, 1 and then 0 once that value has been
         // confirmed three times.
         var results = Enumerable.Range(0, 5).Select(i =>
         {
            functions.SoftCheckDomain(batch.Csm, field, field.Contents, ref result);
            return result;
         }).ToArray();

         Assert.Equal(new[] { 1, 1, 1, 0, 0 }, results);
         Assert.Equal("Nevalidní adresa domény, zkontrolujte tečku.", field.Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));

         // A changed value starts a new count and is warned about again.
         field.Contents = "examplesk";
         functions.SoftCheckDomain(batch.Csm, field, field.Contents, ref result);
         Assert.Equal(1, result);
         // An ICO check on another field of the same batch runs in between. The dotted example.sk
         // then passes at once, while the rule keeps the message of the last failure.
         Call(functions.SoftCheckICO, "2559664", batch, "ICO");
         field.Contents = "example.sk";
         functions.SoftCheckDomain(batch.Csm, field, field.Contents, ref result);
         Assert.Equal(0, result);
         Assert.Equal("Nevalidní adresa domény, zkontrolujte tečku.", field.Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
         // A separate Web field in the same batch passes with a valid domain.
         Assert.Equal(0, Call(functions.SoftCheckDomain, "example.cz", batch, "Web").Item1);
      }

      /// <summary>
      /// 0000000019 passes and 0000000018 fails the modulo; six zeros pass, four fail on length and
      /// a dash fails as non-numeric. 12?4 returns 0 even though 0000, also four characters long,
      /// fails on length.
      /// </summary>
      [Theory]
      [InlineData("0000000019", 0, null)]
      [InlineData("0000000018", 1, "Chybné číslo účtu (modulo 11).")]
      [InlineData("000000", 0, null)]
      [InlineData("0000", 1, "Číslo účtu má délku různou od 6-ti znaků.")]
      [InlineData("12-34", 1, "Číslo účtu obsahuje nenumerický znak.")]
      [InlineData("12?4", 0, null)]
      public void SoftCheckBankAccountUsesModulo11(string value, int result, string message)
      {
         Assert.Equal((result, message), Call(functions.SoftCheckBankAccount, value));
      }

      /// <summary>
      /// Worked check digit: weights 8 down to 2 over 2559664 give 16+35+30+45+24+18+8 = 176, and
      /// 176 mod 11 is 0, so the check digit is 1 and 25596641 passes while 25596642 fails.
      /// </summary>
      [Theory]
      [InlineData("25596641", 0, null)]
      [InlineData("25596642", 1, "Chyba kontrolní číslice. Neplatné IČO.")]
      [InlineData("2559664", 1, "Neplatné IČO, Hodnota musí mít 8 číslic.")]
      public void SoftCheckIco(string value, int result, string message)
      {
         Assert.Equal((result, message), Call(functions.SoftCheckICO, value));
      }

      /// <summary>
      /// ddMMyyyy passes unchanged. The comma form passes and is stored with dots as 1.2.2000.
      /// 30022000 fails, since February has no 30th, and is left as typed.
      /// </summary>
      [Theory]
      [InlineData("01022000", 0, "01022000")]
      [InlineData("1,2,2000", 0, "1.2.2000")]
      [InlineData("30022000", 1, "30022000")]
      public void SoftCheckDateReadsDdMMyyyyAndCommas(string value, int result, string stored)
      {
         var batch = new Batch();
         Assert.Equal(result, Call(functions.SoftCheckDate, value, batch, "Datum").Item1);
         Assert.Equal(stored, batch.Form.get_Field("Datum").Contents);
      }

      /// <summary>
      /// 9002015671 passes because it is 11 × 818365061, while 9002015674 fails the modulo. Months
      /// 52 and 22 are accepted. Nine digits pass for year 53 but not 54, ten digits with year 40
      /// fail on the year, and day 30 in month 02 fails the date. A leading plus sign fails the
      /// format.
      /// </summary>
      [Theory]
      [InlineData("9002015671", null)]
      [InlineData("9052015676", null)]
      [InlineData("9022015673", null)]
      [InlineData("0001010010", null)]
      [InlineData("530101123", null)]
      [InlineData("540101123", "Chybný rok v rodném čísle.")]
      [InlineData("4002015671", "Chybný rok v rodném čísle.")]
      [InlineData("9002015674", "Chybné rodné číslo. Nesouhlasí modulo.")]
      [InlineData("9002305675", "Chybné datum v rodném čísle.")]
      [InlineData("12345", "Chybný formát rodného čísla. Rodné číslo je 9 nebo 10 číslic.")]
      [InlineData("+50101123", "Chybný formát rodného čísla. Rodné číslo je 9 nebo 10 číslic.")]
      public void SoftCheckRcChecksTheBirthNumber(string value, string message)
      {
         Assert.Equal((message == null ? 0 : 1, message), Call(functions.SoftCheckRC, value));
      }

      /// <summary>Form1 (first page, type firstType) holds CisloSmlouvy; Form2 of type secondType holds the checked field.</summary>
      private (int, string) CheckContract(string firstType, string secondType, string fieldName, string value)
      {
         var batch = new Batch(firstType, 2);
         batch.Field("CisloSmlouvy", "1234567899");
         var form2 = (TisFormData)batch.Collection.Forms.CreateNew("Form2");
         form2.FormType = secondType;
         form2.AddPageLink(batch.Page(1));
         TisFieldData field = form2.AddFieldGroup("Form2_G").AddField(fieldName, value, batch.Page(1));
         int result = 0;
         functions.SoftCheckCisloSmlouvy(batch.Csm, field, value, ref result);
         return (result, result == 0 ? null : field.Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
      }

      /// <summary>
      /// With an SML_1 second form, CisloSmlouvy2 must equal the page-one value; a mismatch names
      /// form 0 and that value, other field names are not checked, and a non-SML first form is an
      /// error. With an SML second form, the number's own check digit is tested: 1234567890 fails,
      /// 3000000004 passes, and 5 returns 2 with a general error.
      /// </summary>
      [Theory]
      [InlineData("SML", "SML_1", "CisloSmlouvy2", "1234567899", 0, null)]
      [InlineData("SML", "SML_1", "CisloSmlouvy2", "1234567880", 1, "Číslo smlouvy je odlišné od čísla uvedeného na první straně formuláře (Form číslo 0). Prosím zkontrolujte číslice. Hodnota na první straně: 1234567899")]
      [InlineData("SML", "SML_1", "Jine", "1234567880", 0, null)]
      [InlineData("JINY", "SML_1", "CisloSmlouvy2", "1234567899", 1, "Chyba: Predchozi formular neni typu SML. Zkontrolujte vystup z kodaku!")]
      [InlineData("SML", "SML", "CisloSmlouvy2", "1234567890", 1, "Chyba v kontrolním číslu.")]
      [InlineData("SML", "SML", "CisloSmlouvy2", "3000000004", 0, null)]
      [InlineData("SML", "SML", "CisloSmlouvy2", "5", 2, "Při validaci došlo k chybě.")]
      public void SoftCheckCisloSmlouvyChecksDigitAndFirstPage(string firstType, string secondType, string field, string value, int result, string message)
      {
         Assert.Equal((result, message), CheckContract(firstType, secondType, field, value));
      }

      /// <summary>A group of three OMR boxes; the first is the one validated.</summary>
      private (int, string, string) Omr(FieldFunction function, params string[] values)
      {
         // Boxes are named Box0, Box1 and so on. Only the first is validated, and the returned
         // string joins every box afterwards, so changes to the other boxes show.
         var batch = new Batch();
         var fields = values.Select((v, i) => batch.Field("Box" + i, v)).ToArray();
         int result = 0;
         function(batch.Csm, fields[0], values[0], ref result);
         return (result, string.Join("", fields.Select(f => f.Contents)), result == 0 ? null : fields[0].Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
      }

      [Fact]
      public void OmrChecksAcceptOneMarkInTheGroup()
      {
         // CheckOMR leaves the other boxes alone and fails on a second mark or on a value other
         // than 0 or 1. CheckOMRAndSetOtherZero zeroes the others on success, turning 111 into
         // 100, but changes nothing when its own value is invalid.
         Assert.Equal((0, "100", null), Omr(functions.CheckOMR, "1", "0", "0"));
         Assert.Equal((1, "110", "Chyba, v této skupině je povolen pouze jeden výběr."), Omr(functions.CheckOMR, "1", "1", "0"));
         Assert.Equal((1, "x00", "Povolená hodnota je: 0, 1"), Omr(functions.CheckOMR, "x", "0", "0"));
         Assert.Equal((0, "100", null), Omr(functions.CheckOMRAndSetOtherZero, "1", "1", "1"));
         Assert.Equal((1, "x11", "Povolená hodnota je: 0, 1"), Omr(functions.CheckOMRAndSetOtherZero, "x", "1", "1"));
      }

      /// <summary>
      /// Each case uses a new batch, yet the passing row still expects the exactly-one message, so
      /// the message is written even on success. One mark passes, two or none fail, and a
      /// non-binary box is named in the message.
      /// </summary>
      [Theory]
      [InlineData("010", 0, "Ve skupině musí byt vybraná pravě jedná hodnota.")]
      [InlineData("011", 1, "Ve skupině musí byt vybraná pravě jedná hodnota.")]
      [InlineData("000", 1, "Ve skupině musí byt vybraná pravě jedná hodnota.")]
      [InlineData("0x1", 1, "V poli Box1 je neplatná hodnota. Povolené jsou pouze 0 a 1")]
      public void OmrGroupNeedsExactlyOneMark(string values, int result, string message)
      {
         var batch = new Batch();
         for (int i = 0; i < values.Length; i++)
            batch.Field("Box" + i, values[i].ToString());
         // Starting at -1 shows the function writes a result in every case.
         int groupResult = -1;

         new GroupValidationFunctions().CheckOMRGroup(batch.Csm, batch.Group, ref groupResult);

         Assert.Equal(result, groupResult);
         Assert.Equal(message, batch.Group.SetupFieldGroup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
      }
   }
}
