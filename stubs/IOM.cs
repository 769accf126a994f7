// Stand-in for the PLM client library Aras.IOM (IOM.dll), which no package registry serves.
// It is not the server: Innovator loads an AML file that stands in for the server's database,
// and Item.apply() runs against it the "get" queries that OOXMLGenerator's IOMUtil builds.
// Only the members that IOMUtil calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Aras.IOM
{
    /// <summary>
    /// A connection over an AML file: an &lt;AML&gt; root whose top-level &lt;Item type="..."
    /// id="..."&gt; elements are the stored items, their properties as child elements.
    /// Relationship items are top-level items too, with source_id and related_id holding ids;
    /// item properties such as new_item_id hold ids.
    /// </summary>
    public class Innovator
    {
        private readonly XmlDocument database = new XmlDocument();

        public Innovator(string amlFile)
        {
            database.Load(amlFile);
        }

        public Item newItem(string type, string action)
        {
            var query = new XmlDocument();
            XmlElement node = query.CreateElement("Item");
            node.SetAttribute("type", type);
            node.SetAttribute("action", action);
            query.AppendChild(node);
            return new Item(this, new List<XmlElement> { node });
        }

        private IEnumerable<XmlElement> Items
        {
            get { return database.DocumentElement.ChildNodes.OfType<XmlElement>(); }
        }

        /// <summary>
        /// Copies into result every stored item that matches the query.
        /// </summary>
        internal List<XmlElement> Get(XmlElement query, XmlDocument result)
        {
            return Items.Select(stored => Match(query, stored, result)).Where(found => found != null).ToList();
        }

        /// <summary>
        /// Returns a copy of the stored item when it matches the query, or null. Property criteria
        /// are compared as "eq", the only condition IOMUtil sets. A nested query (relationships,
        /// related item, property item) keeps the item only when something matches it, and what
        /// matched is carried in the copy in place of the stored id.
        /// </summary>
        private XmlElement Match(XmlElement query, XmlElement stored, XmlDocument result)
        {
            string id = stored.GetAttribute("id");
            if (stored.GetAttribute("type") != query.GetAttribute("type") ||
                (query.HasAttribute("id") && id != query.GetAttribute("id")))
                return null;

            var copy = (XmlElement)result.ImportNode(stored, true);
            foreach (XmlElement criterion in query.ChildNodes.OfType<XmlElement>())
            {
                XmlElement container = result.CreateElement(criterion.Name);
                if (criterion.Name == "Relationships")
                {
                    foreach (XmlElement relationshipQuery in criterion.ChildNodes.OfType<XmlElement>())
                        foreach (XmlElement relationship in Items.Where(i => i["source_id"]?.InnerText == id))
                            AppendIfMatched(container, Match(relationshipQuery, relationship, result));
                }
                else if (criterion["Item"] != null)
                {
                    XmlElement target = FindById(stored[criterion.Name]?.InnerText);
                    AppendIfMatched(container, target == null ? null : Match(criterion["Item"], target, result));
                }
                else
                {
                    if (stored[criterion.Name]?.InnerText != criterion.InnerText)
                        return null;
                    continue;
                }

                if (!container.HasChildNodes)
                    return null;
                if (copy[criterion.Name] != null)
                    copy.RemoveChild(copy[criterion.Name]);
                copy.AppendChild(container);
            }

            // A relationship item always carries its related item, named by its keyed_name.
            XmlElement related = copy["related_id"];
            if (related != null && related["Item"] == null && FindById(related.InnerText) is XmlElement relatedItem)
            {
                related.InnerText = string.Empty;
                related.AppendChild(result.ImportNode(relatedItem, true));
            }
            if (related?["Item"]?["keyed_name"] != null)
                related.SetAttribute("keyed_name", related["Item"]["keyed_name"].InnerText);
            return copy;
        }

        private XmlElement FindById(string id)
        {
            return Items.FirstOrDefault(i => i.GetAttribute("id") == id);
        }

        private static void AppendIfMatched(XmlElement container, XmlElement matched)
        {
            if (matched != null)
                container.AppendChild(matched);
        }
    }

    /// <summary>
    /// One item or a list of items in AML form: a query built with newItem, or what apply()
    /// returned. An error item, such as a query that found nothing, holds no items.
    /// </summary>
    public class Item
    {
        private readonly Innovator innovator;
        private readonly List<XmlElement> nodes;
        private readonly string error;

        internal Item(Innovator innovator, List<XmlElement> nodes, string error = null)
        {
            this.innovator = innovator;
            this.nodes = nodes;
            this.error = error;
        }

        /// <summary>
        /// The first item; an error item or an empty list throws, with the error when it has one.
        /// </summary>
        private XmlElement node
        {
            get
            {
                if (nodes.Count == 0)
                    throw new InvalidOperationException(error ?? "The item holds no items.");
                return nodes[0];
            }
        }

        public Item apply()
        {
            var result = new XmlDocument();
            result.AppendChild(result.CreateElement("Result"));
            List<XmlElement> found = innovator.Get(node, result);
            found.ForEach(item => result.DocumentElement.AppendChild(item));
            if (found.Count == 0)
                return new Item(innovator, found, "No items of type " + node.GetAttribute("type") + " found.");
            return new Item(innovator, found);
        }

        public bool isError()
        {
            return error != null;
        }

        public int getItemCount()
        {
            return nodes.Count;
        }

        public Item getItemByIndex(int index)
        {
            return new Item(innovator, new List<XmlElement> { nodes[index] });
        }

        public void setID(string id)
        {
            node.SetAttribute("id", id);
        }

        public void setAttribute(string name, string value)
        {
            node.SetAttribute(name, value);
        }

        public void setProperty(string name, string value)
        {
            Child(name).InnerText = value;
        }

        public void setPropertyCondition(string name, string condition)
        {
            Child(name).SetAttribute("condition", condition);
        }

        public string getProperty(string name)
        {
            return node[name]?.InnerText;
        }

        public string getProperty(string name, string defaultValue)
        {
            return getProperty(name) ?? defaultValue;
        }

        public string getPropertyAttribute(string name, string attribute)
        {
            return node[name]?.GetAttribute(attribute);
        }

        public Item createRelationship(string type, string action)
        {
            return Add("Relationships", innovator.newItem(type, action), false);
        }

        public void addRelationship(Item item)
        {
            Add("Relationships", item, false);
        }

        public Item createRelatedItem(string type, string action)
        {
            return Add("related_id", innovator.newItem(type, action), true);
        }

        public void setRelatedItem(Item item)
        {
            Add("related_id", item, true);
        }

        public Item createPropertyItem(string name, string type, string action)
        {
            return Add(name, innovator.newItem(type, action), true);
        }

        public Item getRelatedItem()
        {
            XmlElement related = node["related_id"]?["Item"];
            return related == null ? null : new Item(innovator, new List<XmlElement> { related });
        }

        public Item getRelationships()
        {
            var relationships = node["Relationships"]?.ChildNodes.OfType<XmlElement>();
            return new Item(innovator, relationships?.ToList() ?? new List<XmlElement>());
        }

        public Item getItemsByXPath(string xpath)
        {
            return new Item(innovator, node.SelectNodes(xpath).OfType<XmlElement>().ToList());
        }

        private XmlElement Child(string name)
        {
            return node[name] ?? (XmlElement)node.AppendChild(node.OwnerDocument.CreateElement(name));
        }

        /// <summary>
        /// Puts a copy of item into this item's container element, in place of what it held when
        /// replace is set, and returns the copy, which later calls go on building.
        /// </summary>
        private Item Add(string container, Item item, bool replace)
        {
            XmlElement parent = Child(container);
            if (replace)
                parent.RemoveAll();
            var copy = (XmlElement)parent.AppendChild(node.OwnerDocument.ImportNode(item.node, true));
            return new Item(innovator, new List<XmlElement> { copy });
        }
    }
}
