/*
 * One named preference with slots for a string, an int, a double, a decimal and a bool value.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class Preference
    {
        #region Constructors(1) - public

        /// <summary>
        /// Starts both strings empty instead of null; the numeric and bool assignments only restate
        /// their type defaults.
        /// </summary>
        public Preference()
        {
            PrefName = "";
            StringValue = "";
            IntValue = 0;
            DoubleValue = 0;
            DecimalValue = 0.0M;
            BoolValue = false;
        }

        #endregion Constructors

        #region Properties(7) - public

        public int Id { get; set; }

        public string PrefName { get; set; }

        public bool BoolValue { get; set; }

        public decimal DecimalValue { get; set; }

        public double DoubleValue { get; set; }

        public int IntValue { get; set; }

        public string StringValue { get; set; }

        #endregion Properties
    }
}
