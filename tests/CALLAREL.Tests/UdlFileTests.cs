/*
 * Checks that the connection string is the line after the comment under [oledb], read from a
 * UTF-16 little-endian file with a byte order mark, and that a file without that section gives
 * null.
 */
using System.IO;
using System.Text;
using CALLAREL.eFlow;
using Xunit;

namespace CALLAREL.Tests
{
   public class UdlFileTests
   {
      [Fact]
      public void ConnectionStringIsTheOledbProviderOfAUnicodeUdlFile()
      {
         string udl = Path.GetTempFileName();
         File.WriteAllText(udl, "[oledb]\r\n; Everything after this line is an OLE DB initstring\r\nProvider=SQLOLEDB.1;Persist Security Info=False;Initial Catalog=Dict\r\n", new UnicodeEncoding(false, true));
         string empty = Path.GetTempFileName();
         File.WriteAllText(empty, "[other]\r\nProvider=X\r\n");

         Assert.Equal("Provider=SQLOLEDB.1;Persist Security Info=False;Initial Catalog=Dict", new UDLFile().GetConnectionString(udl));
         Assert.Null(new UDLFile().GetConnectionString(empty));
      }
   }
}
