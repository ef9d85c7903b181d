using DalnoVan.Common.Entities.Settings;
using DalnoVan.WebService.BAService;

namespace DalnoVan.Service.Communication
{
    public static class CommunicationService
    {
        /// <summary>
        /// A client of the backup web service at the address in the service settings' webref.
        /// </summary>
        public static BAWebService2 Service
        {
            get { return new BAWebService2 { Url = ServiceSettingsEngine.Instance.Settings.webref }; }
        }
    }
}
