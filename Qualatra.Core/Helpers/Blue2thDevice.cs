/*
 * Holds a name, an address and a default flag as a plain mutable record, where each property reads
 * and writes its own backing field with no checks, so null or empty strings pass through
 * unchanged.
 */
namespace Qualatra.Core.Helpers
{
    public class Blue2thDevice
    {
        private string name;
        private string address;
        private bool isDefault;

        public string Name { 
        
            get
            {
                return this.name;
            }

            set
            {
                name = value;
            }
        }

        public string Address { 

            get
            {
                return this.address;
            }


            set
            {
                address = value;
            }
        }

        /// <summary>
        /// Nothing here limits the flag to one instance, so any number of objects can be marked
        /// default at once.
        /// </summary>
        public bool IsDefault
        {

            get
            {
                return this.isDefault;
            }


            set
            {
                isDefault = value;
            }
        }

    }
}
