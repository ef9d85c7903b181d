using System;

namespace DalnoVan.Reflection.Serialization.Specific
{
    /// <summary>
    /// The XML file a settings class is stored in and the path of the element that holds its
    /// members, such as "DalnoVan/Settings".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class XmlClassStorageAttribute : Attribute
    {
        public XmlClassStorageAttribute(string fileName, string rootPath)
        {
            FileName = fileName;
            RootPath = rootPath;
        }

        public string FileName { get; private set; }

        public string RootPath { get; private set; }

        public bool RelativePerProject { get; set; }
    }
}
