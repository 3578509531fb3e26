namespace Eldatix.AP.Common.Serialization
{
    using System.IO;

    /// <summary>
    /// The Stream overload of Deserialize takes serialized data and the string overload takes JSON
    /// text. A bare null argument is ambiguous between the two at compile time, so cast it to
    /// Stream or string.
    /// </summary>
    public interface IDataSerializer
    {
        /// <summary>
        /// Serializes <paramref name="obj" /> to Stream breaking its serialized form into chunks.
        /// </summary>
        /// <param name="obj">The value to serialize.</param>
        /// <returns><see cref="Stream" /> instance with <paramref name="obj" /> serialized form.
        /// A consumer of the returned <see cref="Stream" /> instance is allowed to seek and read. Writes are not supported.
        /// </returns>
        Stream Serialize<TObject>(TObject obj);

        /// <summary>
        /// Deserializes <paramref name="source" /> Stream to an instance of <typeparamref name="TObject" />.
        /// </summary>
        /// <typeparam name="TObject">A type to deserialize to.</typeparam>
        /// <param name="source">The Stream value represents serialized instance, <typeparamref name="TObject" />.
        /// A consumer is allowed to pass a Stream built by a previous serialization as well as external data.
        /// The underlying <paramref name="source" /> stream is reset automatically.</param>
        /// <returns>Returns a value of the type <typeparamref name="TObject" /> or null if a consumer passes a null <paramref name="source" />.</returns>
        TObject Deserialize<TObject>(Stream source);

        /// <summary>
        /// Serializes an object to a string.
        /// It converts any object to its string (JSON) representation.
        /// </summary>
        /// <param name="value" />
        /// <returns></returns>
        string Serialize2String(object value);

        /// <summary>
        /// Converts a JSON text to an object instance.
        /// </summary>
        /// <typeparam name="TObject">Type of the object to return.</typeparam>
        /// <param name="data">Object converted to a JSON string.</param>
        /// <returns>An instance of TObject</returns>
        TObject Deserialize<TObject>(string data);
    }
}
