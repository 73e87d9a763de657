using import_questions_c.util;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Xunit;

namespace Tests.addin
{
    public class JsonHelperTests
    {
        class Node
        {
            public string id;
            public Node parent;
            public List<Node> children = new List<Node>();
        }

        // The question tree links each child back to its parent; the page results are serialized
        // with JsonHelper, which must skip the back link instead of throwing.
        [Fact]
        public void SerializesATreeWithParentLinksWithoutTheBackLink()
        {
            var root = new Node { id = "root" };
            root.children.Add(new Node { id = "q1", parent = root });

            var json = JObject.Parse(JsonHelper.SerializeObject(root));

            Assert.Equal("q1", (string)json["children"][0]["id"]);
            Assert.False(((JObject)json["children"][0]).ContainsKey("parent"));
            Assert.Equal("q1", JsonHelper.DeserializeJsonToObject<Node>(json.ToString()).children[0].id);
        }
    }
}
