using System;
using System.Xml.Serialization;

namespace DalnoVan.WebService.BAService
{
    /// <summary>
    /// A secret key as it is deposited: encrypted with the escrow certificate, and its hash.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = BAWebService2.ServiceNamespace)]
    public class Key
    {
        public byte[] Data { get; set; }

        public byte[] HashData { get; set; }
    }
}
