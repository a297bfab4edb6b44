/*
 * Adapts data handed in by COM callers into a shared record-by-record reader, and adds small
 * string, stream and colour extensions. getDocumentDataSource looks at the incoming object and
 * wraps an ADODB Recordset in ADODocumentDataSource and an XmlDocument in XMLDocumentDataSource.
 * It returns null for anything else. Callers
 * walk a source with Reset and then MoveNext, and read fields by name or by position between
 * moves. The base class keeps its position in CurrentIndex, while each subclass keeps its own
 * cursor state. The extension class does not depend on the data sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using System.Runtime.InteropServices;
using ADODB;
using System.Drawing;
using System.Xml;

namespace AlteTor.Common
{
    // parent base class for all the common datasources
    // defines the various functions used for data sources passed as parameters
    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ProgId("Altetor.DocumentDataSource"),
    System.Runtime.InteropServices.Guid("879651C0-93D7-4686-AEC7-738C6A3AAD37"),
    System.Runtime.InteropServices.ClassInterface(
    System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ComDefaultInterface(
    typeof(IDocumentDataSource))
    ]
    public abstract class DocumentDataSource : IEnumerable, IEnumerator, IDocumentDataSource
    {
        /// <summary>
        /// Exposed to COM through IDocumentDataSource. None of the methods here read it.
        /// </summary>
        public bool Create { get; set; }

      /// <summary>
      /// Returns null rather than throwing for an object that is not a recordset, so callers must
      /// check the result. A null argument throws, because o.ToString() is called on it.
      /// </summary>
      public static DocumentDataSource getDocumentDataSource(Object o)
      {
          if (o is Recordset)
              return new ADODocumentDataSource((Recordset)o);
          if (o is XmlDocument)
              return new XMLDocumentDataSource((XmlDocument)o);
          // out of necessity, test for the string name representing a RecordSet
          // because after passing through C# and VB.NET, a RecordSet object is no longer considered a recordset
          // but has become an object...
          switch (o.ToString())
          {
              // Matches the runtime class name that ToString reports for the COM recordset object,
              // then casts it back to the Recordset interface.
              case "ADODB.RecordsetClass":
                  return new ADODocumentDataSource((Recordset)o);

              default:
                  return null;
          }
      }


      /// <summary>
      /// Position used by the base Reset and MoveNext. The ADO subclass overrides both and uses the
      /// recordset cursor instead, and the XML subclass keeps its own counter.
      /// </summary>
      protected virtual int CurrentIndex
      {
          get;
          set;
      }

      public virtual Object getValue(String name)
      {
          return null;
      }

      public virtual Object getValue(int i)
      {
          return null;
      }

      public virtual int Count
      {
          get { return 0; }
      }

      /// <summary>
      /// Returns the source itself as its enumerator, so a foreach shares one cursor with direct
      /// MoveNext calls and only one pass can run at a time. It does not call Reset.
      /// </summary>
      public IEnumerator GetEnumerator()
      {
          return this;
      }

      public virtual void Reset()
      {
          // The base cursor starts at 1. With a Count of 3, MoveNext goes from 1 to 2 and from 2
          // to 3, returning true both times, and then returns false because 3 is not less than 3.
          CurrentIndex = 1;
      }

      public virtual bool MoveNext()
      {
          if (CurrentIndex < Count)
          {
              CurrentIndex++;
              return true;
          }
          else
              return false;
      }

      public virtual Object Current
      {
          get { return null; }
      }

      /// <summary>
      /// Gives the integer lookup its own name on the COM interface and forwards to getValue(int),
      /// so each subclass's indexing base applies.
      /// </summary>
      object IDocumentDataSource.getValueByIndex(int i)
      {
          return getValue(i);
      }
    }

    [System.Runtime.InteropServices.ComVisible(true),
    System.Runtime.InteropServices.ProgId("Altetor.ADODocumentDataSource"),
    System.Runtime.InteropServices.Guid("7A11FBE6-76D3-4B69-A415-5948A900131B"),
    System.Runtime.InteropServices.ClassInterface(
    System.Runtime.InteropServices.ClassInterfaceType.None),
    System.Runtime.InteropServices.ComDefaultInterface(
    typeof(IDocumentDataSource))
    ]
    public class ADODocumentDataSource : DocumentDataSource
    {
        /// <summary>
        /// True until the first MoveNext, which then moves to the first record instead of stepping
        /// past it.
        /// </summary>
        bool IsBof = true;
// wrap an ADODB.RecordSet as a data source
        public ADODocumentDataSource(Recordset rs)
        {
            Recordset = rs;
        }

        Recordset Recordset { get; set; }

        public override Object getValue(String name)
        {
            return Recordset.Fields[name].Value;
        }

        public override Object getValue(int i)
        {
            // Callers count fields from one: index 1 reads Fields[0], and index 3 reads Fields[2].
            return Recordset.Fields[i - 1].Value;

        }

        public override int Count
        {
            get
            {
                // Counts fields (columns), not records, so it bounds getValue(int) and not the
                // iteration.
                return Recordset.Fields.Count;
            }
        }

        public override void Reset()
        {
            // Only re-arms the flag. The recordset does not move until the next MoveNext calls
            // MoveFirst.
            IsBof = true;
            return;
        }

        public override bool MoveNext()
        {
            if (IsBof)
            {
                // An empty recordset is at both BOF and EOF, so the first MoveNext returns false
                // without calling MoveFirst.
                if (Recordset.BOF && Recordset.EOF)
                    return false;
                IsBof = false;
                // MoveFirst restarts from the first record even when an earlier pass left the
                // cursor part-way or at the end.
                Recordset.MoveFirst();
                return true;
            }
            else
            {
                Recordset.MoveNext();
                return (!Recordset.EOF);
            }
        }

    }

    /// <summary>
    /// Internal to this assembly; getDocumentDataSource creates one for an XmlDocument.
    /// </summary>
    class XMLDocumentDataSource : DocumentDataSource
    {
        /// <summary>
        /// This is the partial implementation of an xml document as a datasource
        /// Works only for shallow data, so data document must be a single seqeunces of elements with values.
        /// it will iterate over the child nodes of the document element, returning the SelectSingleNode(name) on each one:
        /// an attribute's value or an element's text
        /// </summary>
        /// <param name="xml"></param>
        public XMLDocumentDataSource(XmlDocument xml)
        {
            Xml = xml;
        }

        internal XmlDocument Xml { get; set; }
        /// <summary>
        /// Zero-based index into the document element's child nodes. It starts, and Reset sets
        /// it, at -1, before the first child, and MoveNext adds one.
        /// </summary>
        int CurrentChildPos { get; set; } = -1;

        /// <summary>
        /// Declared as a new member, not an override, so the Current reached through
        /// IDocumentDataSource or the enumerator is still the base property. A child that is not an
        /// element makes the cast throw.
        /// </summary>
        XmlElement Current
        {
            get { return (XmlElement)Xml.DocumentElement.ChildNodes[CurrentChildPos]; }
        }
        /// <summary>
        /// Tries name as an XPath relative to the current element first, and falls back to an
        /// attribute of that exact name only when the XPath selects nothing. A match of a node type
        /// other than attribute or element returns null without trying the fallback.
        /// </summary>
        public override object getValue(string name)
        {
            XmlElement current = Current;
            if (current != null)
            {
                XmlNode node = current.SelectSingleNode(name);
                if (node != null)
                {
                    switch (node.NodeType)
                    {
                        case XmlNodeType.Attribute:
                            return ((XmlAttribute)node).Value;
                        case XmlNodeType.Element:
                            return ((XmlElement)node).InnerText;
                        default:
                            return null;
                    }
                }
                XmlAttribute att = current.GetAttributeNode(name);
                if (att != null)
                    return att.Value;
            }
            return null;

        }
        public override object getValue(int i)
        {
            // Zero-based, unlike the ADO overload. A missing child yields an empty string instead
            // of null.
            XmlNode e = Current.ChildNodes[i];
            if (e != null)
            {
                return e.InnerText;
            }
            else
                return "";
        }

        public override int Count
        {
            // Counts the document element's child nodes, the records, and MoveNext uses this as
            // its bound.
            get { return Xml.DocumentElement.ChildNodes.Count; }
        }

        public override void Reset()
        {
            CurrentChildPos = -1;
        }

        public override bool MoveNext()
        {
            // Stops at the last child. With a Count of 2, MoveNext from -1 returns true twice and
            // then false.
            if (CurrentChildPos + 1 == this.Count)
                return false;
            else
            {
                CurrentChildPos++;
                return true;
            }
        }


    }



    public static class swExtensions
    {
        /// <summary>
        /// Returns the text before the first delimiter, or the whole string when there is none:
        /// "12|34|56" gives "12". A null src throws on IndexOf.
        /// </summary>
        public static string getToken(this String src, String delim="|")
        {
            // this function returns the first token from the passed src string 
            // Used to parse whole string containing recordsetIDS, etc
            int pos = 0;
            int len = 0;
            String s = String.Empty;
            len = delim.Length;
            pos = src.IndexOf(delim);
            if (pos >= 0)
            {
                s = src.Substring(0, pos);
                src = src.Substring(pos+1);
                return s;
            }
            else
            {
                // this is the last token in the string
                s = src;
                src = String.Empty;
                return s;
            }
       }
        



        // put a string in double quotes
        public static string dq(this string ss)
        {
            // Quotes already inside the string are not escaped.
            return "\"" + ss + "\"";
        }


        public static string getLast(this string s, int chars)
        {
            // Math.Max keeps the start at 0, so asking for more characters than the string has
            // returns the whole string: "abc".getLast(5) gives "abc".
            return s.Substring(Math.Max(0, s.Length - chars));
        }


        public static string hexColour(this Color c)
        {
            // Drops the alpha channel, so Color.Red gives "#FF0000".
            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") ;

        }
        // convert a bool to a string as it is OK when used with ADO
        public static string xml(this bool b)
        {
            // Lower-case words, unlike bool.ToString, which gives "True" and "False".
            return b ? "true" : "false";
        }

        // here's something that came with a stackoverflow prosql - stream copy
        //http://stackoverflow.com/questions/230128/how-do-i-copy-the-contents-of-one-stream-to-another
        public static void CopyTo(this Stream input, Stream output)
        {
            // Reads in 32 KB chunks until Read returns 0 and writes only the bytes actually read.
            // Neither stream is rewound or closed.
            byte[] buffer = new byte[32768];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }

        // apply a transparency percentage to an html colour
        public static string colorTransparency(this string htmlcolor, int transparency)
        {
            // convert into color
            Color color = ColorTranslator.FromHtml(htmlcolor);

            // calculate alpha, 255 based
            int newAlpha = Convert.ToInt32((100d - transparency) / 100d * 255d);
            // Transparency 25 gives 0.75 × 255 = 191.25, which rounds to 191. A value of 0 gives
            // 255 and 100 gives 0. Values outside 0 to 100 produce an alpha outside 0 to 255,
            // which FromArgb rejects with an exception.
            color = Color.FromArgb(newAlpha, color);

            // if alpha is 255, rebuild from red, green and blue so the colour is solid
            if (color.A == 255)
            {
                color = Color.FromArgb(color.R, color.G, color.B);
            }

            // A solid colour comes back through ToHtml as #RRGGBB. A partly transparent one comes
            // back as "#" plus Color.Name, which for an unnamed colour is its ARGB value in
            // lower-case hex with alpha first, so red at 25 gives "#bfff0000".
            if (color.IsNamedColor)
                return color.Name;
            else if (color.A == 0)
                return "#00" + color.Name;
            else if (color.A == 255)
                return ColorTranslator.ToHtml(color);
            else
                return "#" + color.Name;
        }
    }
}
