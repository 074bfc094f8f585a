using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;

namespace CALLAREL.eFlow.ValidationUtility
{
    /// <summary>
    /// Работа со словарём из базы данных
    /// </summary>
    internal static class DictionaryDatabase
    {

        //строка подключения к базе данных
        private static string connectionString = string.Empty;
        /// <summary>
        /// Name of the column holding the dictionary name.
        /// </summary>
        private const string DictColumnName = "DictionaryName";


        /// <summary>
        /// Reads the connection string from configuration once and caches it in the static field
        /// for all later calls.
        /// </summary>
        private static void CheckConnectionString(ISCSConfigConstants constants)
        {
            if (connectionString == String.Empty)
            {
                connectionString = CALLARELConfig.GetParamFromConfig("connectionstring_dict", constants);
            }
        }

        /// <summary>
        /// Получение списка значений для словарей
        /// </summary>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <returns>Возвращает список значений словарей OMR</returns>
        public static Dictionary<string, int[]> GetDictDataOmr(ISCSConfigConstants constants)
        {
            CheckConnectionString(constants);

            List<string> dictionaries = new List<string>();
            //словарь в памяти
            Dictionary<string, int[]> currentDictionary = new Dictionary<string, int[]>();
            int[] dictionaryValue;

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                //получаем все возможные значения поля FieldName (все доступные словари) из таблицы OmrJapanDictionary

                SqlCommand cmd = new SqlCommand("SELECT DISTINCT FieldName FROM OmrJapanDictionary ORDER BY FieldName");
                cmd.Connection = connection;
                SqlDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // All field names are read before the second query, since one connection can
                    // have only one open reader at a time.
                    dictionaries.Add(reader.GetValue(0).ToString());
                }
                reader.Close();

