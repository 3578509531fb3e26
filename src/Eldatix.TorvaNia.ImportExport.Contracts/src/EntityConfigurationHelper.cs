/*
 * Turns imported rows into objects of a type named at runtime. Each row is a dictionary from
 * property path to a value with metadata. Rows come either from a caller through ImportInstances
 * or from a JSON array streamed by ReadInstances, which keeps only keys that are configured and
 * supplied in the requested version. FillInstance walks the target type's public properties,
 * recursing into complex ones through dotted key prefixes and converting mismatched simple values
 * through ParseWithException. A failed conversion is recorded on the row entry's Error and does
 * not stop the row. The property lookup by name and the reflected property lists are kept for the
 * helper's lifetime.
 */
using Eldatix.TorvaNia.Domain.Services.Contracts;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class EntityConfigurationHelper
    {
        private readonly IEntityConfiguration _entityConfiguration;

        /// <summary>
        /// Configured properties by name, used by SetProperty with "!." markers collapsed.
        /// </summary>
        private readonly Dictionary<string, IPropertyConfiguration> _propertyConfigs;

        /// <summary>
        /// Public properties per type, filled on first use by GetTypeProperties.
        /// </summary>
        private readonly IDictionary<Type, PropertyInfo[]> _cache;

        public EntityConfigurationHelper(IEntityConfiguration entityConfiguration)
        {
            _entityConfiguration = entityConfiguration;
            // ToDictionary throws if two configured properties share a name.
            _propertyConfigs = _entityConfiguration.Properties.ToDictionary(x => x.Name);
            _cache = new Dictionary<Type, PropertyInfo[]>();
        }

        /// <summary>
        /// Runs lazily: no type is resolved and no row is converted until the result is enumerated.
        /// Metadata is copied after FillInstance, so conversion errors it wrote into top-level
        /// entries show up in it.
        /// </summary>
        public IEnumerable<ImportedInstance> ImportInstances(string type, IDictionary<string, ValueWithMeta>[] data)
        {
            foreach (var instanceData in data)
            {
                // Passing true means a non-empty row yields an object even when every value is
                // null, while an empty row yields a null Instance.
                var instance = FillInstance(Type.GetType(type, true), instanceData, true);

                yield return new ImportedInstance
                {
                    Instance = instance,
                    Configuration = _entityConfiguration,
                    Metadata = instanceData.ToDictionary(x => x.Key, x => (IValueWithMeta) x.Value)
                };
            }
        }

        /// <summary>
        /// Tokens before the array start are passed over. The method returns on the EndArray and
        /// leaves the reader there. The list is built in full before returning, and its instances
        /// carry no Configuration or Metadata, unlike those from ImportInstances.
        /// </summary>
        public IEnumerable<ImportedInstance> ReadInstances(string type, Newtonsoft.Json.JsonReader reader, Version forVersion)
        {
            List<ImportedInstance> instances = null;
            object instance = null;
            while (true)
            {
                switch (reader.TokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartArray:
                        // Only one array is read per call.
                        if (instances != null)
                        {
                            throw new InvalidOperationException("Unexpected array start.");
                        }
                        instances = new List<ImportedInstance>();
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        if (instance != null)
                        {
                            throw new InvalidOperationException("Unexpected object start.");
                        }
                        // ReadInstance leaves the reader on this object's EndObject.
                        instance = FillInstance(Type.GetType(type, true), ReadInstance(reader, forVersion), true);
                        // Skipping the Read below lets the next pass see that EndObject and add
                        // the instance; reading here would step past it.
                        continue;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        if (instances == null)
                        {
                            throw new InvalidOperationException("Unexpected object end.");
                        }
                        // An object that fills no property gives no instance and is skipped.
                        if (instance != null)
                        {
                            instances.Add(new ImportedInstance {Instance = instance});
                        }
                        instance = null;
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        if (instances == null)
                        {
                            throw new InvalidOperationException("Unexpected array end.");
                        }
                        return instances;
                    // Other tokens, such as comments, are passed over.
                    default:
                        
                        break;
                }
                
                // Running out of input before the EndArray is an error.
                if (!reader.Read())
                {
                    throw new InvalidOperationException($"Unexprected token {reader.TokenType}.");
                }
            }
        }

        /// <summary>
        /// Starts on the current token without reading first, so the reader must be on the object's
        /// StartObject. Only flat objects are accepted: a nested object throws, and keys carry the
        /// full path, such as "Address!.City". Returns on EndObject and leaves the reader there.
        /// </summary>
        private IDictionary<string, ValueWithMeta> ReadInstance(Newtonsoft.Json.JsonReader reader, Version forVersion)
        {
            IDictionary<string, ValueWithMeta> instance = null;
            string propertyName = null;
            for (var hasToken = true; hasToken; hasToken = reader.Read())
            {
                switch (reader.TokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        if (instance != null)
                        {
                            throw new InvalidOperationException("Unexpected object start.");
                        }
                        instance = new Dictionary<string, ValueWithMeta>();
                        break;
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        if (instance == null)
                        {
                            throw new InvalidOperationException("Unexpected property token.");
                        }
                        propertyName = (string) reader.Value;
                        break;
                    case Newtonsoft.Json.JsonToken.String:
                        SetProperty<string>(instance, ref propertyName, reader.Value, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Boolean:
                        SetProperty<bool>(instance, ref propertyName, reader.Value, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Integer:
                        SetProperty<long>(instance, ref propertyName, reader.Value, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Float:
                        // Whatever numeric type the reader gives for a Float token is turned into
                        // a double first, so the cast in SetProperty succeeds.
                        SetProperty<double>(instance, ref propertyName, Convert.ToDouble(reader.Value), forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Bytes:
                        SetProperty<byte[]>(instance, ref propertyName, reader.Value, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Date:
                        // Dates become DateTimeOffset, so they match DateTimeOffset properties in
                        // FillInstance without conversion.
                        SetProperty<DateTimeOffset>(instance, ref propertyName, (DateTimeOffset)(DateTime)reader.Value, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.Null:
                        SetProperty<object>(instance, ref propertyName, null, forVersion);
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        if (instance == null)
                        {
                            throw new InvalidOperationException("Unexpected object end.");
                        }
                        return instance;
                    default:
                        
                        break;
                }
            }
            throw new InvalidOperationException($"Unexprected token {reader.TokenType}.");
        }

        /// <summary>
        /// Keeps a value only if its key, with "!." collapsed to ".", names a configured property
        /// supplied in forVersion. For example, "Address!.City" is checked as "Address.City" but
        /// stored under its original key, so FillInstance still sees the required marker. Any other
        /// value is dropped silently.
        /// </summary>
        private void SetProperty<T>(IDictionary<string, ValueWithMeta> instance, ref string propertyName, object value, Version forVersion)
        {
            if (propertyName == null)
            {
                throw new InvalidOperationException("Unexpected property value token.");
            }

            string propertyNameNoMarks = propertyName.Replace("!.", ".");
            if (_propertyConfigs.ContainsKey(propertyNameNoMarks)
                && _propertyConfigs[propertyNameNoMarks].IsSuppliedInVersion(forVersion))
            {
                instance[propertyName] = new ValueWithMeta
                {
                    Value = (T) value
                };
            }

            // Clearing the name makes a second value with no new property name throw above.
            propertyName = null;
        }

        /// <summary>
        /// Builds one object of entityType from a row. Null or empty data yields null. When
        /// isInstanceRequired is false, an object with no property set to a non-null value also
        /// yields null, so optional nested objects stay unset.
        /// </summary>
        private object FillInstance(Type entityType, IDictionary<string, ValueWithMeta> instanceData, bool isInstanceRequired)
        {
            if (instanceData == null || !instanceData.Any())
            {
                return null;
            }

            // The type needs a public parameterless constructor, or Activator.CreateInstance
            // throws.
            var instance = CreateInstanceOfType(entityType);

            var filledInAnyProperty = false;

            // Dictionary targets take every key and raw value as they are, with no conversion or
            // configuration check.
            if (instance is Dictionary<string, object> dynamicProperties)
            {
                foreach (var p in instanceData)
                {
                    dynamicProperties[p.Key] = p.Value.Value;

                    filledInAnyProperty = true;
                }
            }
            else
            {
                foreach (var propertyInfo in this.GetTypeProperties(entityType))
                {
                    var propertyType = propertyInfo.PropertyType;
                    var nullableUnderlyingPropertyType = Nullable.GetUnderlyingType(propertyType);

                    // Any type outside this list of simple types that is not Nullable<T> is filled
                    // as a nested object from prefixed keys.
                    if (!(propertyType.IsPrimitive || propertyType == typeof(string) || propertyType == typeof(decimal) || propertyType.IsEnum || propertyType == typeof(byte[]) || propertyType == typeof(DateTimeOffset) || propertyType == typeof(DateTime) || propertyType == typeof(Guid)) && nullableUnderlyingPropertyType == null)
                    {
                        // A key such as "Address!.City" marks Address as required. Its prefix then
                        // becomes "Address!", and the nested object is created even if all its
                        // values are null. Because the prefix includes the marker, only the
                        // "Address!." keys are picked up.
                        bool isPropertyNameRequired = CheckIfRequired(instanceData, propertyInfo.Name);

                        // A Dictionary<string, object> property takes keys of the form Tags["x"],
                        // which give the entry x.
                        var nestedProperties = propertyType == typeof(Dictionary<string, object>) ?
                            this.FilterDynamicProperties(
                                instanceData,
                                isPropertyNameRequired
                                    ? propertyInfo.Name + "!"
                                    : propertyInfo.Name)
                            : this.FilterNestedProperties(
                                instanceData,
                                isPropertyNameRequired
                                    ? propertyInfo.Name + "!"
                                    : propertyInfo.Name);

                        if (nestedProperties.Any())
                        {
                            // Recursion handles deeper paths: "A.B.C" becomes "B.C" here and "C"
                            // one level down.
                            var instanceField = this.FillInstance(propertyType, nestedProperties, isPropertyNameRequired);

                            if (instanceField != null)
                            {
                                propertyInfo.SetValue(instance, instanceField);
                                filledInAnyProperty = true;
                            }
                        }
                    }
                    else
                    {
                        if (instanceData.ContainsKey(propertyInfo.Name))
                        {
                            var instanceField = instanceData[propertyInfo.Name].Value;

                            // Nullable properties are compared and converted by their underlying
                            // type, so an int? receives a parsed int.
                            if (nullableUnderlyingPropertyType != null)
                            {
                                propertyType = nullableUnderlyingPropertyType;
                            }

                            // Only values whose runtime type differs are converted. For example, a
                            // long 5 read from JSON into an int property passes through
                            // ParseWithException as "5". A null is assigned as it is.
                            if (instanceField != null && propertyType != instanceField.GetType())
                            {
                                try
                                {
                                    instanceField = ParseWithException(propertyType, instanceField);
                                }
                                catch (Exception ex)
                                {
                                    // On failure the message goes onto the entry's Error and is
                                    // stored back under the same key, so the row's dictionary
                                    // holds it. The property keeps its default and does not count
                                    // as filled.
                                    var valueWithMeta = instanceData[propertyInfo.Name];
                                    valueWithMeta.Error = ex.Message;
                                    instanceData[propertyInfo.Name] = valueWithMeta;

                                    continue;
                                }
                            }

                            propertyInfo.SetValue(instance, instanceField);

                            if (instanceField != null)
                            {
                                filledInAnyProperty = true;
                            }
                        }
                    }
                }
            }

            if (!filledInAnyProperty && !isInstanceRequired)
            {
                return null;
            }

            return instance;
        }

        private static object CreateInstanceOfType(Type type)
        {
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Reflects the public properties of each type once, then serves them from _cache.
        /// </summary>
        private IEnumerable<PropertyInfo> GetTypeProperties(Type type)
        {
            if (!_cache.ContainsKey(type))
            {
                _cache[type] = type.GetProperties();
            }

            return _cache[type];
        }

        /// <summary>
        /// Converts by way of a string. A DateTimeOffset bound for a string property becomes its
        /// UTC round-trip ("O") form; any other value uses ToString(). Enums are validated first,
        /// and byte arrays are decoded from Base64. Everything else goes through the type's
        /// TypeDescriptor converter in the current culture, so number separators follow that
        /// culture. Failures for integer, floating-point and DateTimeOffset types are rethrown with
        /// a readable message; others, such as Guid or bool, pass on the converter's own exception.
        /// </summary>
        private static object ParseWithException(Type type, object value)
        {
            var stringValue = type == typeof(string) && value is DateTimeOffset dtoValue
                ? dtoValue.ToUniversalTime().ToString("O")
                : value.ToString();

            if (type.IsEnum)
            {
                ValidateEnumValue(type, stringValue);
            }

            try
            {
                if (type == typeof(byte[]))
                {
                    return Convert.FromBase64String(stringValue);
                }
                return TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.CurrentCulture, stringValue);
            }
            catch (Exception) when (type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort) || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
            {
                throw new Exception(stringValue + " is not valid integer number or the Excel cell is not properly formatted.");
            }
            catch (Exception) when (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                throw new Exception(stringValue + " is not valid decimal number or the Excel cell is not properly formatted.");
            }
            catch (Exception) when (type == typeof(DateTimeOffset))
            {
                throw new Exception(stringValue + " is not valid date / time or the Excel cell is not properly formatted.");
            }
        }

        /// <summary>
        /// Accepts names and numeric strings that Enum.Parse takes; anything else gets the message
        /// listing possible values. For an enum without [Flags], a numeric string must also match a
        /// defined member: with members 0 to 3, "7" parses but is rejected. A Flags enum with
        /// members 1 and 2 accepts "3" as a combination.
        /// </summary>
        private static void ValidateEnumValue(Type type, string value)
        {
            try
            {
                Enum.Parse(type, value);
            }
            catch (Exception)
            {
                throw InvalidEnumValueException(type, value);
            }

            if (!type.GetCustomAttributes(typeof(FlagsAttribute), false).Any())
            {
                ValidateEnumValueIsDefined(type, value);
            }
        }

        /// <summary>
        /// Only the overload whose T equals the enum's underlying type does any work and returns
        /// true. The others return false, so the chain stops at the match, with ulong tried last.
        /// </summary>
        private static void ValidateEnumValueIsDefined(Type type, string value)
        {
            var underlyingType = type.GetEnumUnderlyingType();
            if (ValidateEnumValueIsDefined<int>(type, underlyingType, value, int.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<long>(type, underlyingType, value, long.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<short>(type, underlyingType, value, short.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<byte>(type, underlyingType, value, byte.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<sbyte>(type, underlyingType, value, sbyte.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<ushort>(type, underlyingType, value, ushort.TryParse))
            {
                return;
            }

            if (ValidateEnumValueIsDefined<uint>(type, underlyingType, value, uint.TryParse))
            {
                return;
            }

            ValidateEnumValueIsDefined<ulong>(type, underlyingType, value, ulong.TryParse);
        }

        /// <summary>
        /// When the value is a name rather than a number, TryParse fails and the value passes,
        /// since Enum.Parse has already accepted it. A numeric string is parsed into the underlying
        /// type, so Enum.IsDefined receives a matching type.
        /// </summary>
        private static bool ValidateEnumValueIsDefined<T>(Type type, Type underlyingType, string value, TryParseHandler<T> parseHandler)
        {
            if (underlyingType == typeof(T))
            {
                T intValue;
                if (parseHandler.Invoke(value, out intValue))
                {
                    if (!Enum.IsDefined(type, intValue))
                    {
                        throw InvalidEnumValueException(type, value);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists every member name as a possible value, except that for enum types whose name
        /// contains "ItemStatus" the name "Outgoing" is left out.
        /// </summary>
        private static Exception InvalidEnumValueException(Type type, string value)
        {
            string[] names = Enum.GetNames(type);
            if (type.Name.Contains("ItemStatus"))
            {
                names = names.Where(x => x != "Outgoing").ToArray();
            }
            return new Exception(value + " is not a valid value for " + type.Name + "." + Environment.NewLine + "Possible values: " + string.Join(", ", names));
        }

        /// <summary>
        /// Matches the numeric types' TryParse(string, out T) signature, so those methods can be
        /// passed as method groups.
        /// </summary>
        private delegate bool TryParseHandler<T>(string value, out T result);

        private static bool CheckIfRequired(IDictionary<string, ValueWithMeta> properties, string parentPropertyName)
        {
            string prefix = parentPropertyName + "!.";

            return properties.Keys.Any(k => k.StartsWith(prefix));
        }

        /// <summary>
        /// Strips the prefix from matching keys: with "Address", the key "Address.City" becomes
        /// "City".
        /// </summary>
        private IDictionary<string, ValueWithMeta> FilterNestedProperties(IDictionary<string, ValueWithMeta> properties, string parentPropertyName)
        {
            string prefix = parentPropertyName + ".";
            var nestedProperties = new Dictionary<string, ValueWithMeta>();

            var keys = properties.Keys.Where(k => k.StartsWith(prefix)).ToArray();
            foreach (var k in keys)
            {
                nestedProperties.Add(k.Replace(prefix, ""), properties[k]);
            }

            return nestedProperties;
        }

        private IDictionary<string, ValueWithMeta> FilterDynamicProperties(IDictionary<string, ValueWithMeta> properties, string parentPropertyName)
        {
            string prefix = parentPropertyName + "[\"";
            string suffix = "\"]";
            var nestedProperties = new Dictionary<string, ValueWithMeta>();

            var keys = properties.Keys.Where(k => k.StartsWith(prefix) && k.EndsWith(suffix)).ToArray();
            foreach (var k in keys)
            {
                nestedProperties.Add(k.Replace(prefix, string.Empty).Replace(suffix, string.Empty), properties[k]);
            }

            return nestedProperties;
        }

        /// <summary>
        /// Returns, in configuration order, the names of configured properties that appear in the
        /// instance's metadata keys after "!." is collapsed. For example, the key "Address!.City"
        /// counts for the property "Address.City". Needs Metadata and Configuration to be set, as
        /// ImportInstances does.
        /// </summary>
        public static string[] GetImportedProperties(IImportedInstance importedInstance)
        {
            var instanceNames = importedInstance.Metadata.Select(x => x.Key.Replace("!.", "."));

            return importedInstance
                .Configuration
                .Properties
                .Where(x => instanceNames.Contains(x.Name))
                .Select(x => x.Name)
                .ToArray();
        }
    }
}
