/*
 * Sets a value at an XPath in an XDocument and builds the missing path when nothing matches.
 * SetValueByXPath writes to every matching element or attribute. Only if none matched does
 * CreateValueByXPath walk the path step by step: it parses each step with a regex and uses
 * FindNode to find what already exists. CreateNode and AddToParent then append the missing
 * elements or attributes under the last existing element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Eldatix.CD.Admin.Client.Helpers
{
    internal static class XmlHelper
    {
        public static void SetValueByXPath(this XDocument document, string xPath, string value)
        {
            bool valueSet = false;
            // Non-node results contain no XElement or XAttribute, so they leave valueSet false and
            // fall through to creation.
            var nodes = document.XPathEvaluate(xPath) as IEnumerable;
            if (nodes != null)
            {
                foreach (XElement element in nodes.OfType<XElement>())
                {
                    // SetValue replaces the element's child content with the text.
                    element.SetValue(value);
                    valueSet = true;
                }
                foreach (XAttribute element in nodes.OfType<XAttribute>())
                {
                    element.Value = value;
                    valueSet = true;
                }
            }
            // Creation runs only when no node matched, so an existing match is never duplicated.
            if (!valueSet)
                CreateValueByXPath(document, xPath, value);
        }

        private static void CreateValueByXPath(XDocument document, string xPath, string value)
        {
            // A leading slash, or a double slash, gives empty parts. These fail the regex and are
            // skipped, as is any step the regex cannot parse.
            var parts = xPath.Split('/');
            // Each step is a name, optionally prefixed by @ for an attribute, optionally followed
            // by one quoted equality predicate. Example: Item[@key='Port'] gives NodeName Item,
            // ConditionNodePrefix @, ConditionNodeName key and ConditionValue Port.
            var nodeRegex = new Regex(@"^(?<NodePrefix>@?)(?<NodeName>[\w.-]+)(?<HasCondition>\[(?<ConditionNodePrefix>@?)(?<ConditionNodeName>[\w.-]+)\s?=\s?['""](?<ConditionValue>[^'""]+)['""]\])?$");
            // Starting with an empty part makes the joined path begin with '/', so every lookup is
            // absolute from the document root.
            var pathParts = new List<string> { "" };
            XElement lastParentNode = null;
            for (int i = 0; i < parts.Length; i++)
            {
                string partId = parts[i];
                Match match = nodeRegex.Match(partId);
                if (match.Success)
                {
                    pathParts.Add(partId);
                    var nodePrefix = GetRegexCapturedValue(match.Groups, "NodePrefix");
                    var nodeName = GetRegexCapturedValue(match.Groups, "NodeName");
                    var hasCondition = ExistsRegexCapturedValue(match.Groups, "HasCondition");
                    var conditionNodePrefix = GetRegexCapturedValue(match.Groups, "ConditionNodePrefix");
                    var conditionNodeName = GetRegexCapturedValue(match.Groups, "ConditionNodeName");
                    var conditionValue = GetRegexCapturedValue(match.Groups, "ConditionValue");
                    // Looks up the path so far. For /config/server[@name='x']/port, the second
                    // parsed step searches /config/server[@name='x'].
                    var actualNode = FindNode(document, string.Join("/", pathParts));
                    if (actualNode != null)
                    {
                        // An existing attribute match gives null here, so no later missing step
                        // can be attached beneath it.
                        lastParentNode = actualNode as XElement;
                    }
                    else if (lastParentNode != null)
                    {
                        // A missing step is created only under an existing parent. The root
                        // element must already exist, and only the final step receives the value.
                        bool isLast = i == (parts.Length - 1);
                        var newNode = CreateNode(nodePrefix, nodeName, isLast ? value : null);
                        // The predicate becomes a child of the new node, so the same lookup finds
                        // it afterwards. For example, Item[@key='Port'] creates <Item
                        // key="Port"/>.
                        if (hasCondition)
                        {
                            var newConditionNode = CreateNode(conditionNodePrefix, conditionNodeName, conditionValue);
                            AddToParent((XElement)newNode, newConditionNode);
                        }

                        AddToParent(lastParentNode, newNode);
                        // For an attribute step this becomes null, so no deeper steps are created.
                        lastParentNode = newNode as XElement;
                    }
                }
            }
        }

        private static XObject CreateNode(string nodePrefix, string nodeName, string value)
        {
            // XAttribute rejects a null value, so an attribute step can only be created as the
            // final step, where the value is supplied.
            if (IsXmlAttribute(nodePrefix))
                return new XAttribute(nodeName, value);

            var newElement = new XElement(nodeName);
            if (value != null)
                newElement.SetValue(value);
            return newElement;
        }

        private static string GetRegexCapturedValue(GroupCollection groupCollection, string groupName)
        {
            // Returns null for optional groups that took no part in the match, for example
            // ConditionValue on a step without a predicate.
            if (groupCollection[groupName] == null ||
                !groupCollection[groupName].Success ||
                groupCollection[groupName].Captures.Count == 0)
                return null;
            return groupCollection[groupName].Captures[0].Value;
        }

        private static bool ExistsRegexCapturedValue(GroupCollection groupCollection, string groupName)
        {
            // Same test as GetRegexCapturedValue, but only reports whether the group matched; used
            // for the whole predicate group.
            if (groupCollection[groupName] == null ||
                !groupCollection[groupName].Success ||
                groupCollection[groupName].Captures.Count == 0)
                return false;
            return true;
        }

        private static bool IsXmlAttribute(string value)
        {
            // Only '@' marks an attribute; the regex's prefix group allows nothing else besides an
            // empty prefix.
            return value == "@";
        }

        private static XObject FindNode(XDocument document, string xPath)
        {
            var nodes = document.XPathEvaluate(xPath) as IEnumerable;
            if (nodes == null)
                return null;

            // Only the first match is used as the parent for the following steps.
            return nodes.Cast<XObject>().FirstOrDefault();
        }

        private static void AddToParent(XElement parentNode, XObject node)
        {
            var attr = node as XAttribute;
            if (attr != null)
            {
                // The attribute is copied by name and value. SetAttributeValue overwrites an
                // existing attribute of that name instead of adding a duplicate.
                parentNode.SetAttributeValue(attr.Name, attr.Value);
                return;
            }
            parentNode.Add(node);
        }
    }
}
