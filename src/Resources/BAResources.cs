using DalnoVan.Known.Objects.Framework;

namespace DalnoVan.Resources
{
    /// <summary>
    /// The product's own texts.
    /// </summary>
    public sealed class BAResources : Singleton<BAResources>
    {
        private BAResources()
        {
        }

        /// <summary>
        /// The product's title, as the default restore folder C:\DalnoVan\Restored shows it.
        /// </summary>
        public string Title
        {
            get { return "DalnoVan"; }
        }
    }
}
