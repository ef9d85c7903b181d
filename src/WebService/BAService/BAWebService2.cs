/*
 * A SOAP client for the backup web service. Each method sends one document-style call through
 * SoapHttpClientProtocol.Invoke to the address in Url, with request and response in
 * ServiceNamespace, and casts the first returned value to its result type. The calls set a
 * reminder question, deposit an encrypted key with its hash, and check key data against the
 * deposit.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace DalnoVan.WebService.BAService
{
    /// <summary>
    /// Client of the backup web service, at the address in Url.
    /// </summary>
    [WebServiceBinding(Name = "BAWebService2Soap", Namespace = ServiceNamespace)]
    public class BAWebService2 : SoapHttpClientProtocol
    {
        public const string ServiceNamespace = "http://services.backup.example/OnlineServices/";

        [SoapDocumentMethod(ServiceNamespace + "SetEncryptionKey_Question", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public bool SetEncryptionKey_Question(string question)
        {
            // Invoke returns the response's values as an object array in which index 0 is the
            // return value; a SOAP fault is thrown as SoapException instead.
            return (bool)Invoke("SetEncryptionKey_Question", new object[] { question })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "DepositDigiNotarKey", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public bool DepositDigiNotarKey(Key key)
        {
            return (bool)Invoke("DepositDigiNotarKey", new object[] { key })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "ManageDigiNotarKey", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public DigiNotarKeyVerification ManageDigiNotarKey(byte[] keyData)
        {
            return (DigiNotarKeyVerification)Invoke("ManageDigiNotarKey", new object[] { keyData })[0];
        }
    }
}
