// Stand-in for WSE 2.0's Microsoft.Web.Services2.Security.X509.X509CertificateStore, which no
// package registry serves: it hands on to System.Security.Cryptography.X509Certificates.X509Store,
// which Mono serves from its own certificate stores (certmgr).
using System;
using System.Security.Cryptography.X509Certificates;

namespace Microsoft.Web.Services2.Security.X509
{
    public class X509CertificateStore : IDisposable
    {
        public const string MyStore = "My";

        private readonly X509Store store;

        private X509CertificateStore(string storeName, StoreLocation location)
        {
            store = new X509Store(storeName, location);
        }

        public static X509CertificateStore CurrentUserStore(string storeName)
        {
            return new X509CertificateStore(storeName, StoreLocation.CurrentUser);
        }

        public static X509CertificateStore LocalMachineStore(string storeName)
        {
            return new X509CertificateStore(storeName, StoreLocation.LocalMachine);
        }

        public void OpenRead()
        {
            store.Open(OpenFlags.ReadOnly);
        }

        public X509CertificateCollection Certificates
        {
            get { return ToCollection(store.Certificates); }
        }

        /// <summary>
        /// The certificates whose thumbprint (SHA-1 hash) is the given one.
        /// </summary>
        public X509CertificateCollection FindCertificateByHash(byte[] hash)
        {
            var thumbprint = BitConverter.ToString(hash).Replace("-", string.Empty);
            return ToCollection(store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false));
        }

        private static X509CertificateCollection ToCollection(X509Certificate2Collection certificates)
        {
            var collection = new X509CertificateCollection();
            foreach (var certificate in certificates)
                collection.Add(new X509Certificate(certificate));
            return collection;
        }

        public void Dispose()
        {
            store.Close();
        }
    }
}
