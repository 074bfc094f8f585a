/*
 * Exercises dictionary-backed validation: the soft city check, name scores, dictionary-word
 * suggestions on a miss, minimum-occurrence conditions and OMR sums. The constructor writes an SML
 * form definition, mapping field Mesto to dictionary Mesta with 15 minimum occurrences and Obce to
 * Obec with 25. It then initialises DefConfig from that folder, so every test here reads the same
 * definition. It also asserts that a dictionary connection string is configured, since the lookups
 * need the dictionary database.
 */
using CALLAREL.eFlow.Alvenix;
using CALLAREL.eFlow.ValidationUtility;
using Xunit;

namespace CALLAREL.Tests
{
   public class DictionaryTests
   {
      public DictionaryTests()
      {
         Assert.NotNull(DictionaryServer.ConnectionString);
         // The soft-check store is static, so warnings counted by other tests would otherwise
         // change the results here.
         eFLOW.CheckProvider.softChecker.Clear();
         // The dictionary name for Mesto carries surrounding spaces, so the Mesto lookups below
         // pass only if configured values are trimmed.
         FormDefinition.Write("SML", "<Row><Cell><Data>FieldName</Data></Cell><Cell><Data>DictionaryName</Data></Cell><Cell><Data>MinOccurrences</Data></Cell></Row>" +
            "<Row><Cell><Data>Mesto</Data></Cell><Cell><Data> Mesta </Data></Cell><Cell><Data>15</Data></Cell></Row>" +
            "<Row><Cell><Data>Obce</Data></Cell><Cell><Data>Obec</Data></Cell><Cell><Data>25</Data></Cell></Row>");
         DefConfig.Initialize(FormDefinition.Folder, "SML");
      }

      [Theory]
      [InlineData("Praha", 0, null)]
      [InlineData("praha", 0, null)]
      [InlineData("Ostrava", 2, "Hodnota není ve slovníku.")]
      public void SoftCheckCityLooksUpTheObecDictionary(string city, int expected, string message)
      {
         var batch = new Batch();
         var field = batch.Field("Obec", city);
         int result = 0;

         // Result 0 means the city was found, in any letter case; 2 is a miss, and the message
         // then sits on the field's first linked rule.
         new ValidationFunctions().SoftCheckCity(batch.Csm, field, city, ref result);

         Assert.Equal(expected, result);
         Assert.Equal(message, field.Setup.get_LinkedRuleByIndex(0).GetParameter("InvalidMessage"));
      }

      [Fact]
      public void NameScoreCountsFrequentNamesIgnoringAccents()
      {
         var functions = new ValidationFunctions();

         // Both scores are expected to be 60, for the accent-free JIRI and the accented Řídký
         // alike.
         Assert.Equal(60, functions.GetPC_Jmeno("JIRI", 0));
         Assert.Equal(60, functions.GetNC_Jmeno("Řídký", 0));
      }

      [Fact]
      public void UniversalDictionaryFromDefSuggestsTheDictionaryWord()
      {
         string hit = "brno", miss = "runtá", accents = "bruntal";

         // A hit gives an empty message. A miss gives the not-in-dictionary message and replaces
         // the ref value with the closest dictionary word in upper case, so runtá becomes BRUNTÁL;
         // the lower-case field name mesto still finds its definition row.
         Assert.Equal("", Validation.ValidateUniversalDictionaryFromDef("SML", "Mesto", new CALLARELConfigConstants(), ref hit));
         Assert.Equal("Tato hodnota není ve slovníku.", Validation.ValidateUniversalDictionaryFromDef("SML", "mesto", new CALLARELConfigConstants(), ref miss));
         Assert.Equal("BRUNTÁL", miss);
         // Only the rewrite is checked here: the accent-free bruntal comes back as BRUNTÁL.
         Validation.ValidateUniversalDictionaryFromDef("SML", "Mesto", new CALLARELConfigConstants(), ref accents);
         Assert.Equal("BRUNTÁL", accents);
         // Ulice has no row in the definition, so its configuration value is null.
         Assert.Null(DefConfig.GetConfigValue("SML", "DictionaryName", "Ulice"));
      }

      [Fact]
      public void ConditionValidationsNeedEnoughOccurrences()
      {
         var constants = new CALLARELConfigConstants();
         string values = "brno,  bruntal", oneValue = "brno", rare = "Praha", diacritics = "plzen";

         // With true, the comma-separated list is checked item by item and the message names the
         // failing item by position. Every item is trimmed, upper-cased or replaced, then rejoined
         // with bare commas.
         Assert.Equal("2. hodnota není ve slovníku", Validation.ValidateUniversalDictionaryFromDefMoreValuesCondition("SML", "Mesto", constants, true, ref values));
         Assert.Equal("BRNO,BRUNTÁL", values);
         Assert.Equal("", Validation.ValidateUniversalDictionaryFromDefMoreValuesCondition("SML", "Mesto", constants, false, ref oneValue));
         // Obce requires 25 occurrences. Under STRICT, Praha fails and is left as typed; under
         // DIACRITICS, plzen fails but is replaced by PLZEŇ.
         Assert.Equal("Tato hodnota není ve slovníku.", Validation.ValidateUniversalDictionaryFromDefCondition("SML", "Obce", constants, DictionaryValidationType.STRICT, ref rare));
         Assert.Equal("Praha", rare);
         Assert.Equal("Tato hodnota není ve slovníku.", Validation.ValidateUniversalDictionaryFromDefCondition("SML", "Obce", constants, DictionaryValidationType.DIACRITICS, ref diacritics));
         Assert.Equal("PLZEŇ", diacritics);
         // Given the occurrence floor directly (15), the lookup returns the suggested word itself.
         Assert.Equal("BRUNTÁL", DictionaryDatabase.GetSimilarWordCondition("Mesta", "bruntal", 15, constants));
      }

      [Theory]
      [InlineData("11", "")]
      [InlineData("4", "Neplatná hodnota, zkontolujte správnost součtu.")]
      [InlineData("16", "Hodnota překročila maximum.")]
      public void OmrSumIsMadeOfDictionaryValues(string value, string expected)
      {
         // Each value must give the same message with and without the optional trailing flag: 11
         // passes, 4 fails the sum check and 16 exceeds the maximum.
         Assert.Equal(expected, Validation.ValidateOmr("Vzdelani", ref value, new CALLARELConfigConstants()));
         Assert.Equal(expected, Validation.ValidateOmr("Vzdelani", ref value, new CALLARELConfigConstants(), true));
      }

      [Fact]
      public void OmrByDictionaryTakesEachListedValue()
      {
         // Comma-separated 1 and 8 are accepted, while 1 3 is rejected with the sum message.
         Assert.Equal("", Validation.ValidateOmrByDictionary("SML", "Vzdelani", "1, 8", new CALLARELConfigConstants()));
         Assert.Equal("Neplatná hodnota, zkontolujte správnost součtu.", Validation.ValidateOmrByDictionary("SML", "Vzdelani", "1 3", new CALLARELConfigConstants()));
      }
   }
}
