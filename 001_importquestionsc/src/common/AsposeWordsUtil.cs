/*
 * Copies the content between two Aspose.Words nodes into a new document. ExtractContent clones the
 * body-level blocks from the start node's block through the end node's block and trims the first
 * and last paragraphs. GenerateDocument then imports those clones into a copy of an empty
 * template.
 */
using System.Collections;
using Aspose.Words;

namespace import_questions_c.common
{
    /// <summary>
    /// 按起止节点（书签的起点、终点）从Aspose文档中取出内容，再放进新文档
    /// </summary>
    public class AsposeWordsUtil
    {
        /** 取出起止节点之间的内容：起止节点所在的段落（表格）及其间的段落整块复制，首段删去起点之前、末段删去终点之后的内容 */
        public static ArrayList ExtractContent(Node startNode, Node endNode, bool isInclusive)
        {
            ArrayList nodes = new ArrayList();
            Node startBlock = getBlock(startNode);
            Node endBlock = getBlock(endNode);
            // Walks siblings within one body; if endBlock is never met, copying continues to the
            // last sibling.
            for (Node block = startBlock; block != null; block = block.NextSibling)
            {
                Node clone = block.Clone(true);
                // End trimming runs before start trimming, so when both nodes share one paragraph
                // the lower indexes used by the start trim have not shifted. Example: children
                // A,S,B,E,C with S at 1 and E at 3. Inclusive leaves S,B,E. Exclusive removes C
                // and E, then S and A, leaving B. Tables are copied whole.
                if (block == endBlock && block.NodeType == NodeType.Paragraph)
                {
                    int index = ((CompositeNode)block).IndexOf(getChild(block, endNode));
                    NodeCollection children = ((CompositeNode)clone).ChildNodes;
                    for (int i = children.Count - 1; i > index || (i == index && !isInclusive); i--)
                    {
                        children[i].Remove();
                    }
                }
                if (block == startBlock && block.NodeType == NodeType.Paragraph)
                {
                    int index = ((CompositeNode)block).IndexOf(getChild(block, startNode));
                    NodeCollection children = ((CompositeNode)clone).ChildNodes;
                    for (int i = isInclusive ? index - 1 : index; i >= 0; i--)
                    {
                        children[i].Remove();
                    }
                }
                nodes.Add(clone);
                if (block == endBlock)
                {
                    break;
                }
            }
            return nodes;
        }

        /** 用空文档（保留页面设置）生成只含这些内容的新文档 */
        public static Document GenerateDocument(Document srcDoc, Document emptyDoc, ArrayList nodes)
        {
            // The template is cloned, so emptyDoc is left unchanged; only the first section's body
            // receives the nodes.
            Document dstDoc = emptyDoc.Clone();
            dstDoc.FirstSection.Body.RemoveAllChildren();
            NodeImporter importer = new NodeImporter(srcDoc, dstDoc, ImportFormatMode.UseDestinationStyles);
            foreach (Node node in nodes)
            {
                dstDoc.FirstSection.Body.AppendChild(importer.ImportNode(node, true));
            }
            return dstDoc;
        }

        /** 节点所在的正文子节点（段落或表格） */
        private static Node getBlock(Node node)
        {
            // Expects the node to sit inside a section body; the climb stops at the block whose
            // parent is Body.
            while (node.ParentNode.NodeType != NodeType.Body)
            {
                node = node.ParentNode;
            }
            return node;
        }

        /** 段落中含有该节点的子节点 */
        private static Node getChild(Node paragraph, Node node)
        {
            while (node.ParentNode != paragraph)
            {
                node = node.ParentNode;
            }
            return node;
        }
    }
}
