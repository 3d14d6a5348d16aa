/*
 * Typed key-value preferences store. Each of int, string, bool, decimal and double has a getter
 * that takes a default value and a matching setter, all keyed by field name; Checkpoint is exposed
 * as well.
 */
namespace Qualatra.Core.Services
{
    public interface IPrefsService
    {
        int GetInt(string fieldName, int defVal = 0);
        void SetInt(string fieldName, int value);
        /// <summary>
        /// The string getter's default is an empty string, while bool defaults to false and int to
        /// 0.
        /// </summary>
        string GetString(string fieldName, string defVal = "");
        void SetString(string fieldName, string value);
        bool GetBool(string fieldName, bool defVal = false);
        void SetBool(string fieldName, bool value);
        /// <summary>
        /// Here default means 0m for decimal, and for double it means 0.0.
        /// </summary>
        decimal GetDecimal(string fieldName, decimal defVal = default);
        void SetDecimal(string fieldName, decimal value);
        double GetDouble(string fieldName, double defVal = default);
        void SetDouble(string fieldName, double value);
        void Checkpoint();
    }
}
