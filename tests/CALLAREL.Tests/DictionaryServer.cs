/*
 * Starts one TdsServer per test process with an in-memory database built from
 * DictionaryDatabase.sql, then seeds dictionary rows through SqlClient. The Lazy field runs Start
 * on the first read of ConnectionString, so every test shares one server and one set of rows.
 * Start also rewrites the plug-in's config copy beside the test assembly to point at the new port.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using SqlServerStandIn;

namespace CALLAREL.Tests
{
   /// <summary>
   /// Starts the SQL Server stand-in once for the test process on a free loopback port, points the
   /// plug-in's config copy in the test folder at it, and fills rows through SqlClient.
   /// </summary>
   public static class DictionaryServer
   {
      /// <summary>
      /// Lazy's default mode is thread-safe, so concurrent first reads still run Start once.
      /// </summary>
      private static readonly Lazy<string> connectionString = new Lazy<string>(Start);

      public static string ConnectionString => connectionString.Value;

      private static string Start()
      {
         string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
         // Port 0 is passed in, and the port used below is read back from server.Port.
         var server = new TdsServer(0, ":memory:", Path.Combine(folder, "DictionaryDatabase.sql"));
         AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Dispose();
         string config = Path.Combine(folder, "CALLARELConfig.Alvenix.config");
         File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), @"127\.0\.0\.1,\d+", "127.0.0.1," + server.Port));
         string cs = "Data Source=127.0.0.1," + server.Port + ";User ID=test;Password=test";
         Run(cs, "INSERT INTO DictionaryList (ID, Name) VALUES (@p0, @p1)", 1, "Obec");
         Run(cs, "INSERT INTO DictionaryList (ID, Name) VALUES (@p0, @p1)", 2, "Mesta");
         string word = "INSERT INTO Dictionary (ID, ID_dict, Value, Original, Occurrences) VALUES (@p0, @p1, @p2, @p3, 20)";
         Run(cs, word, 1, 1, "Praha", false);
         Run(cs, word, 2, 1, "Plzeň", true);
         Run(cs, word, 3, 2, "Brno", true);
         Run(cs, word, 4, 2, "Bruntál", true);
         // Adds three Vzdelani rows, with Kod 1, 2 and 8.
         foreach (string kod in new[] { "1", "2", "8" })
            Run(cs, "INSERT INTO OmrJapanDictionary (FieldName, Kod) VALUES (@p0, @p1)", "Vzdelani", kod);
         string name = "INSERT INTO s_dict_Jmena (ID, Jmeno, Source_Count, CALLAREL_Count) VALUES (@p0, @p1, @p2, 1)";
         Run(cs, name, 1, "Jiří", 15);
         Run(cs, name, 2, "Řídký", 3);
         return cs;
      }

      /// <summary>Runs the statement with the values bound in order to @p0, @p1, ...</summary>
      private static void Run(string cs, string sql, params object[] values)
      {
         // Each statement uses its own connection, which is disposed after ExecuteNonQuery.
         using (var connection = new SqlConnection(cs))
         {
            connection.Open();
            var cmd = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
               cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
         }
      }
   }
}
