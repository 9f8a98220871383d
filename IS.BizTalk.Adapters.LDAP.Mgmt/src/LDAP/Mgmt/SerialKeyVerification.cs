/*
 * Checks a license key of the form "payload:signature", both parts Base64, and reports the outcome
 * as a SerialKey. VerifyKey uses ProgramRSA to verify the signature over the encrypted payload
 * with the remote public key, then decrypts the payload into a dash-separated plain key. That key
 * must match an 18-character hash of the customer name, a "PQ" product code and a 4-character
 * checksum of itself. The type letter then decides whether a fixed list of tick values or an
 * expiry time makes the key valid. KeyIsValid wraps VerifyKey and turns any exception into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IS.BizTalk.Adapters.LDAP.Mgmt
{


    /// <summary>
    /// The numbers match the product id passed to VerifyKey, which casts that id to this enum once
    /// the product code in the key matches.
    /// </summary>
    public enum ProductName
    {
        IntegrationManager = 1,
        BizTalkLDAPAdapter = 2
    }

    /// <summary>
    /// VerifyKey fills this in. Only IsValid tells whether the key passed, and the other properties
    /// are set only as far as the checks got before returning.
    /// </summary>
    public class SerialKey
    {
        private ProductName _product;
        private string _customerName;
        private string _key;
        private bool _isTrial;
        private DateTime _expirationDate;
        private bool _isValid;
        private SerialKeyType _type;
        private string _options2;
        private string _options1;

        public ProductName Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product = value;
            }
        }

        public string CustomerName
        {
            get
            {
                return _customerName;
            }
            set
            {
                _customerName = value;
            }
        }

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        public bool IsTrial
        {
            get
            {
                return _isTrial;
            }
            set
            {
                _isTrial = value;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return _expirationDate;
            }
            set
            {
                _expirationDate = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
            }
        }

        
        /// <summary>
        /// Every new key starts invalid, so any path that returns without setting IsValid reports
        /// failure.
        /// </summary>
        public SerialKey(string key)
        {
            this.Key = key;
            this.IsValid = false;

        }
        public SerialKeyType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public string Options2
        {
            get
            {
                return _options2;
            }
            set
            {
                _options2 = value;
            }
        }

        public string Options1
        {
            get
            {
                return _options1;
            }
            set
            {
                _options1 = value;
            }
        }
    }


    public enum SerialKeyType
    {
        Trial = 0,
        Full,
        Rental
    }


    public class SerialKeyVerification
    {


        /// <summary>
        /// Tick counts accepted as part 2 of a full key. They are compared as decimal strings, so a
        /// part 2 with leading zeros or spaces does not match.
        /// </summary>
        private static List<long> importantDates = new List<long>()
        {
            11411767877510000,
            21632698841670000,
            30687732859070000,
            26728914421970000
        };


        #region regexpattern

        /// <summary>
        /// Describes seven dash-separated parts. Part 0 is 'I', two alphanumerics, the type letter
        /// F, T or R at index 3, the option character D, 1, 2 or 3 at index 4, and two letters.
        /// Part 1 is "PQ", six digits and 'S'. Part 2 is digits. Part 3 is 18 alphanumerics. Part 4
        /// is 4 alphanumerics. Part 5 is 'A', two alphanumerics, '3' and a digit. Part 6 is one
        /// alphanumeric and 'S'.
        /// </summary>
        private const string regexPattern = "^I[a-zA-Z0-9]{2}[FTR]{1}[D123]{1}[a-zA-Z]{2}-PQ[0-9]{6}S-(\\d{1,})-([a-zA-Z0-9]{18})-([a-zA-Z0-9]{4})-A[a-zA-Z0-9]{2}3[0-9]-[a-zA-Z0-9]S$";

        #endregion

        /// <summary>
        /// Round-trips the name through UTF-16 bytes, then UTF-8 bytes, and back to a string. For
        /// well-formed input the characters come back the same, while an unpaired surrogate becomes
        /// U+FFFD.
        /// </summary>
        public static string CustomerNameInUTF8(string customerName)
        {

            Encoding u8 = Encoding.UTF8;
            Encoding u16 = Encoding.Unicode;
            byte[] input = u16.GetBytes(customerName);
            byte[] customerNameInUTF8 = Encoding.Convert(u16, u8, input);
            char[] u8Chars = new char[u8.GetCharCount(customerNameInUTF8, 0, customerNameInUTF8.Length)];
            u8.GetChars(customerNameInUTF8, 0, customerNameInUTF8.Length, u8Chars, 0);

            string customerInUTF8 = new string(u8Chars);

            return customerInUTF8;
        }


        
        /// <summary>
        /// Any exception from VerifyKey becomes false. Such exceptions include bad Base64, a failed
        /// decryption, a key with too few parts, or an unparsable expiry number.
        /// </summary>
        public static bool KeyIsValid(int productId, string customerName, string key)
        {
            try
            {
                SerialKey serialkey = VerifyKey(productId, customerName, key);

                if (serialkey.IsValid) return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static SerialKey VerifyKey(int productId, string customerName, string key)
        {
            // These 61 characters (52 letters and the digits 1 to 9, without 0) are the output
            // alphabet for the name hash and the checksum. Each hash byte picks the character at
            // byte % 61.
            string characters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string numbers = "123456789";
            string alphabetAndNumber = characters + numbers;


            ProgramRSA rsa = new ProgramRSA();

            string encryptedKey = key;
            // The payload is the text before the first ':' and the signature is the text after the
            // last one. If there is no ':', both are the whole string, and the signature check
            // then decides the outcome.
            byte[] encryptedData = Convert.FromBase64String(encryptedKey.Split(':').First());
            encryptedKey = key;
            byte[] signatureData = Convert.FromBase64String(encryptedKey.Split(':').Last());

            string rsaDecryptedData = String.Empty;
            // A failed signature check skips decryption entirely and returns an empty, invalid
            // key.
            if (rsa.VerifyHash(encryptedData, signatureData))
            {
                rsaDecryptedData = rsa.DecryptData(encryptedData);
                key = rsaDecryptedData;
                SerialKey verifiedKey = new SerialKey(key);
                // After decryption, the indexes used below are: 0 and 5 for option characters, 1
                // for the product code, 2 for the time value, 3 for the name hash and 4 for the
                // checksum.
                string[] keyParts = key.Split('-');

                // Despite the variable name, this is the 18-character hash of the customer name,
                // not the name itself. Names whose hash is on the blocked list are rejected before
                // any other check.
                string customerInUTF8 = TruncateName(customerName, alphabetAndNumber);
                if (IsTruncatedNameBlocked(customerInUTF8))
                {
                    SerialKey k = new SerialKey(key);
                    k.CustomerName = customerName;
                    k.Type = SerialKeyType.Trial;
                    k.ExpirationDate = DateTime.MinValue;
                    k.IsValid = false;
                    k.Product = ProductName.BizTalkLDAPAdapter;

                    return k;
                }

                if (String.Compare(customerInUTF8, keyParts[3]) != 0)
                {
                    verifiedKey.IsValid = false;
                    return verifiedKey;
                }
                verifiedKey.CustomerName = customerName;

                // For product id 2, "D4" gives "PQ0002", which must equal the first six characters
                // of part 1, such as "PQ0002" taken from "PQ000213S".
                string productValue = String.Format("PQ{0}", productId.ToString("D4"));
                string productInKey = keyParts[1].Substring(0, 6);

                if (String.Compare(productValue, productInKey) != 0)
                {
                    verifiedKey.IsValid = false;
                    return verifiedKey;
                }
                else
                {
                    try
                    {
                        verifiedKey.Product = (ProductName)productId;
                    }
                    catch
                    {
                    }

                }

                // Rebuilds the key with part 4 emptied but its dashes kept, so the parts p0..p6
                // become "p0-p1-p2-p3--p5-p6". The checksum is computed over this string because
                // it cannot include itself.
                string decK = String.Empty;
                for (int i = 0; i < keyParts.Length; i++)
                {
                    if (i == 4)
                    {
                        decK = String.Format("{0}-", decK);
                        continue;
                    }
                    if (decK.Length == 0)
                    {
                        decK = keyParts[i];
                    }
                    else
                    {
                        decK = String.Format("{0}-{1}", decK, keyParts[i]);
                    }
                }

                StringBuilder crcBuild = new StringBuilder();

                string crcCalc = crcBuild.Append(GetCRC(decK, alphabetAndNumber)).ToString();
                string crcGiven = keyParts[4];



                if (String.Compare(crcCalc, crcGiven) != 0)
                {
                    verifiedKey.IsValid = false;
                    return verifiedKey;
                }
                else
                {
                    // Index 3 of the plain key is the type letter. The regex is matched only after
                    // this point, so a key that fails the pattern keeps IsValid false but may
                    // still carry a name and product.
                    if (key[3] == 'F')
                    {
                        // Check valid dates
                        System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(regexPattern);
                        System.Text.RegularExpressions.Match rm = rg.Match(key);

                        if (rm.Success)
                        {

                            verifiedKey.Type = SerialKeyType.Full;
                            string utcTimeString = keyParts[2];
                            // Check if the date is in standardized dates:
                            bool isStandardKey = false;
                            // A full key is valid only when part 2 equals one of the listed tick
                            // values, and it gets no expiration date.
                            foreach (long importantDate in importantDates)
                            {
                                if (importantDate.ToString() == utcTimeString.ToString())
                                {
                                    isStandardKey = true;
                                    break;
                                }
                            }

                            // all is fine:
                            verifiedKey.IsValid = isStandardKey;
                        }





                    }
                    else if (key[3] == 'T' || key[3] == 'R')
                    {
                        // check valid dates

                        System.Text.RegularExpressions.Regex rg = new System.Text.RegularExpressions.Regex(regexPattern);
                        System.Text.RegularExpressions.Match rm = rg.Match(key);

                        if (rm.Success)
                        {
                            verifiedKey.Type = (key[3] == 'T') ? SerialKeyType.Trial : SerialKeyType.Rental;
                            string utcTimeString = keyParts[2];
                            // Part 2 is read as UTC ticks and compared with DateTime.UtcNow.Ticks,
                            // so a trial or rental key is valid strictly before that instant. The
                            // expiration date is set even when the key has expired. A value too
                            // large for long or for DateTime throws out of VerifyKey.
                            DateTime keyExpirationDate = new DateTime(long.Parse(utcTimeString));
                            if (long.Parse(utcTimeString) > DateTime.UtcNow.Ticks)
                            {
                                // all is fine:
                                verifiedKey.IsValid = true;
                            }
                            else
                            {
                                verifiedKey.IsValid = false;
                            }
                            verifiedKey.ExpirationDate = keyExpirationDate;
                        }

                    }

                    // Options are read only from valid keys, and index 4 selects which ones. 'D'
                    // gives none, '1' gives Options1 from characters 1 and 2 of part 0, '2' gives
                    // Options2 from characters 1 and 2 of part 5, and '3' gives both.
                    if (verifiedKey.IsValid)
                    {
                        if (key[4] != 'D')
                        {
                            if (key[4] == '3')
                            {
                                
                                verifiedKey.Options1 = keyParts[0][1].ToString() + keyParts[0][2];
                                verifiedKey.Options2 = keyParts[5][1].ToString() + keyParts[5][2];
                                


                            }
                            else if (key[4] == '1')
                            {
                                verifiedKey.Options1 = keyParts[0][1].ToString() + keyParts[0][2];
                            }
                            else if (key[4] == '2')
                            {
                                verifiedKey.Options2 = keyParts[5][1].ToString() + keyParts[5][2];
                            }
                        }



                    }



                    return verifiedKey;
                }
            }
            else
            {
                // The trace records the product id and customer name, but not the key.
                System.Diagnostics.Trace.WriteLine(String.Format("Integration Manager got an invalid product key for product {0}, customer '{1}'", productId, customerName));
                return new SerialKey("");
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against two fixed 18-character hash values.
        /// </summary>
        private static bool IsTruncatedNameBlocked(string truncatedName)
        {
            if (String.Equals(truncatedName, "3MVkqToOHWaZvNrF4M")
                || String.Equals(truncatedName, "AofiNg79XUNX5oIAT4"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hashes the raw UTF-16 bytes of the name with SHA-512, which gives 64 bytes, and folds
        /// them into 18 bytes. Slot i starts as hash byte i+5 for i &lt; 18. Each later i XORs hash
        /// byte (i+5) % 64 into slot i % 18, so bytes 23..63 and then 0..4 are each used once. Each
        /// slot maps to a character by value % 61: a byte of 200 gives 17, which is 'r'.
        /// </summary>
        private static string TruncateName(string customerName, string alphabetAndNumber)
        {
            System.Security.Cryptography.SHA512CryptoServiceProvider sha512 = new System.Security.Cryptography.SHA512CryptoServiceProvider();
            Byte[] hashValue = sha512.ComputeHash(BaseFunctions.GetBytes(customerName));

            Byte[] truncatedHash = new byte[18];
            int l = hashValue.Length;
            for (int i = 0; i < l; i++)
            {
                if (i < 18)
                {
                    truncatedHash[i] = hashValue[i + 5];
                    continue;
                }

                truncatedHash[i % 18] = (Byte)(truncatedHash[i % 18] ^ (hashValue[(i + 5) % l]));
            }

            char[] alphabetAndNumbers = new char[18];
            l = alphabetAndNumber.Length;
            for (int i = 0; i < 18; i++)
            {
                alphabetAndNumbers[i] = alphabetAndNumber[truncatedHash[i % 18] % l];
            }

            return new string(alphabetAndNumbers);
        }

        /// <summary>
        /// Works like TruncateName but with four slots and no offset. Slots start as hash bytes
        /// 0..3, and bytes 4..63 are XORed into slot i % 4. A folded byte of 255 gives 255 % 61 =
        /// 11, which is 'l'.
        /// </summary>
        private static char[] GetCRC(string key, string alphabetAndNumber)
        {
            System.Security.Cryptography.SHA512CryptoServiceProvider sha512 = new System.Security.Cryptography.SHA512CryptoServiceProvider();
            Byte[] hashValue = sha512.ComputeHash(BaseFunctions.GetBytes(key));

            Byte[] truncatedHash = new byte[4];
            int l = hashValue.Length;
            for (int i = 0; i < l; i++)
            {
                if (i < 4)
                {
                    truncatedHash[i] = hashValue[i];
                    continue;
                }

                truncatedHash[i % 4] = (Byte)(truncatedHash[i % 4] ^ (hashValue[i % l]));
            }

            char[] alphabetAndNumbers = new char[4];
            l = alphabetAndNumber.Length;
            for (int i = 0; i < 4; i++)
            {
                alphabetAndNumbers[i] = alphabetAndNumber[truncatedHash[i % 4] % l];
            }

            return alphabetAndNumbers;
        }

    }
}
