/*
 * Groups PrintModel entries with two lists of string key-value pairs, Labels and Variables, all
 * created empty by the constructor.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace Qualatra.Core.Entities.Extra
{
    public class PrintModels
    {
        #region Constructors(1) - public

        public PrintModels()
        {
            Variables = new List<KeyValuePair<string, string>>();
            Labels = new List<KeyValuePair<string, string>>();
            Models = new List<PrintModel>();
        }

        #endregion Constructors

        #region Properties(3) - public

        /// <summary>
        /// A list rather than a dictionary, so order is kept and duplicate keys are allowed.
        /// </summary>
        public List<KeyValuePair<string, string>> Labels { get; set; }

        public List<PrintModel> Models { get; set; }

        public List<KeyValuePair<string, string>> Variables { get; set; }

        #endregion Properties
    }
}
