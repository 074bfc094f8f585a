using System.Data.SqlClient;

namespace CALLAREL.eFlow.ValidationUtility
{
    /// <summary>
    /// Интерфейс, реализующий получение значений параметров Controlflags
    /// </summary>
    public interface ISoftCheckConstants
    {
        /// <summary>
        /// Возвращает максимальное допустимое количество ошибок
        /// </summary>
        /// <returns>максимальное допустимое количество ошибок</returns>
        int GetMaxErrors();
    }

    /// <summary>
    /// Тип валидации описанной ниже:
    /// STRICT - Строгий
    /// DIACRITICS - Жёсткий
    /// RIGHT - Правый
    /// BOTH - Обоюдный
    /// </summary>
    public enum DictionaryValidationType { STRICT = 0, DIACRITICS = 1, RIGHT = 2, BOTH = 3 }

    /// <summary>
    ///  Статус валидации рег нрмера
    /// </summary>
    public enum RCStatus
    {
        /// <summary>
        /// Status values for registration number validation; only VALID means success, and the
        /// others name the check that failed.
        /// </summary>
        VALID,
        CISLICEFAIL,
        DATUMFAIL,
        ROKFAIL,
        MODULOFAIL
    }
}
