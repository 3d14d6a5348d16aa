/*
 * Keeps named settings as Preference records in IDataService and finds them by PrefName. Each
 * typed getter and setter queries the first record with that name, so one record holds a name's
 * int, string, bool, decimal and double values together. Getters fall back to defVal only when no
 * record exists or the query throws. Setters insert a record when none exists and otherwise update
 * it. Every getter and setter discards any exception.
 */
using System;
using System.Linq;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Services.Data;

namespace Qualatra.Core.Services
{
    public class PrefsService : IPrefsService
    {
        /// <summary>
        /// This is the class's only state; every call queries it afresh and nothing is cached.
        /// </summary>
        private readonly IDataService dataService;

        public PrefsService(IDataService dataService)
        {
            this.dataService = dataService;
        }

        /// <summary>
        /// If another setter created the record, this returns its IntValue as stored, not defVal.
        /// Example: GetInt("x", 5) gives 5 while no record exists, then 3 after SetInt("x", 3).
        /// </summary>
        public int GetInt(string fieldName, int defVal = 0)
        {
            try
            {
                // If several records share the name, only the first one that Get yields is read.
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                    return pref.IntValue;
            }
            catch (Exception ex)
            { }
            return defVal;
        }
        /// <summary>
        /// Writes only when the value changes: calling SetInt("x", 3) twice gives one Add and no
        /// Update.
        /// </summary>
        public void SetInt(string fieldName, int value)
        {
            // Failures in the lookup, Add or Update are discarded, so callers cannot tell whether
            // the value was stored.
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref == null)
                {
                    dataService.Add(new Preference { PrefName = fieldName, IntValue = value });
                }
                else if (pref.IntValue != value)
                {
                    pref.IntValue = value;
                    dataService.Update(pref);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// If another setter created the record, this returns its StringValue, which need not equal
        /// defVal.
        /// </summary>
        public string GetString(string fieldName, string defVal = "")
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                    return pref.StringValue;
            }
            catch (Exception ex)
            { }
            return defVal;
        }
        /// <summary>
        /// The != test is ordinal, so a change of case alone triggers Update.
        /// </summary>
        public void SetString(string fieldName, string value)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref == null)
                {
                    dataService.Add(new Preference { PrefName = fieldName, StringValue = value });
                }
                else if (pref.StringValue != value)
                {
                    pref.StringValue = value;
                    dataService.Update(pref);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// A stored false and a missing record both return false when defVal is left at its
        /// default.
        /// </summary>
        public bool GetBool(string fieldName, bool defVal = false)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                    return pref.BoolValue;
            }
            catch (Exception ex)
            { }
            return defVal;
        }
        public void SetBool(string fieldName, bool value)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref == null)
                {
                    dataService.Add(new Preference { PrefName = fieldName, BoolValue = value });
                }
                else if (pref.BoolValue != value)
                {
                    pref.BoolValue = value;
                    dataService.Update(pref);
                }
            }
            catch (Exception ex)
            { }
        }

        public decimal GetDecimal(string fieldName, decimal defVal = default)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                    return pref.DecimalValue;
            }
            catch (Exception ex)
            { }
            return defVal;
        }
        /// <summary>
        /// Unlike SetInt, SetString and SetBool, this calls Update even when the value is
        /// unchanged.
        /// </summary>
        public void SetDecimal(string fieldName, decimal value)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref == null)
                {
                    dataService.Add(new Preference { PrefName = fieldName, DecimalValue = value });
                }
                else
                {
                    pref.DecimalValue = value;
                    dataService.Update(pref);
                }
            }
            catch (Exception ex)
            { }
        }
        public double GetDouble(string fieldName, double defVal = default)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                    return pref.DoubleValue;
            }
            catch (Exception ex)
            { }
            return defVal;
        }
        /// <summary>
        /// Has the same effect as SetDecimal with the branches swapped: an unconditional Update if
        /// a record is found, an Add otherwise.
        /// </summary>
        public void SetDouble(string fieldName, double value)
        {
            try
            {
                var pref = dataService.Get<Preference>(p => p.PrefName == fieldName).FirstOrDefault();
                if (pref != null)
                {
                    pref.DoubleValue = value;
                    dataService.Update(pref);
                }
                else
                {
                    pref = new Preference { PrefName = fieldName, DoubleValue = value };
                    dataService.Add(pref);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Has no try/catch, so unlike the getters and setters, any exception from dataService
        /// reaches the caller.
        /// </summary>
        public void Checkpoint()
        {
            dataService.Checkpoint();
        }
    }
}
