// Stand-in for BizTalk Server's Enterprise Single Sign-On client (Microsoft.BizTalk.SSOClient.Interop):
// the configuration store of affiliate applications, kept in a local XML file instead of the SSO
// database. The file is named by the environment variable BIZTALK_SSO_STORE and lists each
// application with the fields defined for it, e.g.
//   <SSOStore><Application name="LDAPApp" identifier="ConfigProperties">
//     <Field name="UserName" value="reader"/><Field name="Password"/></Application></SSOStore>
// A field without a value attribute holds no value.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.BizTalk.SSOClient.Interop
{
    public interface IPropertyBag
    {
        void Read(string propName, out object ptrVar, int errorLog);
        void Write(string propName, ref object ptrVar);
    }

    public class SSOConfigStore
    {
        public const string STORE_SETTING = "BIZTALK_SSO_STORE";

        /// <summary>
        /// Writes every field of the application that holds a value into the bag. The flags are
        /// not used: this store is always the local one.
        /// </summary>
        public void GetConfigInfo(string applicationName, string identifier, int flags, IPropertyBag propertyBag)
        {
            foreach (XElement field in FindApplication(Load(), applicationName, identifier).Elements("Field"))
            {
                XAttribute value = field.Attribute("value");
                if (value != null)
                {
                    object fieldValue = value.Value;
                    propertyBag.Write(field.Attribute("name").Value, ref fieldValue);
                }
            }
        }

        /// <summary>
        /// Reads each field defined for the application from the bag and stores it; a field the
        /// bag has no value for is left without one.
        /// </summary>
        public void SetConfigInfo(string applicationName, string identifier, IPropertyBag propertyBag)
        {
            XDocument store = Load();
            foreach (XElement field in FindApplication(store, applicationName, identifier).Elements("Field"))
            {
                object fieldValue;
                propertyBag.Read(field.Attribute("name").Value, out fieldValue, 0);
                field.SetAttributeValue("value", fieldValue == null ? null : fieldValue.ToString());
            }
            store.Save(StorePath());
        }

        private static string StorePath()
        {
            string path = Environment.GetEnvironmentVariable(STORE_SETTING);
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException(string.Format("The SSO store is not set: the environment variable {0} must name its file.", STORE_SETTING));
            return path;
        }

        private static XDocument Load()
        {
            return XDocument.Load(StorePath());
        }

        private static XElement FindApplication(XDocument store, string applicationName, string identifier)
        {
            XElement application = store.Root.Elements("Application")
                .FirstOrDefault(a => (string)a.Attribute("name") == applicationName && (string)a.Attribute("identifier") == identifier);
            if (application == null)
                throw new ArgumentException(string.Format("The application '{0}' has no configuration '{1}' in the SSO store.", applicationName, identifier));
            return application;
        }
    }
}
