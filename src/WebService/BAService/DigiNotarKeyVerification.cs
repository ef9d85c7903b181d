using System.Xml.Serialization;

namespace DalnoVan.WebService.BAService
{
    /// <summary>
    /// The web service's answer to a key checked against the deposited one.
    /// </summary>
    [XmlType(Namespace = BAWebService2.ServiceNamespace)]
    public enum DigiNotarKeyVerification
    {
        KeyFaulty,
        KeyCorrect,
    }
}
