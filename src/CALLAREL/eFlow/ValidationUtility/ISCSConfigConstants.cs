using System.Xml.XPath;


namespace CALLAREL.eFlow.ValidationUtility
{
    /// <summary>
    /// Интерфейс, дающий возможность получить имя файла конфигурации вендора
    /// </summary>
    public interface ISCSConfigConstants
    {
        /// <summary>
        /// Вовращает имя файла конфигурации вендора
        /// </summary>
        /// <returns></returns>
        string GetConfigFileName();
    }
}
