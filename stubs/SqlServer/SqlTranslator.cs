// Stand-in for SQL Server (not available here): rewrites the T-SQL the plug-in sends into SQLite:
// + between strings, COLLATE ..._CI_AI (ignoring case and accents) and ..._CI_AS (ignoring case),
// LIKE, and string columns that compare ignoring case as the server's default collation does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
   public static class SqlTranslator
   {
      private static readonly Regex Tokens = new Regex(@"N?'(?:[^']|'')*'|\[[^\]]*\]|[A-Za-z_@#][\w@#$]*(?:\.[A-Za-z_][\w$]*)*|\d+(?:\.\d+)?|<>|<=|>=|!=|\|\||--[^\n]*|\S", RegexOptions.Compiled);
      private static readonly string[] LikeOperandEnds = { "AND", "OR", "ORDER", "GROUP", "HAVING", "ESCAPE", ";" };
      private static bool registered;

      /// <summary>Registers the collations and the LIKE function with SQLite (before a connection opens).</summary>
      public static void Register()
      {
         if (registered) return;
         SqliteFunction.RegisterFunction(typeof(CaseInsensitive));
         SqliteFunction.RegisterFunction(typeof(CaseAndAccentInsensitive));
         SqliteFunction.RegisterFunction(typeof(Like));
         registered = true;
      }

      public static string Translate(string sql)
      {
         var statements = new List<string>();
         var statement = new List<string>();
         foreach (Match m in Tokens.Matches(sql))
         {
            if (m.Value.StartsWith("--")) continue;
            if (m.Value == ";")
            {
               statements.Add(TranslateStatement(statement));
               statement = new List<string>();
            }
            else statement.Add(m.Value);
         }
         statements.Add(TranslateStatement(statement));
         return string.Join(";\n", statements.Where(s => s.Length > 0));
      }

      private static string TranslateStatement(List<string> t)
      {
         for (int i = 0; i < t.Count; i++)
         {
            if (t[i].StartsWith("N'")) t[i] = t[i].Substring(1);
            else if (t[i].StartsWith("[")) t[i] = "\"" + t[i].Substring(1, t[i].Length - 2) + "\"";
         }
         // Adds IF NOT EXISTS, so creating a table that already exists is skipped without a word
         // here, where SQL Server reports an error.
         if (t.Count > 2 && Is(t[0], "CREATE") && Is(t[1], "TABLE") && !Is(t[2], "IF"))
            t.InsertRange(2, new[] { "IF", "NOT", "EXISTS" });
         // A + becomes || only when a token next to it is a string literal, so two string columns
         // joined with + are added as numbers by SQLite, while SQL Server concatenates them.
         for (int i = 0; i < t.Count; i++)
         {
            if (Is(t[0], "CREATE") && Regex.IsMatch(t[i], "^n?(var)?char$", RegexOptions.IgnoreCase))
            {
               int end = i + 1 < t.Count && t[i + 1] == "(" ? t.IndexOf(")", i) : i;
               t.InsertRange(end + 1, new[] { "COLLATE", "CI_AS" });
            }
            else if (t[i] == "+" && i > 0 && i + 1 < t.Count && (IsString(t[i - 1]) || IsString(t[i + 1]))) t[i] = "||";
         }
         for (int i = t.Count - 1; i > 0; i--)
         {
            if (Is(t[i], "LIKE")) RewriteLike(t, i);
         }
         for (int i = 0; i < t.Count - 1; i++)
         {
            if (Is(t[i], "COLLATE")) t[i + 1] = Collation(t[i + 1]);
         }
         return string.Join(" ", t);
      }

      /// <summary>left [COLLATE c] LIKE right  becomes  tsql_like(left, right, accentInsensitive).</summary>
      private static void RewriteLike(List<string> t, int like)
      {
         // The left operand is a single token, or a bracketed group with an optional name before
         // it. So in a + b LIKE p only b is matched, whereas SQL Server matches the whole sum;
         // likewise NOT LIKE ends up with NOT as the left operand.
         int leftEnd = like - 1;
         bool ai = false;
         if (leftEnd > 1 && Is(t[leftEnd - 1], "COLLATE"))
         {
            ai = Collation(t[leftEnd]) == "CI_AI";
            leftEnd -= 2;
         }
         int leftStart = leftEnd;
         if (t[leftEnd] == ")")
         {
            for (int depth = 0; ; leftStart--)
            {
               depth += t[leftStart] == ")" ? 1 : t[leftStart] == "(" ? -1 : 0;
               if (depth == 0) break;
            }
            if (leftStart > 0 && Regex.IsMatch(t[leftStart - 1], @"^[A-Za-z_]\w*$")) leftStart--;
         }
         int rightEnd = like + 1;
         for (int depth = 0; rightEnd < t.Count; rightEnd++)
         {
            depth += t[rightEnd] == "(" ? 1 : t[rightEnd] == ")" ? -1 : 0;
            if (depth < 0 || (depth == 0 && LikeOperandEnds.Any(end => Is(t[rightEnd], end)))) break;
         }
         var call = new List<string> { "tsql_like", "(" };
         call.AddRange(t.GetRange(leftStart, leftEnd - leftStart + 1));
         call.Add(",");
         call.AddRange(t.GetRange(like + 1, rightEnd - like - 1));
         call.AddRange(new[] { ",", ai ? "1" : "0", ")" });
         t.RemoveRange(leftStart, rightEnd - leftStart);
         t.InsertRange(leftStart, call);
      }

      private static string Collation(string name)
      {
         // A name that has _CI_ but does not end in _CI_AI, as in one with a further suffix,
         // becomes CI_AS. Names without _CI_, such as case-sensitive ones, keep their SQL Server
         // name, which SQLite rejects unless it defines a collation of that name.
         if (name.EndsWith("_CI_AI", StringComparison.OrdinalIgnoreCase)) return "CI_AI";
         return name.IndexOf("_CI_", StringComparison.OrdinalIgnoreCase) >= 0 ? "CI_AS" : name;
      }

      private static bool Is(string token, string word) => string.Equals(token, word, StringComparison.OrdinalIgnoreCase);

      private static bool IsString(string token) => token.StartsWith("'");

      /// <summary>Upper case; without accents when accentInsensitive.</summary>
      internal static string Fold(string text, bool accentInsensitive)
      {
         if (accentInsensitive)
         {
            text = new string(text.Normalize(NormalizationForm.FormD)
               .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
               .Normalize(NormalizationForm.FormC);
         }
         return text.ToUpperInvariant();
      }

      [SqliteFunction(Name = "CI_AS", FuncType = FunctionType.Collation)]
      private class CaseInsensitive : SqliteFunction
      {
         /// <summary>
         /// Compares the upper-cased strings by code point, so ordering can differ from SQL
         /// Server's linguistic collations.
         /// </summary>
         public override int Compare(string param1, string param2) => string.CompareOrdinal(Fold(param1, false), Fold(param2, false));
      }

      [SqliteFunction(Name = "CI_AI", FuncType = FunctionType.Collation)]
      private class CaseAndAccentInsensitive : SqliteFunction
      {
         public override int Compare(string param1, string param2) => string.CompareOrdinal(Fold(param1, true), Fold(param2, true));
      }

      /// <summary>T-SQL LIKE: % any run, _ one character, [set] and [^set]; ignoring case, and accents when asked.</summary>
      [SqliteFunction(Name = "tsql_like", Arguments = 3, FuncType = FunctionType.Scalar)]
      private class Like : SqliteFunction
      {
         public override object Invoke(object[] args)
         {
            if (args[0] == null || args[0] is DBNull || args[1] == null || args[1] is DBNull) return null;
            bool ai = Convert.ToInt64(args[2]) != 0;
            string value = Fold(Convert.ToString(args[0], CultureInfo.InvariantCulture), ai);
            string pattern = Fold(Convert.ToString(args[1], CultureInfo.InvariantCulture), ai);
            var regex = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
               char c = pattern[i];
               int close = c == '[' ? pattern.IndexOf(']', i + 1) : -1;
               if (c == '%') regex.Append(".*");
               else if (c == '_') regex.Append('.');
               else if (close > i + 1)
               {
                  string set = pattern.Substring(i + 1, close - i - 1);
                  regex.Append(set[0] == '^' ? "[^" + Regex.Escape(set.Substring(1)) + "]" : "[" + Regex.Escape(set) + "]");
                  i = close;
               }
               else regex.Append(Regex.Escape(c.ToString()));
            }
            return Regex.IsMatch(value, regex.Append('$').ToString(), RegexOptions.Singleline) ? 1 : 0;
         }
      }
   }
}
