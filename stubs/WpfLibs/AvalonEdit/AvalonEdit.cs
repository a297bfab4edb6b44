/*
 * Stand-in for AvalonEdit: TextEditor (a multi-line TextBox that keeps ShowLineNumbers and its
 * SyntaxHighlighting), HighlightingLoader reading an .xshd definition (its name) and
 * HighlightingManager.Instance; XAML namespace http://icsharpcode.net/sharpdevelop/avalonedit.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
        }

        /// <summary>
        /// Both properties are only stored: no line numbers are drawn and no colouring is applied,
        /// unlike AvalonEdit's editor.
        /// </summary>
        public bool ShowLineNumbers { get; set; }
        public IHighlightingDefinition SyntaxHighlighting { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public class HighlightingManager
    {
        public static HighlightingManager Instance { get; } = new HighlightingManager();
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        class Definition : IHighlightingDefinition
        {
            public string Name { get; set; }
        }

        public static IHighlightingDefinition Load(XmlReader reader, HighlightingManager resolver)
        {
            return new Definition { Name = (string)XElement.Load(reader).Attribute("name") };
        }
    }
}
