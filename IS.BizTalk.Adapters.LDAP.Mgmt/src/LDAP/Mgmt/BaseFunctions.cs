/*
 * Holds small helpers for URIs, converting seconds to milliseconds and copying raw UTF-16 bytes,
 * plus an RSA helper that checks SHA-512 signatures and decrypts data. SerialKeyVerification uses
 * GetBytes to hash names and keys, and uses ProgramRSA to check and decrypt license payloads.
 * ProgramRSA's constructor fills all three key sets, so its methods work right after construction.
 * Assigning RemotePublicParamters before VerifyHash changes which signer is accepted.
 */
using System;
using System.Text;

namespace IS.BizTalk.Adapters.LDAP.Mgmt
{
    public static class BaseFunctions
    {
        /// <summary>
        /// Appends '/' only when it is missing, so "a/b" becomes "a/b/" and "a/b/" comes back
        /// unchanged. A null uri throws at EndsWith.
        /// </summary>
        public static string AddEndingSlashIfNotExists(string uri)
        {
            if (uri.EndsWith("/"))
            {
                return uri;
            }
            else
            {
                return uri + "/";
            }
        }

        public static double SecondsToMilliseconds(double seconds)
        {
            // The limit is divided by 1000 before comparing, so the check itself cannot overflow.
            // Any input above about 1.8e305 throws instead of producing infinity.
            double maxSeconds = Double.MaxValue / 1000;

            if (seconds > maxSeconds)
            {
                throw new ArgumentOutOfRangeException("Can't convert Seconds to Milliseconds, to large number");
            }

            return seconds * 1000;
        }

        public static int SecondsToMilliseconds(int seconds)
        {
            // Int32.MaxValue / 1000 is integer division and gives 2147483. An input of 2147483
            // becomes 2147483000, which still fits in an int, while 2147484 throws.
            double maxSeconds = Int32.MaxValue / 1000;

            if (seconds > maxSeconds)
            {
                throw new ArgumentOutOfRangeException("Can't convert Seconds to Milliseconds, to large number");
            }

            return seconds * 1000;
        }

        public static byte[] GetBytes(string str)
        {
            // Copies the string's UTF-16 code units as raw bytes, two per char, in the machine's
            // byte order and with no encoding step, so "AB" gives 4 bytes. Name hashes and CRCs
            // are computed over these bytes, so changing this changes every derived value.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }
        public static string GetString(byte[] bytes)
        {
            // Reverses GetBytes: the byte count is halved to size the char buffer, and the bytes
            // are copied back unchanged.
            char[] chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
    }

    public class ProgramRSA
    {

        private System.Security.Cryptography.RSAParameters rsaPublicParams;
        private System.Security.Cryptography.RSAParameters rsaPrivateParams;
        private System.Security.Cryptography.RSAParameters remoteRsaParams;

        public ProgramRSA()
        {
            System.Security.Cryptography.RSAParameters localKey = new System.Security.Cryptography.RSAParameters();

            // {1, 0, 1} is the big-endian public exponent 65537, and a 128-byte modulus makes a
            // 1024-bit key.
            localKey.Exponent = new Byte[] { 1, 0, 1 };
            // key material placeholder
            localKey.Modulus = new byte[128];
            this.remoteRsaParams = localKey;

            System.Security.Cryptography.RSAParameters publicKey = new System.Security.Cryptography.RSAParameters();
            publicKey.Exponent = new Byte[] { 1, 0, 1 };
            // key material placeholder
            publicKey.Modulus = new byte[128];
            this.rsaPublicParams = publicKey;

            // key material placeholders
            System.Security.Cryptography.RSAParameters privateKey = new System.Security.Cryptography.RSAParameters();
            // P, Q, DP, DQ and InverseQ are half the length of the 128-byte modulus and D, which
            // is the size relation ImportParameters expects.
            privateKey.D = new byte[128];
            privateKey.DP = new byte[64];
            privateKey.Exponent = new Byte[] { 1, 0, 1 };
            privateKey.DQ = new byte[64];
            privateKey.InverseQ = new byte[64];
            privateKey.Modulus = new byte[128];
            privateKey.P = new byte[64];
            privateKey.Q = new byte[64];
            this.rsaPrivateParams = privateKey;

        }

        public System.Security.Cryptography.RSAParameters PublicParameters
        {
            get
            {
                return rsaPublicParams;
            }
        }

        public System.Security.Cryptography.RSAParameters RemotePublicParamters
        {
            get
            {
                return remoteRsaParams;
            }
            set
            {
                remoteRsaParams = value;
            }
        }

        
        public bool VerifyHash(Byte[] signedData, Byte[] signature)
        {
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
            System.Security.Cryptography.SHA512CryptoServiceProvider sha512 = new System.Security.Cryptography.SHA512CryptoServiceProvider();
            Byte[] hashValue;

            // Signatures are checked against the remote public key, not the local one.
            rsa.ImportParameters(remoteRsaParams);

            bool asd = rsa.VerifyData(signedData, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA512"), signature);
            hashValue = sha512.ComputeHash(signedData);
            // The value returned is the check of the SHA-512 digest of signedData against the
            // signature, with the digest named by its OID.
            bool asdasd = rsa.VerifyHash(hashValue, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA512"), signature);
            return asdasd;
        }

        public string DecryptData(System.Byte[] encrypted)
        {
            System.Byte[] decryptedData;
            System.String stringResult;
          
            System.Text.ASCIIEncoding ByteConverter = new System.Text.ASCIIEncoding();

            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
            rsa.ImportParameters(rsaPrivateParams);

            // false selects PKCS#1 v1.5 padding instead of OAEP. A mismatched key or bad padding
            // makes Decrypt throw CryptographicException. The bytes are then read as ASCII, so any
            // byte above 127 becomes '?'.
            decryptedData = rsa.Decrypt(encrypted, false);
            stringResult = ByteConverter.GetString(decryptedData);

            
            return stringResult;

        }
    }
}
