/*
 * Builds an object graph from XML by reacting to the callbacks of XmlDeserializerBase. Derived
 * classes register a factory per element name and, per runtime type, setters for child element and
 * attribute names. A stack holds the object of each open element, with null for an element whose
 * name has no factory. An object is pushed when its element first needs one, handed to the
 * parent's setter for that element name, and popped at the element's end. The object created for
 * the root element is what Deserialize returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Eldatix.CD.Core.Serialization
{
	public class XmlDeserializer: XmlDeserializerBase
	{
		#region Fields

		private readonly Dictionary<XName, Func<object>> _typeFactories;
		private readonly Dictionary<Type, Dictionary<XName, Action<object, object>>> _memberSettersForElements;
		private readonly Dictionary<Type, Dictionary<XName, Action<object, object>>> _memberSettersForAttributes;
		/// <summary>
		/// Top is the innermost open element; under a null entry no setter is found, so that whole
		/// subtree is attached to nothing.
		/// </summary>
		private readonly Stack<object> _deserializedObjects;
		private readonly Stack<Action<object, object>> _activeSetters;
		private object _deserializedObject;
		/// <summary>
		/// While set, the next GetCurrentObject call creates and pushes the object for the element
		/// just opened instead of peeking.
		/// </summary>
		private bool _newObjectNeeded;
		private bool _skipElement;
		/// <summary>
		/// Set when attributes already pushed this element's object, so OnElement must pop it,
		/// since a leaf gets no OnEndElement.
		/// </summary>
		private bool _attributeObjectPushed;
		
		#endregion

		#region Constructors

		public XmlDeserializer() {
			_typeFactories = new Dictionary<XName, Func<object>>();
			_memberSettersForElements = new Dictionary<Type, Dictionary<XName, Action<object, object>>>();
			_memberSettersForAttributes = new Dictionary<Type, Dictionary<XName, Action<object, object>>>();
			_deserializedObjects = new Stack<object>();
			_activeSetters = new Stack<Action<object, object>>();
		}

		#endregion

		#region Methods

		public T Deserialize<T>(Stream stream) {
			_deserializedObjects.Clear();
			_activeSetters.Clear();
			_deserializedObject = null;
			_newObjectNeeded = false;
			_skipElement = false;
			_attributeObjectPushed = false;
			
			Read(stream);

			return (T)_deserializedObject;
		}

		protected void AddTypeMapping<T>(XName xmlElementName, Func<T> typeFactory) {
			// Dictionary.Add makes a second factory for the same element name throw
			// ArgumentException.
			_typeFactories.Add(xmlElementName, () => typeFactory());
		}

		/// <summary>
		/// Not necessary to specify both member setters and attribute setters.
		/// </summary>
		protected void AddMemberMappingForElement<T>(XName xmlElementName, Action<T, object> memberSetter) {
			Dictionary<XName, Action<object, object>> members;
			// Setters are grouped by T, which must be the exact runtime type of the target,
			// because lookup uses GetType() and never walks base types.
			if (!_memberSettersForElements.TryGetValue(typeof(T), out members)) {
				members = new Dictionary<XName, Action<object, object>>();
				_memberSettersForElements.Add(typeof(T), members);
			}

			members.Add(xmlElementName, (obj, value) => memberSetter((T)obj, value));
		}

		/// <summary>
		/// Not necessary to specify both member setters and attribute setters.
		/// </summary>
		protected void AddMemberMappingForAttribute<T>(XName xmlAttributeName, Action<T, object> memberSetter) {
			Dictionary<XName, Action<object, object>> attributes;
			if (!_memberSettersForAttributes.TryGetValue(typeof(T), out attributes)) {
				attributes = new Dictionary<XName, Action<object, object>>();
				_memberSettersForAttributes.Add(typeof(T), attributes);
			}

			attributes.Add(xmlAttributeName, (obj, value) => memberSetter((T)obj, value));
		}

		private Action<object, object> GetSetterForElement(XName xmlElementName) {

			if (_deserializedObjects.Count == 0) {
				throw new XmlException(@"No deserialized object found");
			}
			
			var currentObject = _deserializedObjects.Peek();
			if (currentObject == null) {
				return null;
			}
			Type type = currentObject.GetType();
			Dictionary<XName, Action<object, object>> members;
			
			Action<object, object> setter;
			if (!_memberSettersForElements.TryGetValue(type, out members) || !members.TryGetValue(xmlElementName, out setter)) {
				return null;
			}

			return setter;
		}

		private Action<object, object> GetSetterForAttribute(XName xmlAttributeName) {
			if (_deserializedObjects.Count == 0) {
				throw new XmlException(@"No deserialized object found");
			}
			var currentObject = _deserializedObjects.Peek();
			if (currentObject == null) {
				return null;
			}
			Type type = currentObject.GetType();
			Dictionary<XName, Action<object, object>> attributes;
			Action<object, object> setter;
			if (!_memberSettersForAttributes.TryGetValue(type, out attributes) || !attributes.TryGetValue(xmlAttributeName, out setter)) {
				return null;
			}

			return setter;
		}
		
		protected override void OnProcessingInstruction(string name, string value) {
		}

		protected override void OnAttribute(XName elementName, XName attributeName, string value) {
			if (_newObjectNeeded) {
				_attributeObjectPushed = true;
			}
			object currentObject = GetCurrentObject(elementName);
			// Delegate contravariance lets the object-valued setter be called with a string, so
			// attribute values reach setters as raw text; unmapped attributes are skipped.
			Action<object, string> setter = (Action<object, string>)GetSetterForAttribute(attributeName);
			setter?.Invoke(currentObject, value);
		}

		protected override void OnElement(XName name, string value) {
			// For an unmapped leaf the null placeholder is dropped and the text goes to the
			// parent's setter below, which already received null for this name when the
			// placeholder was made.
			if (_attributeObjectPushed) {
				_attributeObjectPushed = false;
				// The attributes pushed an object for this element; a mapped one is complete here.
				if (_deserializedObjects.Pop() != null || _deserializedObjects.Count == 0) {
					return;
				}
			}
			if (_deserializedObjects.Count == 0 && value == null) {
				// ignore the empty stuff around the deserialized object
				GetCurrentObject(name);
				return;
			}

		    // A leaf without attributes pushed nothing, so the top is the parent and the text goes
		    // to its setter for this name.
		    object currentObject = GetObject();
			Action<object, string> setter = (Action<object, string>)GetSetterForElement(name);
			setter?.Invoke(currentObject, value);
		}

		protected override void OnBeginElement(XName name) {
			// Only reached once this element has a child, so its object is popped in OnEndElement;
			// clearing the flag keeps the first child's OnElement from popping it.
			_skipElement = false;
			_attributeObjectPushed = false;
			GetCurrentObject(name);
		}

		protected override void OnEndElement(XName name) {
			_deserializedObjects.Pop();
		}

		protected override void OnBeginElementRaw(XName name) {
			_newObjectNeeded = true;
		}

		protected override void OnEndElementRaw(XName name) {
			_newObjectNeeded = true;
		}

		private object GetCurrentObject(XName elementName) {
			object res;
			if (_newObjectNeeded) {
				Action<object, object> setter;
				// With nothing open this is the root, whose object is stored as the result instead
				// of being set on a parent.
				if (_deserializedObjects.Count == 0) {
					setter = (dummy, value) => {
						_deserializedObject = value;
					};
				}
				else {
					setter = GetSetterForElement(elementName);
				}

				object parentObj = null;
				if (_deserializedObjects.Count != 0) {
					parentObj = _deserializedObjects.Peek();
				}

				res = CreateObject(elementName); // set _skipElement
				if (setter != null) {
					setter(parentObj, res); // if skip element, parameter are null
				}

				_newObjectNeeded = false;
			}
			else {
				res = GetObject();
			}

			return res;
		}

		private object GetObject() {
			if (_deserializedObjects.Count == 0) {
				throw new XmlException("There is no deserialized object");
			}

			return _deserializedObjects.Peek();
		}

		private object CreateObject(XName xmlElementName) {
			if (_typeFactories.TryGetValue(xmlElementName, out var typeFactory)) {
				var value = typeFactory();
				_deserializedObjects.Push(value);
				return value;
			}

			// Ignore the entire element and all subvalues if no type is configured
			_skipElement = true;
			_deserializedObjects.Push(null);
			return null;
		}

		#endregion
	}
}
