// Stand-in for Aspose.Words (a paid library): the nodes of a document. A node stands over one
// element of the document's Open XML (DocumentFormat.OpenXml does the file format): the body,
// its paragraphs and tables, and inside a paragraph its runs, bookmark starts and ends and
// pictures (shapes). Formatting elements are no nodes. One element always gives the same node.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum NodeType { Any, Document, Section, Body, Paragraph, Table, Run, BookmarkStart, BookmarkEnd, Shape }

    public enum ImportFormatMode { UseDestinationStyles }

    public class Node
    {
        static readonly ConditionalWeakTable<OpenXmlElement, Node> nodes = new ConditionalWeakTable<OpenXmlElement, Node>();
        internal readonly OpenXmlElement element;
        internal Document document;
        readonly NodeType nodeType;

        internal Node(OpenXmlElement element, Document document, NodeType nodeType)
        {
            this.element = element;
            this.document = document;
            this.nodeType = nodeType;
        }

        internal static void Register(OpenXmlElement element, Node node)
        {
            nodes.Add(element, node);
        }

        internal static Node Of(OpenXmlElement e, Document document)
        {
            // Rows, cells and every other element come out here as a CompositeNode of
            // NodeType.Any, whereas Aspose.Words gives them their own node types, such as Row and
            // Cell.
            return e == null ? null : nodes.GetValue(e, x =>
                x is W.Body ? new Body(x, document)
                : x is W.Paragraph ? new CompositeNode(x, document, NodeType.Paragraph)
                : x is W.Table ? new CompositeNode(x, document, NodeType.Table)
                : x is W.BookmarkStart ? new BookmarkStart(x, document)
                : x is W.BookmarkEnd ? new BookmarkEnd(x, document)
                : x is W.Drawing ? new Drawing.Shape(x, document)
                : x is W.Run ? new Node(x, document, NodeType.Run)
                : (Node)new CompositeNode(x, document, NodeType.Any));
        }

        /// <summary>Formatting (paragraph, run, section and table properties) is held in elements that are no nodes.</summary>
        internal static bool IsNode(OpenXmlElement e)
        {
            return !(e is W.ParagraphProperties || e is W.RunProperties || e is W.SectionProperties || e is W.TableProperties
                || e is W.TableGrid || e is W.TableRowProperties || e is W.TableCellProperties || e is W.DocumentBackground);
        }

        public NodeType NodeType
        {
            get { return nodeType; }
        }

        public Document Document
        {
            get { return document; }
        }

        /// <summary>The nearest composite node above (a picture's run is passed over).</summary>
        public CompositeNode ParentNode
        {
            get
            {
                for (OpenXmlElement p = element.Parent; p != null; p = p.Parent)
                {
                    CompositeNode node = Of(p, document) as CompositeNode;
                    if (node != null)
                    {
                        return node;
                    }
                }
                return null;
            }
        }

        public Node NextSibling
        {
            get
            {
                OpenXmlElement e = element.NextSibling();
                while (e != null && !IsNode(e))
                {
                    e = e.NextSibling();
                }
                return Of(e, document);
            }
        }

        /// <summary>A copy that belongs to the same document and stands nowhere in it yet.</summary>
        public Node Clone(bool isCloneChildren)
        {
            return Of(element.CloneNode(isCloneChildren), document);
        }

        public virtual void Remove()
        {
            element.Remove();
        }
    }

    public class CompositeNode : Node
    {
        internal CompositeNode(OpenXmlElement element, Document document, NodeType nodeType)
            : base(element, document, nodeType)
        {
        }

        public NodeCollection ChildNodes
        {
            get { return new NodeCollection(element.ChildElements.Where(IsNode).Select(e => Of(e, document))); }
        }

        public NodeCollection GetChildNodes(NodeType nodeType, bool isDeep)
        {
            IEnumerable<OpenXmlElement> elements = isDeep ? element.Descendants() : element.ChildElements;
            // NodeType.Any matches only nodes that were typed Any here, whereas in Aspose.Words it
            // matches every node.
            return new NodeCollection(elements.Where(IsNode).Select(e => Of(e, document)).Where(n => n.NodeType == nodeType));
        }

        public int IndexOf(Node child)
        {
            return ChildNodes.list.IndexOf(child);
        }

        public virtual Node AppendChild(Node newChild)
        {
            element.AppendChild(newChild.element);
            return newChild;
        }

        public virtual void RemoveAllChildren()
        {
            element.RemoveAllChildren();
        }
    }

    /// <summary>The nodes found, as they stood when asked for.</summary>
    public class NodeCollection : IEnumerable
    {
        internal readonly List<Node> list;

        internal NodeCollection(IEnumerable<Node> nodes)
        {
            // The list is copied once, so later changes to the document do not show in it, unlike
            // Aspose.Words, whose NodeCollection is live.
            list = nodes.ToList();
        }

        public int Count
        {
            get { return list.Count; }
        }

        public Node this[int index]
        {
            get { return list[index]; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>The one section of a document: its body and, at the body's end, its page setup.</summary>
    public class Section
    {
        internal Section(Document document)
        {
            Body = (Body)Node.Of(((W.Document)document.element).Body, document);
        }

        public Body Body { get; private set; }
    }

    public class Body : CompositeNode
    {
        internal Body(OpenXmlElement element, Document document)
            : base(element, document, NodeType.Body)
        {
        }

        /// <summary>Content goes before the section's page setup.</summary>
        public override Node AppendChild(Node newChild)
        {
            W.SectionProperties setup = element.GetFirstChild<W.SectionProperties>();
            if (setup == null)
            {
                element.AppendChild(newChild.element);
            }
            else
            {
                element.InsertBefore(newChild.element, setup);
            }
            return newChild;
        }

        /// <summary>Removes the paragraphs and tables; the page setup stays.</summary>
        public override void RemoveAllChildren()
        {
            foreach (OpenXmlElement e in element.ChildElements.Where(IsNode).ToList())
            {
                e.Remove();
            }
        }
    }

    public class BookmarkStart : Node
    {
        internal BookmarkStart(OpenXmlElement element, Document document)
            : base(element, document, NodeType.BookmarkStart)
        {
        }
    }

    public class BookmarkEnd : Node
    {
        internal BookmarkEnd(OpenXmlElement element, Document document)
            : base(element, document, NodeType.BookmarkEnd)
        {
        }
    }

    /// <summary>Copies nodes from one document into another, with the pictures they show.</summary>
    public class NodeImporter
    {
        readonly Document srcDoc;
        readonly Document dstDoc;

        public NodeImporter(Document srcDoc, Document dstDoc, ImportFormatMode importFormatMode)
        {
            // The import mode is ignored and no styles are brought over, whereas Aspose.Words with
            // UseDestinationStyles copies the styles that the destination lacks.
            this.srcDoc = srcDoc;
            this.dstDoc = dstDoc;
        }

        public Node ImportNode(Node srcNode, bool isImportChildren)
        {
            OpenXmlElement copy = srcNode.element.CloneNode(isImportChildren);
            if (srcDoc != dstDoc)
            {
                foreach (A.Blip blip in copy.Descendants<A.Blip>())
                {
                    if (blip.Embed != null)
                    {
                        OpenXmlPart part = srcDoc.Main.GetPartById(blip.Embed);
                        ImagePart image = dstDoc.Main.AddImagePart(part.ContentType);
                        using (Stream stream = part.GetStream())
                        {
                            image.FeedData(stream);
                        }
                        blip.Embed = dstDoc.Main.GetIdOfPart(image);
                    }
                    if (blip.Link != null)
                    {
                        ExternalRelationship link = srcDoc.Main.ExternalRelationships.First(r => r.Id == blip.Link);
                        blip.Link = dstDoc.Main.AddExternalRelationship(link.RelationshipType, link.Uri).Id;
                    }
                }
            }
            return Node.Of(copy, dstDoc);
        }
    }
}

namespace Aspose.Words.Drawing
{
    /// <summary>A picture in the text (a drawing in a run).</summary>
    public class Shape : Node
    {
        internal Shape(OpenXmlElement element, Document document)
            : base(element, document, NodeType.Shape)
        {
        }

        public string AlternativeText
        {
            get
            {
                DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties properties =
                    element.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>().FirstOrDefault();
                return properties == null || properties.Description == null ? null : properties.Description.Value;
            }
        }

        internal A.Blip Blip
        {
            get { return element.Descendants<A.Blip>().FirstOrDefault(); }
        }

        public bool HasImage
        {
            get { return Blip != null; }
        }

        public ImageData ImageData
        {
            get { return new ImageData(this); }
        }

        /// <summary>Takes the picture out, with its run when the run holds nothing else.</summary>
        public override void Remove()
        {
            OpenXmlElement run = element.Parent;
            element.Remove();
            if (run is W.Run && !run.ChildElements.Any(e => !(e is W.RunProperties)))
            {
                run.Remove();
            }
        }
    }

    public class ImageData
    {
        readonly Shape shape;

        internal ImageData(Shape shape)
        {
            this.shape = shape;
        }

        /// <summary>The picture is only linked: its file stays outside the document.</summary>
        public bool IsLinkOnly
        {
            get { return shape.Blip != null && shape.Blip.Embed == null && shape.Blip.Link != null; }
        }

        /// <summary>The address of a linked picture's file.</summary>
        public string SourceFullName
        {
            get
            {
                A.Blip blip = shape.Blip;
                ExternalRelationship link = blip == null || blip.Link == null ? null
                    : shape.Document.Main.ExternalRelationships.FirstOrDefault(r => r.Id == blip.Link);
                return link == null ? "" : link.Uri.ToString();
            }
        }
    }
}
