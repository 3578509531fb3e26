/*
 * Lets Json.NET deserialize a value declared as an interface by creating a concrete class and
 * filling it from the JSON object. It only reads; with CanWrite false, writing uses the
 * serializer's default handling.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Eldatix.CD.Manager.Pkg.Repository.Converters
{
    public class InterfaceToConcreteConverter<TInterface, TConcrete> : JsonConverter
        where TConcrete : new()
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TInterface);
        }

        public override bool CanRead => true;

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            object newValue = null;

            if (objectType == typeof(TInterface))
            {
                newValue = new TConcrete();
                // The whole JSON object is loaded and then re-read, so Populate can set the
                // concrete instance's properties using the serializer's usual settings.
                serializer.Populate(JObject.Load(reader).CreateReader(), newValue);
            }

            // Null is returned when any type other than TInterface is requested.
            return newValue;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
