using CALLAREL.eFlow.Alvenix;
using Xunit;

namespace CALLAREL.Tests
{
   public class StationTests
   {
      [Fact]
      public void ProcessingCleansFieldsAndRoutesToTile()
      {
         var batch = new Batch();
         var domain = batch.Field("Domena", "examplecz");
         var title = batch.Field("TitulPred", "Ing");
         var date = batch.Field("DatumNarozeni", "1.2.1990");
         bool canPut = true;

         new Processing().OnPrePutCollections(batch.Csm, ref canPut);

         Assert.Equal("example.CZ", domain.Contents);
         Assert.Equal("Ing.", title.Contents);
         Assert.Equal("01021990", date.Contents);
         Assert.Equal("Tile", batch.Collection.NextStation);
      }
   }
}
