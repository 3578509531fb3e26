/*
 * Walks an XmlReader and turns its node stream into higher-level callbacks for derived classes. An
 * element's start is reported at once through OnBeginElementRaw, but OnBeginElement is held back
 * until the element turns out to have a child element. A leaf with text, CDATA or no content
 * becomes one OnElement call with its value, and a complex element becomes OnBeginElement followed
 * later by OnEndElement. A stack of per-element child node lists rejects mixed content and decides
 * which whitespace counts as a value. The root element is always reported as complex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Eldatix.CD.Core.Resources;

namespace Eldatix.CD.Core.Serialization
{
	public abstract class XmlDeserializerBase
	{
		#region Nested Types

		private struct NamespaceCache
		{
			/// <summary>
			/// Remembers the last namespace string looked up so repeated names in one namespace
			/// skip XNamespace.Get; being a struct, it keeps its cache only when used in place.
			/// </summary>
			private XNamespace _namespace;
			private string _namespaceName;
			
			public XNamespace Get(string namespaceName) {
				if (namespaceName == _namespaceName) {
					return _namespace;
				}

				_namespaceName = namespaceName;
				_namespace = XNamespace.Get(namespaceName);
				return _namespace;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Element opened but not yet reported through OnBeginElement or OnElement; null once it
		/// has been reported.
		/// </summary>
		private XName _currentElementName;
		private string _currentElementValue;
		private bool _currentElementValueSet;
		private string _elementText;
		private string _elementCData;
		private readonly Stack<List<XmlNodeType>> _nodes;
		/// <summary>
		/// Null before any element, true while the first element is the only one seen, false from
		/// the second element on.
		/// </summary>
		private bool? _isRootElement;

		#endregion

		#region Constructors

		protected XmlDeserializerBase() {
			_nodes = new Stack<List<XmlNodeType>>();
		}

		#endregion

		#region Methods

		protected abstract void OnProcessingInstruction(string name, string value);
		protected abstract void OnBeginElement(XName name);
		protected abstract void OnEndElement(XName name);
		protected abstract void OnElement(XName name, string value);
		protected abstract void OnAttribute(XName elementName, XName attributeName, string value);
		protected abstract void OnBeginElementRaw(XName name);
		protected abstract void OnEndElementRaw(XName name);

		protected virtual void Read(Stream stream) {
			Reset();
			var settings = GetXmlReaderSettings();
			using (XmlReader xmlReader = XmlReader.Create(stream, settings)) {
				Read(xmlReader);
			}
		}

		protected XName GetName(string name) => GetName("", name);

		protected XName GetName(string @namespace, string name) {
		 	if (@namespace == null) {
				throw new ArgumentNullException(nameof(@namespace));
			}
			if (name == null) {
				throw new ArgumentNullException(nameof(name));
			}

			return XNamespace.Get(@namespace).GetName(name);
		}

		private void ProcessBeginElement(XName name) {
			if (_isRootElement.HasValue) {
				_isRootElement = false;
			}
			else {
				_isRootElement = true;
			}
			// A new child means the pending element is complex, so its delayed OnBeginElement is
			// issued now, before this child becomes pending.
			if (_currentElementName != null || _currentElementValueSet) {
				OnBeginElement(_currentElementName);
			}

			_currentElementName = name;
			_currentElementValue = null;
			_currentElementValueSet = false;
		}

		private void ProcessEndElement(XName name) {
			// Only a pending element with a value, a matching name and not the root becomes a
			// leaf: <b>x</b> gives OnElement(b, "x"), while in <a><b>x</b></a> nothing is pending
			// at a's end, giving only OnEndElement(a).
			if (_currentElementName != null && _currentElementValueSet && _currentElementName == name && !_isRootElement.GetValueOrDefault()) {
				OnElement(_currentElementName, _currentElementValue);
			}
			else {
				if (_currentElementName != null) {
					OnBeginElement(_currentElementName);
				}

				OnEndElement(name);
			}

			_currentElementName = null;
			_currentElementValue = null;
			_currentElementValueSet = false;
		}

		private void ProcessText(string value) {
			_currentElementValue = value;
			_currentElementValueSet = true;
		}
		
		private void Read(XmlReader xmlReader) {
			var xmlLineInfo = xmlReader as IXmlLineInfo;
			Func<int> getLineNumber = () => xmlLineInfo?.LineNumber ?? 0;
			Func<int> getLinePosition = () => xmlLineInfo?.LinePosition ?? 0;
			if (xmlReader.ReadState == ReadState.Initial) {
				xmlReader.Read();
			}
			if (xmlReader.ReadState != ReadState.Interactive) {
				throw new XmlException(Strings.ExpectedInteractiveState);
			}

			var namespaceCache = new NamespaceCache();
			var attributeNamespaceCache = new NamespaceCache();
			do {
				switch (xmlReader.NodeType) {
					case XmlNodeType.Element: {
						AddNodeToParent(XmlNodeType.Element, getLineNumber, getLinePosition);
						XName name = namespaceCache.Get(xmlReader.NamespaceURI).GetName(xmlReader.LocalName);
						ProcessBeginElement(name);
						ResetTextContent();
						OnBeginElementRaw(name);
						if (xmlReader.MoveToFirstAttribute()) {
							do {
								// Unprefixed attributes get no namespace, following the XML
								// namespaces rule that default namespaces do not apply to
								// attributes.
								XName attributeName = attributeNamespaceCache.Get(xmlReader.Prefix.Length == 0 ? @"" : xmlReader.NamespaceURI).GetName(xmlReader.LocalName);
								OnAttribute(name, attributeName, xmlReader.Value);
							} while (xmlReader.MoveToNextAttribute());
							xmlReader.MoveToElement();
						}

						// An empty element produces no EndElement node, so its end is processed
						// here with a null value and no child list is pushed.
						if (xmlReader.IsEmptyElement) {
							ProcessText(null);
							ProcessEndElement(name);
							OnEndElementRaw(name);
						}
						else {
							_nodes.Push(new List<XmlNodeType>());
						}
						break;
					}
					case XmlNodeType.EndElement:
						// GetText inspects this element's own child list, so it must run before
						// the list is popped.
						string text = GetText();
						if (text != null) {
							ProcessText(text);
						}

						XName closingEndElement = namespaceCache.Get(xmlReader.NamespaceURI).GetName(xmlReader.LocalName);
						ProcessEndElement(closingEndElement);
						_nodes.Pop();
						ResetTextContent();
						OnEndElementRaw(closingEndElement);
						break;
					case XmlNodeType.Text:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						// Text made only of spaces, tabs, CR and LF is classed as whitespace,
						// whatever node type the reader gave it.
						XmlNodeType nodeType = IsWhitespace(xmlReader.Value) ? XmlNodeType.Whitespace : XmlNodeType.Text;
						AddText(xmlReader.Value, nodeType, getLineNumber, getLinePosition);
						break;
					case XmlNodeType.CDATA:
						AddText(xmlReader.Value, XmlNodeType.CDATA, getLineNumber, getLinePosition);
						break;
					case XmlNodeType.ProcessingInstruction:
						OnProcessingInstruction(xmlReader.Name, xmlReader.Value);
						break;
					case XmlNodeType.EntityReference:
						if (xmlReader.CanResolveEntity) {
							xmlReader.ResolveEntity();
							break;
						}

						throw new XmlException(Strings.UnresolvedEntityReference, null, getLineNumber(), getLinePosition());
					default:
						throw new XmlException(string.Format(Strings.UnexpectedNodeType, xmlReader.NodeType), null, getLineNumber(), getLinePosition());
					case XmlNodeType.Comment:
					case XmlNodeType.DocumentType:
					case XmlNodeType.EndEntity:
					case XmlNodeType.XmlDeclaration:
						break;
				}
			}
			while (xmlReader.Read());
		}

		private bool AddNodeToParent(XmlNodeType nodeType, Func<int> getLineNumber, Func<int> getLinePosition) {
			if (_nodes.Count == 0) {
				return true;
			}

			var nodeList = _nodes.Peek();
			nodeList.Add(nodeType);
			// Counts distinct non-whitespace kinds among the children: [Whitespace, Element,
			// Whitespace] gives 1, while [Text, Element] gives 2 and is mixed content.
			int nodes = nodeList.Where(x => x != XmlNodeType.Whitespace).Distinct().Count();
			if (nodes > 1) {
				throw new XmlException(string.Format(Strings.MixedContent), null, getLineNumber(), getLinePosition());
			}

			// False only for whitespace beside another node kind, telling AddText to drop it;
			// whitespace that is the whole content so far is kept. True when no element is open.
			return !(nodeType == XmlNodeType.Whitespace && nodes == 1);
		}

		private void AddText(string text, XmlNodeType nodeType, Func<int> getLineNumber, Func<int> getLinePosition) {
			// only whitespace as mixed content should be added
			if (!AddNodeToParent(nodeType, getLineNumber, getLinePosition) && nodeType == XmlNodeType.Whitespace) {
				return;
			}

			if (nodeType == XmlNodeType.CDATA) {
				if (_elementCData == null) {
					_elementCData = text;
				}
				else {
					_elementCData += text;
				}
			}
			else {
				if (_elementText == null) {
					_elementText = text;
				}
				else {
					_elementText += text;
				}
			}
		}

		private string GetText() {
			if (_elementCData != null) {
				return _elementCData;
			}

			if (_elementText != null) {
				return _elementText;
			}

			// return empty string if this is no mixed content
			if (_nodes.Count > 0 && _nodes.Peek().Count == 0) {
				return @"";
			}

			return null;
		}

		private static bool IsWhitespace(string s) {
			for (int i = 0; i < s.Length; ++i) {
				char c = s[i];
				if (c != ' ' && c != '\t' && c != '\r' && c != '\n') {
					return false;
				}
			}

			return true;
		}

		private void ResetTextContent() {
			_elementText = null;
			_elementCData = null;
		}

		private void Reset() {
			_currentElementName = null;
			_currentElementValue = null;
			_currentElementValueSet = false;
			_elementCData = null;
			_elementText = null;
			_isRootElement = null;
			_nodes.Clear();
		}

		private static XmlReaderSettings GetXmlReaderSettings() {
			// Whitespace nodes are kept so they reach the mixed-content rules; DTDs are skipped
			// rather than processed, no resolver is set, and entity expansion is capped at
			// 10,000,000 characters.
			var settings = new XmlReaderSettings
			{
				IgnoreWhitespace = false, // Because deserializer sometimes checks whether value is white space
				DtdProcessing = DtdProcessing.Ignore, // Report error if this does not work
				MaxCharactersFromEntities = 10000000,
				XmlResolver = null // Report error if this does not work
			};
			
			return settings;
		}

		#endregion
	}
}
