using System;
using System.Collections.Specialized;
using Microsoft.BizTalk.SSOClient.Interop;

namespace IS.BizTalk.Adapters.LDAP.SSO
{
    /// <summary>
    /// A class implementing 'IPropertyBag' That works with the 'HybridDictionary'
    /// 'IPropertyBag' implementations are available in 'Microsoft.BizTalk.SSOClient.Interop'
    /// </summary>
    public class ConfigurationPropertyBag : IPropertyBag
    {
        /// <summary>
        /// The default HybridDictionary compares keys case-sensitively.
        /// </summary>
        private HybridDictionary properties;
       
        /// <summary>
        /// Initializes a new instance of the PropertyBagImpl Class
        /// </summary>
        internal ConfigurationPropertyBag()
        {
            properties = new HybridDictionary();
        }

       
        /// <summary>
        /// Returns items from a dictionary cast as an object
        /// </summary>
        /// <param name="propName">Property name</param>
        /// <param name="ptrVar">Property value to return</param>
        /// <param name="errLog">Not used</param>
        public void Read(string propName, out object ptrVar, int errLog)
        {
            // A name that is not present yields null rather than an error; errLog is ignored.
            ptrVar = properties[propName];
        }
       
        /// <summary>
        /// Writes to a hybrid dictionary
        /// </summary>
        /// <param name="propName">Property name</param>
        /// <param name="ptrVar">Property Value</param>
        public void Write(string propName, ref object ptrVar)
        {
            // Add throws ArgumentException when the name already exists, so callers must Remove
            // first to overwrite a value.
            properties.Add(propName, ptrVar);
        }

        /// <summary>
        /// Checks if dictionary already contains a property
        /// </summary>
        /// <param name="key">The property value to check for</param>
        /// <returns>True if exists, false if not</returns>
        public bool Contains(string key)
        {
            if (properties.Contains(key))
                return true;
            else 
                return false;
        }

        /// <summary>
        /// Removes a property from dictionary
        /// </summary>
        /// <param name="key">The property value to remove</param>
        public void Remove(string key)
        {
            // Removing a name that is not present does nothing.
            properties.Remove(key);
        }
    }
}
