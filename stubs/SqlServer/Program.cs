// Stand-in for SQL Server (not available here): starts the TDS server over SQLite.
using System;
using System.Linq;
using System.Threading;

namespace SqlServerStandIn
{
   public static class Program
   {
      /// <summary>Usage: SqlServer.exe PORT DATABASE-FILE|:memory: [SCRIPT.sql|TABLE.csv ...]</summary>
      public static int Main(string[] args)
      {
         if (args.Length < 2)
         {
            Console.Error.WriteLine("usage: SqlServer.exe PORT DATABASE-FILE|:memory: [SCRIPT.sql|TABLE.csv ...]");
            return 2;
         }
         var server = new TdsServer(int.Parse(args[0]), args[1], args.Skip(2).ToArray());
         Console.WriteLine("listening on 127.0.0.1:" + server.Port);
         Thread.Sleep(Timeout.Infinite);
         return 0;
      }
   }
}
