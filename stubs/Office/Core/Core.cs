/*
 * Stand-in for Microsoft.Office.Core (the shared Office type library): document properties,
 * custom XML parts, COM add-ins and the enums the add-in uses, kept in memory by the stand-in
 * Excel and Word.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateMixed = -2, msoTriStateToggle = -3 }
    public enum MsoScaleFrom { msoScaleFromTopLeft = 0, msoScaleFromMiddle = 1, msoScaleFromBottomRight = 2 }
    public enum MsoFillType { msoFillMixed = -2, msoFillSolid = 1, msoFillPatterned = 2, msoFillGradient = 3, msoFillTextured = 4, msoFillBackground = 5, msoFillPicture = 6 }
    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean = 2, msoPropertyTypeDate = 3, msoPropertyTypeString = 4, msoPropertyTypeFloat = 5 }

    public class DocumentProperty
    {
        internal DocumentProperties Owner;
        public string Name { get; set; }
        public object Value { get; set; }
        public MsoDocProperties Type { get; set; }
        public bool LinkToContent { get; set; }
        public object Parent => Owner;
        public void Delete() => Owner.Items.Remove(this);
    }

    /// <summary>A custom-properties collection; the indexer takes a name or a one-based index and throws for a missing one, as Office does.</summary>
    public class DocumentProperties : IEnumerable
    {
        internal readonly List<DocumentProperty> Items = new List<DocumentProperty>();
        public DocumentProperties(object parent = null) { Parent = parent; }
        public object Parent { get; set; }
        public int Count => Items.Count;

        public DocumentProperty this[object Index]
        {
            get
            {
                DocumentProperty p = Index is string name
                    ? Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase))
                    : Convert.ToInt32(Index) is int n && n >= 1 && n <= Items.Count ? Items[n - 1] : null;
                if (p == null) throw new ArgumentException("Invalid procedure call or argument: no document property " + Index);
                return p;
            }
        }

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (Items.Any(i => string.Equals(i.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("A document property named " + Name + " already exists");
            var p = new DocumentProperty { Owner = this, Name = Name, LinkToContent = LinkToContent, Value = Value,
                Type = Type == null ? MsoDocProperties.msoPropertyTypeString : (MsoDocProperties)Convert.ToInt32(Type) };
            Items.Add(p);
            return p;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class CustomXMLPart
    {
        internal CustomXMLParts Owner;
        public string Id { get; internal set; }
        public string XML { get; internal set; }
        public void Delete() => Owner.Items.Remove(this);
    }

    public class CustomXMLParts : IEnumerable
    {
        internal readonly List<CustomXMLPart> Items = new List<CustomXMLPart>();
        public int Count => Items.Count;
        /// <summary>
        /// An index outside 1..Count throws ArgumentOutOfRangeException from the list here, where
        /// Office raises a COM error.
        /// </summary>
        public CustomXMLPart this[object Index] => Items[Convert.ToInt32(Index) - 1];

        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            new System.Xml.XmlDocument().LoadXml(XML);
            var part = new CustomXMLPart { Owner = this, XML = XML, Id = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}" };
            Items.Add(part);
            return part;
        }

        public CustomXMLPart SelectByID(string Id) => Items.FirstOrDefault(p => p.Id == Id);
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class COMAddIn
    {
        public string Description { get; set; }
        public string ProgId { get; set; }
        public bool Connect { get; set; }
        public object Object { get; set; }
    }

    public class COMAddIns : IEnumerable
    {
        public readonly List<COMAddIn> Items = new List<COMAddIn>();
        public int Count => Items.Count;
        /// <summary>
        /// A ProgId not in the list makes First throw InvalidOperationException in this stub, and a
        /// number out of range throws ArgumentOutOfRangeException; Office raises a COM error for
        /// either.
        /// </summary>
        public COMAddIn Item(object Index) => Index is string id ? Items.First(a => a.ProgId == id) : Items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
