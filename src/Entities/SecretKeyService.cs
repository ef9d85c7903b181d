/*
 * Stores and checks a secret key with the BAWebService2 web service. A certificate is found in the
 * current-user or local-machine My store by a fixed thumbprint and cached, and its RSA public key
 * encrypts the key before deposit. A salted SHA-1 hash from SimpleHash goes along with it, and
 * VerifySecretKey sends those same hash bytes for checking. SOAP faults are parsed for a BAWS
 * error code so that one server code maps to a plain result rather than an exception.
 * GenerateSecretKey derives a key string from a name without using the certificate.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Web.Services2.Security.X509;
using System.Text.RegularExpressions;
using DalnoVan.Logging;
using System.Text;
using DalnoVan.service.Backup2008;
using DalnoVan.WebService.BAService;
using DalnoVan.Service.Communication;
using System.Net;
using DalnoVan.Resources.Constants.Language;
using DalnoVan.Utils.System;
using DalnoVan.Known.Objects;

namespace DalnoVan.Entities
{
    public class SecretKeyService
    {
        //THIS THUMBPRINT DEPENDS ON THE CERTIFICATE USED TO SIGN THIS SERVICE
        private static readonly byte[] CertificateHashStringBytes = new byte[] { 0xA9, 0x17, 0x51, 0x15, 0xB8, 0x11, 0x52, 0xD0, 0xEA, 0x3F, 0x4E, 0x6B, 0x66, 0xF5, 0x2C, 0x5C, 0x1B, 0x07, 0xD6, 0x71 };
        /// <summary>
        /// Cached result of CreateCertificate; it stays null until Certificate is first read and
        /// then holds the same certificate for the rest of the process.
        /// </summary>
        private static X509Certificate certificate = null;

        internal static X509Certificate Certificate
        {
            get
            {
                // The first access searches the stores and may throw SecretKeyException; later
                // reads reuse the result.
                if (certificate == null)
                    certificate = CreateCertificate();
                return certificate;
            }
        }

        /// <summary>
        /// Applies only to a SoapException, matched by its runtime type name; any other exception
        /// leaves both outputs at 0.
        /// </summary>
        private static void ParseSoapException(Exception e, out int eBase, out int eSub)
        {
            eBase = 0;
            eSub = 0;

            if (e.GetType().ToString() == "System.Web.Services.Protocols.SoapException")
            {
                // Looks for BAWS followed by two three-digit groups anywhere in e.ToString(),
                // which includes the message and stack trace; for example "BAWS011904" gives base
                // 11 and sub 904.
                Regex regexb = new Regex(@"BAWS(?<base>[0-9]{3})(?<sub>[0-9]{3})");
                MatchCollection match = regexb.Matches(e.ToString());

                // Zero matches, or more than one, leave both codes at 0, so an ambiguous fault is
                // treated as unknown.
                if (1 == match.Count)
                {
                    if (match[0].Groups["base"] != null)
                    {
                        eBase = int.Parse(match[0].Groups["base"].ToString());
                    }
                    if (match[0].Groups["sub"] != null)
                    {
                        eSub = int.Parse(match[0].Groups["sub"].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Derives bytes from the lower-cased name with PasswordDeriveBytes (MD5, two iterations,
        /// fixed ASCII salt), then turns each byte into a character; a null or empty name gives an
        /// empty string.
        /// </summary>
        public static string GenerateSecretKey(string name, int bytes)
        {
            string secretKey = string.Empty;
            if (!String.IsNullOrEmpty(name))
            {
                byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
                PasswordDeriveBytes deriv = new PasswordDeriveBytes(name.ToLower(), salt, "MD5", 2);
                byte[] resultBytes = deriv.GetBytes(bytes);

                // The second byte stays 0, so on a little-endian machine BitConverter.ToChar
                // yields the char whose code equals the byte; for example 0x41 becomes 'A'. A zero
                // byte is written as '?' instead.
                byte[] resultStore = new byte[2];
                foreach (byte resultByte in resultBytes)
                {
                    resultStore[0] = resultByte;
                    secretKey += resultByte > 0 ? BitConverter.ToChar(resultStore, 0) : '?';
                }
            }

            return secretKey;
        }

        /// <summary>
        /// Returns true when the thumbprint is found in either store, checking the current user
        /// first. Unlike CreateCertificate, it does not try the friendly-name fallback.
        /// </summary>
        public static bool HasCertificate()
        {
            using (X509CertificateStore store = X509CertificateStore.CurrentUserStore(X509CertificateStore.MyStore))
            {
                store.OpenRead();

                X509CertificateCollection certs = store.FindCertificateByHash(CertificateHashStringBytes);
                if (certs.Count <= 0)
                {
                    using (X509CertificateStore machineStore = X509CertificateStore.LocalMachineStore(X509CertificateStore.MyStore))
                    {
                        machineStore.OpenRead();

                        X509CertificateCollection machineCerts = machineStore.FindCertificateByHash(CertificateHashStringBytes);
                        if (machineCerts.Count <= 0)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Searches in this order: the current-user My store by thumbprint, then the local-machine
        /// My store by thumbprint, then GetCertByName on the machine store. The first hit wins;
        /// when all three fail, a SecretKeyException carries the localized CERTIFICATE_ABSENT text.
        /// </summary>
        private static X509Certificate CreateCertificate()
        {
            using (X509CertificateStore store = X509CertificateStore.CurrentUserStore(X509CertificateStore.MyStore))
            {
                store.OpenRead();

                X509CertificateCollection certs = store.FindCertificateByHash(CertificateHashStringBytes);
                if (certs.Count <= 0)
                {
                    using (X509CertificateStore machineStore = X509CertificateStore.LocalMachineStore(X509CertificateStore.MyStore))
                    {
                        machineStore.OpenRead();

                        X509CertificateCollection machineCerts = machineStore.FindCertificateByHash(CertificateHashStringBytes);
                        if (machineCerts.Count <= 0)
                        {
                            X509Certificate cert = GetCertByName(machineStore);
                            if (cert == null)
                                throw new SecretKeyException(ResourceStrings.GetString("CERTIFICATE_ABSENT"));

                            return cert;
                        }

                        return machineCerts[0];
                    }
                }

                return certs[0];
            }

        }

        /// <summary>
        /// Fallback that runs only on 64-bit Windows; it returns the first machine certificate
        /// whose friendly display name equals a fixed name, or null.
        /// </summary>
        private static X509Certificate GetCertByName(X509CertificateStore machineStore)
        {
            if (!Win32.IsWin64)
                return null;

            X509Certificate wse1_cert = null;
            foreach (X509Certificate current_cert in machineStore.Certificates)
            {
                if (current_cert.FriendlyDisplayName == "DalnoVan BV")
                {
                    wse1_cert = current_cert;
                    break;
                }
            }
            return wse1_cert;
        }

        /// <summary>
        /// Encrypts the ASCII bytes of the key with the certificate's RSA public key, using PKCS#1
        /// v1.5 padding because false selects it over OAEP. The input must fit the key's limit, for
        /// example 117 bytes with a 1024-bit key, or Encrypt throws; non-ASCII characters become
        /// '?'.
        /// </summary>
        internal static byte[] CertificateHashKey(string key)
        {
            System.Security.Cryptography.RSAParameters parms = Certificate.PublicKey.ExportParameters(false);
            using (System.Security.Cryptography.RSACryptoServiceProvider rsaKey = new System.Security.Cryptography.RSACryptoServiceProvider())
            {
                rsaKey.ImportParameters(parms);

                byte[] secretKeyBytes = System.Text.Encoding.ASCII.GetBytes(key);
                byte[] result = rsaKey.Encrypt(secretKeyBytes, false);

                return result;
            }
        }



        /// <summary>
        /// Sends the reminder through the supplied service, or through CommunicationService.Service
        /// when none is given; any exception reaches the caller.
        /// </summary>
        public static bool StoreSecretKeyReminder(string reminder, BAWebService2 localService)
        {
            try
            {
                bool result = false;

                if (localService != null)
                    result = localService.SetEncryptionKey_Question(reminder);
                else
                {
                    BAWebService2 service = CommunicationService.Service;
                    result = service.SetEncryptionKey_Question(reminder);
                }

                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overload that uses the shared CommunicationService.Service.
        /// </summary>
        public static SecretKeyStorageResult StoreSecretKey(string secretKey)
        {
            return StoreSecretKey(secretKey, CommunicationService.Service);
        }

        public static SecretKeyStorageResult StoreSecretKey(string secretKey, BAWebService2 service)
        {
            try
            {
                byte[] salt = System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
                // With a fixed salt the hash is deterministic: it is the Base64 of the 20-byte
                // SHA-1 digest of the UTF-8 key plus salt, followed by the salt bytes, so the same
                // key always yields the same HashData.
                string hash = SimpleHash.ComputeHash(secretKey, "SHA1", salt);
                byte[] hashbytes = System.Text.Encoding.ASCII.GetBytes(hash);



                // Key carries both the RSA-encrypted key and its hash, and the service timeout is
                // set before the deposit call.
                Key key = new Key();
                key.Data = CertificateHashKey(secretKey);
                key.HashData = hashbytes;
                service.Timeout = AppConstants.TimeOut;
                bool result = service.DepositDigiNotarKey(key);

                // A true reply means the service stored the key; false is reported as a key stored
                // previously, and both outcomes are logged as information.
                if (result)
                {
                    EventLogWriter.WriteInformation(ResourceStrings.GetString("SECRET_KEY_STORE_SUCCEEDED"), LogAction.Security, LogType.Security);
                    return SecretKeyStorageResult.KeyStored;
                }
                else
                {
                    EventLogWriter.WriteInformation(ResourceStrings.GetString("SECRET_KEY_STORE_UNNECESSARY"), LogAction.Security, LogType.Security);
                    return SecretKeyStorageResult.KeyStoredPreviously;
                }
            }
            catch (System.Web.Services.Protocols.SoapException soapEx)
            {
                int eBase, eSub;
                ParseSoapException(soapEx, out eBase, out eSub);
                // Server code base 11, sub 904 becomes KeyNotStored without logging; every other
                // SOAP fault is logged as an error and rethrown.
                if ((eBase == 11) && (eSub == 904))
                {
                    return SecretKeyStorageResult.KeyNotStored;
                }
                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_STORE_FAILED"), soapEx, LogAction.Security, LogType.Security);
                throw;
            }
            catch (WebException webEx)
            {
                // Network-level failures are logged as a warning and reported as KeyNotStored
                // instead of being thrown.
                EventLogWriter.WriteWarning(webEx.Message, webEx, LogAction.Security, LogType.Security);
                return SecretKeyStorageResult.KeyNotStored;
            }
            catch (Exception ex)
            {
                // Any other failure, including a SecretKeyException from the certificate lookup in
                // CertificateHashKey, is logged and rethrown.
                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_STORE_FAILED"), ex, LogAction.Security, LogType.Security);
                throw;
            }
        }

        public static DigiNotarKeyVerification VerifySecretKey(string secretKey, BAWebService2 webservice)
        {
            // The result is KeyFaulty whenever the call throws; the exception is logged and not
            // rethrown.
            DigiNotarKeyVerification result = DigiNotarKeyVerification.KeyFaulty;
            try
            {
                // GetKeyData builds exactly the bytes that StoreSecretKey sends as HashData.
                result = webservice.ManageDigiNotarKey(GetKeyData(secretKey));
            }
            catch (Exception ex)
            {
                EventLogWriter.WriteError(ResourceStrings.GetString("SECRET_KEY_VERIFICATION_FAILED"), ex, LogAction.Security, LogType.Security);
            }
            return result;
        }

        /// <summary>
        /// Repeats the hashing in StoreSecretKey: it returns the ASCII bytes of the Base64 text of
        /// the SHA-1 digest followed by the fixed salt.
        /// </summary>
        public static byte[] GetKeyData(string secretKey)
        {
            byte[] salt = System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
            string hash = SimpleHash.ComputeHash(secretKey, "SHA1", salt);
            return System.Text.Encoding.ASCII.GetBytes(hash);
        }
    }
}
