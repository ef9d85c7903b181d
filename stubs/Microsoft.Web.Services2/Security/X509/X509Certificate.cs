// Stand-in for WSE 2.0's Microsoft.Web.Services2.Security.X509.X509Certificate, which no package
// registry serves: a certificate of the platform's certificate stores.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Microsoft.Web.Services2.Security.X509
{
    public class X509Certificate : X509Certificate2
    {
        public X509Certificate(X509Certificate2 certificate)
            : base(certificate)
        {
        }

        /// <summary>
        /// The certificate's friendly name, else its subject's simple name.
        /// </summary>
        public string FriendlyDisplayName
        {
            get { return string.IsNullOrEmpty(FriendlyName) ? GetNameInfo(X509NameType.SimpleName, false) : FriendlyName; }
        }

        public new RSA PublicKey
        {
            get { return (RSA)base.PublicKey.Key; }
        }
    }
}