                //получаем все значения одного словаря (столбец Kod) из таблицы  OmrJapanDictionary                    
                cmd = new SqlCommand("SELECT Kod FROM OmrJapanDictionary WHERE FieldName = @name", connection);
                // One command is reused for every dictionary; only the parameter value changes per
                // loop.
                cmd.Parameters.AddWithValue("@name", "");
                foreach (string dictionary in dictionaries)
                {
                    cmd.Connection = connection;
                    cmd.Parameters["@name"].Value = dictionary;

                    reader = cmd.ExecuteReader();

                    List<int> values = new List<int>();

                    while (reader.Read())
                    {
                        string value = Convert.ToString(reader.GetValue(0));
                        // Kod is trimmed and parsed as an integer, so a non-numeric value throws
                        // FormatException.
                        values.Add(System.Convert.ToInt32(value.Trim()));
                    }
                    reader.Close();
                    dictionaryValue = values.ToArray();
                    Array.Sort<int>(dictionaryValue);
                    currentDictionary.Add(dictionary, dictionaryValue);
                }
                return currentDictionary;

            }
        }

        /// <summary>
        /// Проверяет соответствие значения value значениям словаря.
        /// </summary>
        /// <param name="dictionaryName">Имя словаря для проверки</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <param name="value">строка для поиска</param>
        /// <returns>
        /// Если найдено полное соответствие, возвращает true в value полностью находит в value совпадение,
        /// если найдено неполное соответсвие возвращает false
        /// </returns>
        public static bool Validate(string dictionaryName, ISCSConfigConstants constants, ref string value)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(
                    @"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (Dictionary.Value = @value) AND (DictionaryList.Name = @name)"
                    , connection);
                cmd.Parameters.AddWithValue("@value", value);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                SqlDataReader myReader = cmd.ExecuteReader();
                //если найдена единственная запись, возвращаем true
                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        myReader.Close();
                        return false;
                    }
                    myReader.Close();
                    value = temp;
                    return true;
                }
                else
                {
                    myReader.Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Проверяет соответствие значения value значениям словаря.
        /// </summary>
        /// <param name="dictionaryName">Имя словаря для сравнения</param>
        /// <param name="value">Значение для сравнения</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <returns></returns>
        public static string GetSimilarWord(string dictionaryName, string value, ISCSConfigConstants constants)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                //WARNING! SQL SERVER SPEND TIME FOR 'LIKE' SEARCH!!!

                SqlCommand cmd = new SqlCommand(@"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value LIKE '%' + @pattern + '%')"
                 , connection);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                cmd.Parameters.AddWithValue("@pattern", value.Replace(" ", "%"));
                SqlDataReader myReader = cmd.ExecuteReader();
                //если найден единственный вариант возвращаем его
                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        // Returning here leaves the reader open; the using block still disposes
                        // the connection.
                        return value;
                    }
                    else { return temp; }
                }
                else
                {
                    myReader.Close();
                    //если не найдено соответствие, используем слабую диактритику (такая грамматика хранится в базе данных Dictionary)
                    cmd = new SqlCommand(@"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value COLLATE SQL_Latin1_General_CP1_CI_AI LIKE '%' + @pattern + '%')"
                    , connection);
                    cmd.Parameters.AddWithValue("@name", dictionaryName);
                    cmd.Parameters.AddWithValue("@pattern", value.Replace(" ", "%"));
                    myReader = cmd.ExecuteReader();
                    if (myReader.Read())
                    {
                        string temp = myReader.GetString(0).ToUpper();
                        if (myReader.Read())
                        {
                            return value;
                        }
                        else { return temp; }
                    }
                    else
                    {
                        //если вариант не найден, возвращаем оригинальное значение (не из базы данных)
                        myReader.Close();
                        return value;
                    }
                }
            }
        }

        /// <summary>
        /// То же самое, что и GetSimilarWord - за тем только исключением, что окончательная верификация введённых значений проходит только при чётком совпадении
        /// диактритики. Ограничение было наложено из-за проверки данных по классификации на соответствие обозначенному типу документа.
        /// </summary>        
        /// <param name="dictionaryName">Имя словаря для сравнения</param>
        /// <param name="value">Значение для сравнения</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <returns></returns>
        public static string GetSimilarWordDiacritics(string dictionaryName, string value, ISCSConfigConstants constants)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                SqlCommand cmd = new SqlCommand(
                    @"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value COLLATE SQL_Latin1_General_CP1_CI_AI LIKE @pattern)", connection);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                cmd.Parameters.AddWithValue("@pattern", value ?? string.Empty);
                SqlDataReader myReader = cmd.ExecuteReader();
                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        return value;
                    }
                    else { return temp; }
                }
                else
                {
                    myReader.Close();
                    return value;
                }
            }
        }

        /// <summary>
        /// Проверка столбца value на соответствие словарю
        /// </summary>
        /// <param name="dictionaryName">Имя словаря, с которым сравнивается значение</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <param name="occurrences">Значение поля встречаемости</param>
        /// <param name="value">Значение столбца для сравнения</param>
        /// <returns>Возвращает результат сравнения. True - совпадение столбца со значением в словаре, false - нет</returns>
        public static bool ValidateCondition(string dictionaryName, ISCSConfigConstants constants, int occurrences, ref string value)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                SqlCommand cmd = new SqlCommand(
                    @"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (Dictionary.Value = @value) AND (DictionaryList.Name = @name) AND (Original = 1 OR Occurrences >= @occurrences )"
                    , connection);
                cmd.Parameters.AddWithValue("@value", value);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                cmd.Parameters.AddWithValue("@occurrences", occurrences);
                SqlDataReader myReader = cmd.ExecuteReader();

                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        myReader.Close();
                        return false;
                    }
                    myReader.Close();
                    value = temp;
                    return true;
                }
                else
                {
                    myReader.Close();

                    return false;
                }
            }
        }

        /// <summary>
        /// Получение из словаря корректного значения
        /// </summary>
        /// <param name="dictionaryName">Имя словаря, с которого нужно сравнить. </param>
        /// <param name="value">Значение для сравнения</param>
        /// <param name="occurrences">Значение поля встречаемости</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <returns>возвращает наиболее подходящий вариант, найденныый в словаре, для сравнения. Если вариант не найден, то возвращается исходное значение</returns>
        public static string GetSimilarWordCondition(string dictionaryName, string value, int occurrences, ISCSConfigConstants constants)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                //WARNING! SQL SERVER SPEND TIME FOR 'LIKE' SEARCH!!!

                SqlCommand cmd = new SqlCommand(@"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value LIKE '%' + @pattern + '%') AND (Original = 1 OR Occurrences >= @occurrences )"
                 , connection);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                cmd.Parameters.AddWithValue("@pattern", value.Replace(" ", "%"));
                cmd.Parameters.AddWithValue("@occurrences", occurrences);
                SqlDataReader myReader = cmd.ExecuteReader();

                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        return value;
                    }
                    else { return temp; }
                }
                else
                {
                    myReader.Close();
                    //Если не найдено, то ищем без диактритики

                    cmd = new SqlCommand(@"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value COLLATE SQL_Latin1_General_CP1_CI_AI LIKE '%' + @pattern + '%') AND (Original = 1 OR Occurrences >= @occurrences )"
                    , connection);
                    cmd.Parameters.AddWithValue("@name", dictionaryName);
                    cmd.Parameters.AddWithValue("@pattern", value.Replace(" ", "%"));
                    cmd.Parameters.AddWithValue("@occurrences", occurrences);
                    myReader = cmd.ExecuteReader();

                    if (myReader.Read())
                    {
                        string temp = myReader.GetString(0).ToUpper();
                        if (myReader.Read())
                        {
                            return value;
                        }
                        else { return temp; }
                    }
                    else
                    {
                        myReader.Close();

                        //Если не найдено, то возвращаем исходное значение

                        return value;
                    }
                }
            }
        }

        /// <summary>
        /// Получение из словаря корректного значения
        /// </summary>
        /// <param name="dictionaryName">Имя словаря, с которого нужно сравнить. </param>
        /// <param name="value">Значение для сравнения</param>
        /// <param name="occurrences">Значение поля встречаемости</param>
        /// <param name="constants">Ссылка на интерфейс, контролирующий доступ к константам навигации</param>
        /// <returns>возвращает наиболее подходящий вариант, найденныый в словаре, для сравнения. Если вариант не найден, то возвращается исходное значение</returns>
        public static string GetSimilarWordDiacriticsCondition(string dictionaryName, string value, int occurrences, ISCSConfigConstants constants)
        {
            CheckConnectionString(constants);

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlCommand cmd = new SqlCommand(
                    @"SELECT Dictionary.Value
            FROM Dictionary INNER JOIN
            DictionaryList ON Dictionary.ID_dict = DictionaryList.ID
            WHERE (DictionaryList.Name = @name) AND (Dictionary.Value COLLATE SQL_Latin1_General_CP1_CI_AI LIKE @pattern) AND (Original = 1 OR Occurrences >= @occurrences )
            GROUP BY Dictionary.Value"
                    , connection);
                cmd.Parameters.AddWithValue("@name", dictionaryName);
                cmd.Parameters.AddWithValue("@pattern", value ?? string.Empty);
                cmd.Parameters.AddWithValue("@occurrences", occurrences);
                SqlDataReader myReader = cmd.ExecuteReader();
                if (myReader.Read())
                {
                    string temp = myReader.GetString(0).ToUpper();
                    if (myReader.Read())
                    {
                        return value;
                    }
                    else { return temp; }
                }
                else
                {
                    myReader.Close();
                    return value;
                }
            }
        }

    }
}
