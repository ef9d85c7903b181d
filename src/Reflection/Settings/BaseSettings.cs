/*
 * Load and Save find the file from the class's XmlClassStorage attribute and FilePathProvider's
 * folder, then walk the members that GetStoredMembers picks. Writing runs WriteMembers into
 * WriteValue, which recurses into arrays and nested objects. Reading mirrors this with ReadMembers
 * and ReadValue, and it fills objects already held unless a member asks for CanCreate. Simple
 * values go through ToText and FromText, and a member with a SecurityKey has its element content
 * replaced by Base64 of the AES IV plus the cipher text. FilePathProvider.Init has to run first,
 * or both Load and Save throw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using DalnoVan.Reflection.Serialization;
using DalnoVan.Reflection.Serialization.Specific;
using DalnoVan.Utils.IO;

namespace DalnoVan.Reflection.Settings
{
    /// <summary>
    /// Settings stored as XML in the file that the class's XmlClassStorage attribute names, in the
    /// folder given to FilePathProvider.Init. Each stored member is a child element named after
    /// it, its value as invariant-culture text; nested objects and arrays are stored with their
    /// own members, and a member with a SecurityKey is stored encrypted under that key.
    /// </summary>
    public abstract class BaseSettings
    {
        /// <summary>
        /// This names each array entry element on write; ReadValue ignores child names and reads
        /// every child element in order.
        /// </summary>
        private const string ArrayItemName = "Item";
        /// <summary>
        /// A fixed salt makes the same SecurityKey derive the same AES key on every run, which
        /// Decrypt needs in order to read values that an earlier Save wrote.
        /// </summary>
        private static readonly byte[] SecuritySalt = Encoding.UTF8.GetBytes("DalnoVan.Reflection.Settings");

        /// <summary>
        /// Used only in error messages.
        /// </summary>
        private readonly string name;

        protected BaseSettings(string name)
        {
            this.name = name;
        }

        #region Load / Save

        /// <summary>
        /// Keeps the defaults when the file does not exist yet; throws ApplicationException when
        /// no folder was given or the file cannot be read as settings.
        /// </summary>
        protected virtual void Load()
        {
            var storage = GetClassStorage();
            var path = GetFilePath(storage);
            // A missing file is no error: every member keeps the value it had before the call.
            if (!File.Exists(path))
                return;

            // Every failure below, such as a missing root, an unknown enum name or bad Base64,
            // comes out as one ApplicationException with the original as its inner exception.
            try
            {
                var document = new XmlDocument();
                // Without a resolver, DTDs and external entities named in the file are not
                // fetched.
                document.XmlResolver = null;
                document.Load(path);
                // RootPath is an XPath from the document node: DalnoVan/Settings selects the
                // Settings child of a DalnoVan document element, which is the path Save builds.
                var root = document.SelectSingleNode(storage.RootPath) as XmlElement;
                if (root == null)
                    throw new XmlException(string.Format("No element {0} in {1}", storage.RootPath, path));
                // This fills the object in place, and members without an element keep their
                // current values.
                ReadMembers(this, root);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("{0} cannot be read from {1}", name, path), ex);
            }
        }

        protected virtual void Save()
        {
            var storage = GetClassStorage();
            var path = GetFilePath(storage);

            // A new document is built each time, so the file holds only what the members hold now.
            var document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlNode parent = document;
            // Each part becomes one nested element: DalnoVan/Settings gives DalnoVan with a
            // Settings child, and that child receives the members.
            foreach (var part in storage.RootPath.Split('/'))
                parent = parent.AppendChild(document.CreateElement(part));
            WriteMembers(this, (XmlElement)parent);
            // This overwrites the file; unlike in Load, failures here are not wrapped.
            document.Save(path);
        }

        private XmlClassStorageAttribute GetClassStorage()
        {
            // The search uses inherit true on the runtime type, so a subclass without its own
            // attribute uses its base class's file.
            var storage = GetType().GetCustomAttribute<XmlClassStorageAttribute>(true);
            if (storage == null)
                throw new ApplicationException(string.Format("{0} has no XmlClassStorage attribute", name));
            return storage;
        }

        private string GetFilePath(XmlClassStorageAttribute storage)
        {
            if (string.IsNullOrEmpty(FilePathProvider.SettingsFolder))
                throw new ApplicationException(string.Format("No settings folder is given for {0}", name));
            // With folder C:\Settings and FileName ServiceSettings.xml, this gives
            // C:\Settings\ServiceSettings.xml.
            return Path.Combine(FilePathProvider.SettingsFolder, storage.FileName);
        }

        #endregion // Load / Save

        #region Members

        /// <summary>
        /// The stored members of a type, as its ClassStorage flags name them: read-only
        /// properties, constants, statics, events and [MemberStorage(false)] members are left out,
        /// and so is a field that a stored property of the same name holds.
        /// </summary>
        private static IList<MemberInfo> GetStoredMembers(Type type)
        {
            var storage = type.GetCustomAttribute<ClassStorageAttribute>(true);
            // Without a ClassStorage attribute, only fields are taken, of both visibilities.
            var members = storage != null ? storage.Members : ReflectingMembers.Fields;

            var flags = BindingFlags.Instance;
            // An empty visibility group counts as both, so Fields alone gives public and
            // non-public fields. Instance is always set, so statics and constants are never
            // stored.
            if ((members & (ReflectingMembers.Public | ReflectingMembers.NonPublic)) == 0)
                members |= ReflectingMembers.Public | ReflectingMembers.NonPublic;
            if ((members & ReflectingMembers.Public) != 0)
                flags |= BindingFlags.Public;
            if ((members & ReflectingMembers.NonPublic) != 0)
                flags |= BindingFlags.NonPublic;
            // An empty kind group likewise counts as both: Public alone stores public fields and
            // properties.
            if ((members & (ReflectingMembers.Fields | ReflectingMembers.Properties)) == 0)
                members |= ReflectingMembers.Fields | ReflectingMembers.Properties;

            // Only properties with a getter and a setter, no index parameters and no
            // MemberStorage(false) count.
            var properties = (members & ReflectingMembers.Properties) == 0
                ? new List<PropertyInfo>()
                : type.GetProperties(flags)
                    .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsStored(p))
                    .ToList();

            var stored = new List<MemberInfo>();
            // Delegate-typed fields, such as event backing fields, are skipped. So is a field
            // whose name matches a stored property when case is ignored: a field userName behind
            // the property UserName is kept once, as the property. GetFields leaves out private
            // fields declared in base classes, so BaseSettings' own name field is never stored.
            if ((members & ReflectingMembers.Fields) != 0)
                stored.AddRange(type.GetFields(flags).Where(f =>
                    !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
                    IsStored(f) &&
                    !properties.Any(p => string.Equals(p.Name, f.Name, StringComparison.OrdinalIgnoreCase))));
            // Fields come first, then properties; reading looks members up by name, so this order
            // only shapes the file.
            stored.AddRange(properties);
            return stored;
        }

        private static bool IsStored(MemberInfo member)
        {
            var storage = member.GetCustomAttribute<MemberStorageAttribute>();
            // A member without the attribute is stored.
            return storage == null || storage.Stored;
        }

        private static Type GetMemberType(MemberInfo member)
        {
            var field = member as FieldInfo;
            // Only fields and properties reach here, because GetStoredMembers returns no other
            // kind.
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetMemberValue(MemberInfo member, object target)
        {
            var field = member as FieldInfo;
            return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
        }

        private static void SetMemberValue(MemberInfo member, object target, object value)
        {
            var field = member as FieldInfo;
            if (field != null)
                field.SetValue(target, value);
            else
                ((PropertyInfo)member).SetValue(target, value, null);
        }

        private static bool IsAttribute(MemberInfo member)
        {
            var storage = member.GetCustomAttribute<XmlMemberStorageAttribute>();
            return storage != null && storage.Mode == XmlStorageMode.Attribute;
        }

        private static bool CanCreate(MemberInfo member)
        {
            var storage = member.GetCustomAttribute<MemberStorageAttribute>();
            return storage != null && storage.CanCreate;
        }

        private static string GetSecurityKey(MemberInfo member)
        {
            var storage = member.GetCustomAttribute<MemberStorageAttribute>();
            return storage != null ? storage.SecurityKey : null;
        }

        #endregion // Members

        #region Write

        private static void WriteMembers(object target, XmlElement parent)
        {
            foreach (var member in GetStoredMembers(target.GetType()))
            {
                var value = GetMemberValue(member, target);
                // A null member writes nothing, so on Load that member keeps whatever value it
                // holds at that moment.
                if (value == null)
                    continue;

                if (IsAttribute(member))
                {
                    // The ToText form of the value becomes an attribute of the parent element,
                    // named after the member.
                    parent.SetAttribute(member.Name, ToText(value));
                    continue;
                }

                var element = parent.OwnerDocument.CreateElement(member.Name);
                WriteValue(value, element);
                var securityKey = GetSecurityKey(member);
                if (securityKey != null)
                    element.InnerText = Encrypt(element.InnerXml, securityKey);
                parent.AppendChild(element);
            }
        }

        private static void WriteValue(object value, XmlElement element)
        {
            if (IsSimple(value.GetType()))
            {
                var text = ToText(value);
                // An empty string leaves the element empty, and it reads back as an empty string.
                if (text.Length != 0)
                    element.InnerText = text;
            }
            else if (value is Array)
            {
                foreach (var item in (Array)value)
                {
                    var itemElement = element.OwnerDocument.CreateElement(ArrayItemName);
                    // A null entry still gets an empty Item element, so the entries after it keep
                    // their positions.
                    if (item != null)
                        WriteValue(item, itemElement);
                    element.AppendChild(itemElement);
                }
            }
            else
            {
                // Any other object is written through its own stored members, found the same way
                // as for the settings class.
                WriteMembers(value, element);
            }
        }

        #endregion // Write

        #region Read

        private static void ReadMembers(object target, XmlElement parent)
        {
            foreach (var member in GetStoredMembers(target.GetType()))
            {
                var type = GetMemberType(member);
                if (IsAttribute(member))
                {
                    // A missing attribute leaves the member unchanged.
                    if (parent.HasAttribute(member.Name))
                        SetMemberValue(member, target, FromText(parent.GetAttribute(member.Name), type));
                    continue;
                }

                // This takes the first child element of that name, and any later ones with the
                // same name are ignored.
                var element = parent[member.Name];
                if (element == null)
                    continue;
                var securityKey = GetSecurityKey(member);
                if (securityKey != null)
                    element.InnerXml = Decrypt(element.InnerText, securityKey);
                // Without CanCreate, a nested object already held is filled in place, and its
                // members that are missing from the file keep their values; with CanCreate,
                // ReadValue makes a new object.
                var current = CanCreate(member) ? null : GetMemberValue(member, target);
                SetMemberValue(member, target, ReadValue(element, type, current));
            }
        }

        private static object ReadValue(XmlElement element, Type type, object current)
        {
            if (IsSimple(type))
                return FromText(element.InnerText, type);

            if (type.IsArray)
            {
                // Every child element counts, whatever its name, and their number sets the length:
                // three Item elements give a new array of three, whatever the old array held.
                var items = element.ChildNodes.OfType<XmlElement>().ToList();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (var i = 0; i < items.Count; i++)
                    array.SetValue(ReadValue(items[i], type.GetElementType(), null), i);
                return array;
            }

            // The parameterless constructor may be private, but a type without one makes
            // CreateInstance throw.
            var value = current ?? Activator.CreateInstance(type, true);
            ReadMembers(value, element);
            return value;
        }

        #endregion // Read

        #region Values

        private static bool IsSimple(Type type)
        {
            // Anything else, Guid and TimeSpan included, counts as an object and is stored through
            // its own fields or properties.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) ||
                   type == typeof(decimal) || type == typeof(DateTime);
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is float || value is double)
                return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
            // Other values use invariant text, such as True for a bool, the name for an enum and a
            // dot as the decimal separator.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(DateTime))
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            // The culture is invariant, as in ToText, so a saved 1.5 reads back as 1.5 whatever
            // the machine's culture.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        #endregion // Values

        #region Encryption

        private static SymmetricAlgorithm CreateCipher(string securityKey)
        {
            // By default Aes.Create uses CBC mode with PKCS7 padding and a 128-bit block.
            var cipher = Aes.Create();
            // PBKDF2 runs over the key text with the fixed salt and 1000 iterations, and 32 bytes
            // give a 256-bit AES key.
            using (var derived = new Rfc2898DeriveBytes(securityKey, SecuritySalt, 1000))
                cipher.Key = derived.GetBytes(32);
            return cipher;
        }

        private static string Encrypt(string text, string securityKey)
        {
            using (var cipher = CreateCipher(securityKey))
            {
                // Each call gets a fresh random IV, so the same value encrypts to different text
                // on every Save.
                cipher.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(text);
                using (var encryptor = cipher.CreateEncryptor())
                {
                    var encrypted = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    // The IV goes in front of the cipher text, which is the layout Decrypt
                    // expects.
                    return Convert.ToBase64String(cipher.IV.Concat(encrypted).ToArray());
                }
            }
        }

        private static string Decrypt(string text, string securityKey)
        {
            var data = Convert.FromBase64String(text);
            using (var cipher = CreateCipher(securityKey))
            {
                // The block is 128 bits, so the first 16 bytes are the IV, as Encrypt wrote them.
                var ivLength = cipher.BlockSize / 8;
                cipher.IV = data.Take(ivLength).ToArray();
                using (var decryptor = cipher.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength));
            }
        }

        #endregion // Encryption
    }
}
