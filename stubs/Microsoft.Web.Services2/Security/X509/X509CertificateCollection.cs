// Stand-in for WSE 2.0's Microsoft.Web.Services2.Security.X509.X509CertificateCollection, which no
// package registry serves.
using System.Collections.ObjectModel;

namespace Microsoft.Web.Services2.Security.X509
{
    public class X509CertificateCollection : Collection<X509Certificate>
    {
    }
}
