/*
 * Provides extension helpers for synchronization: wrapping collections as data transfer storage,
 * building ID sets, narrowing queries by time range or paging cursor, and writing or reading
 * synchronization payloads as JSON or BSON, optionally gzip-compressed. Every stream method first
 * asks GetWriter or GetReader for a format-specific Newtonsoft writer or reader. When the format
 * matches no case, that helper returns null and the caller does nothing (or returns default). The
 * SynchronizationData envelope methods stamp and check SupportedDataVersion. The
 * DataTransferContextBase overloads hand the writer or reader straight to the contexts' package
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.AccessControl;
using Eldatix.TorvaNia.Domain.Services.Contracts;
using Eldatix.TorvaNia.ImportExport.Contracts;
using TimeRange = Eldatix.TorvaNia.Domain.Model.Range<System.DateTimeOffset>;

namespace Eldatix.TorvaNia.Synchronization.Infrastructure
{
    public static class SynchronizationExtension
    {
        /// <summary>
        /// Written into every envelope by SerializeSynchronizationData and compared by exact string
        /// equality in DeserializeSynchronizationData; a payload carrying any other Version is
        /// rejected there.
        /// </summary>
        private const string SupportedDataVersion = "2.0";
        private const int DefaultBufferSize = 1024;
        /// <summary>
        /// UTF-8 without a byte order mark that throws on invalid bytes; used only by the
        /// uncompressed JSON writer.
        /// </summary>
        private static readonly UTF8Encoding UTF8NoBOM = new UTF8Encoding(false, true);
        /// <summary>
        /// Shared settings passed only by CompressSynchronizationData; other callers supply their
        /// own settings or fall back to the global defaults.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new SynchronizationDataContractResolver()
        };

        /// <summary>
        /// A list is wrapped through GetStorage and any other sequence through the enumerable
        /// constructor; a null collection is not an IList, so the null-conditional call makes the
        /// result null.
        /// </summary>
        public static IDataTransferStorage<T> GetOrCreateDataTransferStorage<T>(this IEnumerable<T> collection)
            where T : class, IIdentifyableType
        {
            return collection is IList<T> storage ? storage.GetStorage() : collection?.CreateDataTransferStorage();
        }

        public static SynchronizationDataTransferStorage<T> GetStorage<T>(this IList<T> storage) where T : class, IIdentifyableType
        {
            return new SynchronizationDataTransferStorage<T>(storage);
        }

        public static IDataTransferStorage<T> CreateDataTransferStorage<T>(this IEnumerable<T> collection)
            where T : class, IIdentifyableType
        {
            return new SynchronizationDataTransferStorage<T>(collection);
        }

        /// <summary>
        /// The predicate is built as an expression, so the query provider decides how the set
        /// membership test runs.
        /// </summary>
        public static IQueryable<T> FilterById<T>(this IQueryable<T> collection, HashSet<string> filteredIds) where T : class, IIdentifyableType
        {
            return collection.Filter(entity => filteredIds.Contains(entity.Id));
        }

        /// <summary>
        /// Duplicate Ids collapse into one entry.
        /// </summary>
        public static HashSet<string> ToIdsHashSet<T>(this IEnumerable<T> collection) where T : class, IIdentifyableType
        {
            return collection.ToHashSet(entity => entity.Id);
        }

        /// <summary>
        /// These overloads project each element with the selector and keep distinct values only, so
        /// a ten-item sequence with three repeated keys gives seven entries.
        /// </summary>
        public static HashSet<int> ToHashSet<T>(this IEnumerable<T> collection, Func<T, int> idSelector)
        {
            return new HashSet<int>(
                collection.Select(idSelector));
        }
        public static HashSet<string> ToHashSet<T>(this IEnumerable<T> collection, Func<T, string> keySelector)
        {
            return new HashSet<string>(
                collection.Select(keySelector));
        }
        public static HashSet<string> ToHashSet(this IEnumerable<string> collection)
        {
            return new HashSet<string>(collection);
        }
        public static IQueryable<T> Filter<T>(this IQueryable<T> collection, Expression<Func<T, bool>> customFilter = null)
        {
            return customFilter != null ? collection.Where(customFilter) : collection;
        }

        /// <summary>
        /// Both bounds are inclusive, and entities with no LastModified always pass; with a range
        /// of 10:00 to 11:00, items stamped 10:00, 11:00 or null are kept and 11:01 is dropped. A
        /// null range returns the input unfiltered.
        /// </summary>
        public static IEnumerable<T> FromTimeRange<T>(this IEnumerable<T> collection, TimeRange timeRange)
            where T: class, IModifyableType {
            return timeRange != null ? collection.Where(entity => entity.LastModified == null || (entity.LastModified >= timeRange.From && entity.LastModified <= timeRange.To)) : collection;    
        }

        public static IQueryable<T> FromTimeRange<T>(this IQueryable<T> collection, TimeRange timeRange) where T: class, IModifyableType
        {
            return timeRange != null ? collection.Where(entity => entity.LastModified == null || (entity.LastModified >= timeRange.From && entity.LastModified <= timeRange.To)) : collection;
        }

        /// <summary>
        /// Same rule as above, but an entity whose Id is in includedIDs passes even when modified
        /// outside the range.
        /// </summary>
        public static IQueryable<T> FromTimeRange<T>(this IQueryable<T> collection, TimeRange timeRange, IReadOnlyCollection<string> includedIDs) where T: class, IModifyableType, IIdentifyableType
        {
            return timeRange != null ? collection.Where(entity => entity.LastModified == null || (entity.LastModified >= timeRange.From && entity.LastModified <= timeRange.To) || includedIDs.Contains(entity.Id)) : collection;
        }
    
        /// <summary>
        /// An entity also passes when any of its ACL entries has a LastModified inside the range,
        /// so a permission change alone brings the entity into the result.
        /// </summary>
        public static IQueryable<T> FromTimeRange<T, TU>(this IQueryable<T> collection, TimeRange timeRange) where T: class, IModifyableType, IAuthorizedEntity<TU> where TU : Acl
        {
            return timeRange != null ? collection.Where(entity => entity.LastModified == null || (entity.LastModified >= timeRange.From && entity.LastModified <= timeRange.To) || entity.Acl.Any(acl => acl.LastModified >= timeRange.From && acl.LastModified <= timeRange.To))  : collection;
        }

        public static IEnumerable<TEntity> PageContextFilter<TEntity, TContextBuilder>(
            this IEnumerable<TEntity> collection,
            SynchronizationEntityPageContext<TEntity, TContextBuilder> pageContext)
            where TEntity : IDbIdentifyableType, IModifyableType
        {
            // Keyset paging on the pair (LastModified, InternalId). If the page left off at
            // (12:00, 57), then (12:00, 58) and (12:01, 3) pass and (12:00, 57) does not. With no
            // cursor the defaults are the minimum DateTimeOffset and 0. Entities with no LastModified
            // come first, so they pass only while the cursor has no LastModified.
            var pageLastInternalId = pageContext.LastInternalId.GetValueOrDefault();
            var pageLastModified = pageContext.LastModified.GetValueOrDefault();
            return collection.Where(
                x => x.LastModified == null
                    ? !pageContext.LastModified.HasValue && x.InternalId > pageLastInternalId
                    : (x.LastModified > pageLastModified || (x.LastModified == pageLastModified && x.InternalId > pageLastInternalId)));
        }

        /// <summary>
        /// Serializes only the package's Entities, using the shared contract-resolver settings.
        /// </summary>
        public static void CompressSynchronizationData(this ModuleDataPackage package, Stream outputStream,
            TimeRange timeRange, string synchronizationId, bool leaveOpen = false, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            SerializeSynchronizationData(package.Entities, outputStream, timeRange, synchronizationId, leaveOpen, noCompression, format, JsonSettings);
        }

        /// <summary>
        /// The result is null only when the reader could not be created; each package becomes an
        /// ImportedEntity carrying just its Data and EntityName.
        /// </summary>
        public static ImportedEntity[] DecompressSynchronizationData(this Stream inputStream, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var entityArray = DeserializeSynchronizationData<IEnumerable<EntityDataPackage>>(inputStream, noCompression, format);
            return entityArray?.Select(x => new ImportedEntity
            {
                Data = x.Data,
                EntityName = x.EntityName
            }).ToArray();
        }

        /// <summary>
        /// Wraps the data in a SynchronizationData envelope with the range bounds, the given Id and
        /// SupportedDataVersion; timeRange is dereferenced, so it must be non-null here.
        /// </summary>
        public static void SerializeSynchronizationData<T>(this T data, Stream outputStream, TimeRange timeRange, string synchronizationId, bool leaveOpen = false, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json,
            JsonSerializerSettings settings = null)
        {
            var writer = GetWriter(outputStream, leaveOpen, noCompression, format);
            // An unmatched format yields no writer, and the call then writes nothing.
            if (writer == null) return;
            using (writer)
            {
                // Without explicit settings the global JsonConvert defaults are used if
                // registered, otherwise the serializer's built-in defaults.
                var jsonSettings = settings ?? JsonConvert.DefaultSettings?.Invoke();
                var serializer = JsonSerializer.Create(jsonSettings);
                serializer.Serialize(writer, new SynchronizationData<T>
                {
                    From = timeRange.From,
                    To = timeRange.To,
                    Version = SupportedDataVersion,
                    Id = synchronizationId,
                    Data = data
                });
            }
        }

        /// <summary>
        /// Reads with a serializer built without custom settings and disposes the reader, which by
        /// default also closes the input stream.
        /// </summary>
        public static T DeserializeSynchronizationData<T>(this Stream inputStream, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var reader = GetReader(inputStream, noCompression, format);
            if (reader == null)
                return default(T);

            SynchronizationData<T> transferData;

            using (reader)
            {
                var serializer = JsonSerializer.Create();
                transferData = serializer.Deserialize<SynchronizationData<T>>(reader);
                if (transferData == null)
                {
                    throw new InvalidOperationException("Wrong synchronization data.");
                }

                // The check runs after the whole envelope is read, so a version mismatch is
                // reported even when the data itself parsed.
                if (transferData.Version != SupportedDataVersion)
                {
                    throw new InvalidOperationException("Wrong synchronization data version.");
                }
            }

            return transferData.Data;
        }

        /// <summary>
        /// Writes an object whose only property is Data and lets the callback emit its value; no
        /// Version, Id or range is written, so this output is meant for DeserializeData rather than
        /// the version-checking reader.
        /// </summary>
        public static void SerializeData(Stream outputStream, Action<JsonWriter> writerFunc, bool leaveOpen = false, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var writer = GetWriter(outputStream, leaveOpen, noCompression, format);
            if (writer == null) return;
            using (writer)
            {
                // The callback must write exactly one value; otherwise the closing WriteEndObject
                // leaves malformed output.
                writer.WriteStartObject();
                writer.WritePropertyName("Data");
                
                writerFunc(writer);

                writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Reads the same envelope type as DeserializeSynchronizationData but without the version
        /// check, so the output of SerializeData is accepted.
        /// </summary>
        public static T DeserializeData<T>(this Stream inputStream, bool noCompression = false, SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var reader = GetReader(inputStream, noCompression, format);
            if (reader == null)
                return default(T);

            SynchronizationData<T> transferData;

            using (reader)
            {
                var serializer = JsonSerializer.Create();
                transferData = serializer.Deserialize<SynchronizationData<T>>(reader);
                if (transferData == null)
                {
                    throw new InvalidOperationException("Wrong synchronization data.");
                }
            }

            return transferData.Data;
        }

        /// <summary>
        /// leaveOpen decides whether disposing the returned writer also closes outputStream;
        /// disposing is also what flushes the gzip trailer.
        /// </summary>
        private static JsonWriter GetWriter(Stream outputStream, bool leaveOpen, bool noCompression, SynchronizationDataFormat format)
        {
            JsonWriter writer = null;
            switch (format)
            {
                case SynchronizationDataFormat.Json:
                case SynchronizationDataFormat.Diff:
                    // Uncompressed JSON uses the BOM-less strict encoding directly on the stream;
                    // compressed JSON puts a StreamWriter with default encoding over a GZipStream,
                    // which carries the leaveOpen flag.
                    writer = noCompression
                        ? new JsonTextWriter(new StreamWriter(outputStream, UTF8NoBOM, DefaultBufferSize, leaveOpen))
                        : new JsonTextWriter(new StreamWriter(new GZipStream(outputStream, CompressionMode.Compress, leaveOpen)));
                    break;
                case SynchronizationDataFormat.Bson:
                    // Uncompressed BSON controls closing through CloseOutput; compressed BSON
                    // leaves that default and lets the GZipStream's leaveOpen protect the
                    // underlying stream.
                    writer = noCompression
                        ? new BsonDataWriter(outputStream) { CloseOutput = !leaveOpen } as JsonWriter
                        : new BsonDataWriter(new GZipStream(outputStream, CompressionMode.Compress, leaveOpen));
                    break;
            }
            return writer;
        }

        /// <summary>
        /// Readers take no leaveOpen flag, so disposing them closes the input stream. BSON dates
        /// are read as local time, and bsonRootValueArray makes the BSON reader treat the root
        /// document as an array.
        /// </summary>
        private static JsonReader GetReader(Stream inputStream, bool noCompression, SynchronizationDataFormat format, bool bsonRootValueArray = false)
        {
            JsonReader reader = null;
            switch (format)
            {
                case SynchronizationDataFormat.Json:
                case SynchronizationDataFormat.Diff:
                    // Json and Diff share the text reader; compression only inserts a GZipStream.
                    reader = noCompression ? new JsonTextReader(new StreamReader(inputStream)) : new JsonTextReader(new StreamReader(new GZipStream(inputStream, CompressionMode.Decompress)));
                    break;
                case SynchronizationDataFormat.Bson:
                    reader = noCompression ? new BsonDataReader(inputStream, bsonRootValueArray, DateTimeKind.Local) : new BsonDataReader(new GZipStream(inputStream, CompressionMode.Decompress), bsonRootValueArray, DateTimeKind.Local);
                    break;
            }
            return reader;
        }

        /// <summary>
        /// Writes the context's package as the whole payload with no envelope; the context drives
        /// the writer itself.
        /// </summary>
        public static void Serialize(
            this DataTransferContextBase dataContext,
            DataTransferFilter filter,
            Stream outputStream,
            Version forVersion = null,
            bool leaveOpen = false,
            bool noCompression = false,
            SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var writer = GetWriter(outputStream, leaveOpen, noCompression, format);
            if (writer == null) return;
            using (writer)
            {
                dataContext.WriteDataPackage(
                    filter,
                    forVersion,
                    writer);
            }
        }

        /// <summary>
        /// Opens BSON with the root treated as an array and hands the unread reader to the context.
        /// </summary>
        public static void Deserialize(
            this DataTransferContextBase dataContext,
            Stream inputStream,
            Version forVersion = null,
            bool noCompression = false,
            SynchronizationDataFormat format = SynchronizationDataFormat.Json)
        {
            var reader = GetReader(inputStream, noCompression, format, true);
            if(reader == null) return;
            using (reader)
            {
                dataContext.ReadDataPackage(
                    reader,
                    forVersion);
            }
        }
        
        /// <summary>
        /// Produces one object with a property per dictionary key whose value the matching context
        /// writes, e.g. {"A": packageA, "B": packageB}; the visitor can append further properties
        /// before the object closes.
        /// </summary>
        public static void Serialize(
            this Dictionary<string, DataTransferContextBase> dataContexts,
            DataTransferFilter filter,
            Stream outputStream,
            Version forVersion = null,
            bool leaveOpen = false,
            bool noCompression = false,
            SynchronizationDataFormat format = SynchronizationDataFormat.Json,
            Action<JsonWriter> noDataContextPropertyVisitor = null)
        {
            var writer = GetWriter(outputStream, leaveOpen, noCompression, format);
            if (writer == null) return;
            using (writer)
            {
                // For BSON the object is wrapped in an array, matching the root-array setting the
                // dictionary Deserialize passes to GetReader.
                if (format == SynchronizationDataFormat.Bson)
                {
                    writer.WriteStartArray();
                }

                writer.WriteStartObject();

                foreach (var context in dataContexts)
                {
                    writer.WritePropertyName(context.Key);

                    context.Value.WriteDataPackage(filter, forVersion, writer);
                }
                
                noDataContextPropertyVisitor?.Invoke(writer);

                writer.WriteEndObject();
                if (format == SynchronizationDataFormat.Bson)
                {
                    writer.WriteEndArray();
                }
            }
        }

        /// <summary>
        /// Walks only the top-level tokens: a context's ReadDataPackage consumes its own value, the
        /// visitor may consume unknown properties, and anything left unclaimed is skipped. BSON
        /// array tokens match no case and are passed over.
        /// </summary>
        public static void Deserialize(
            this Dictionary<string, DataTransferContextBase> dataContexts,
            Stream inputStream,
            Version forVersion = null,
            bool noCompression = false,
            SynchronizationDataFormat format = SynchronizationDataFormat.Json,
            Func<string, JsonReader, bool> noDataContextPropertyVisitor = null)
        {
            var reader = GetReader(inputStream, noCompression, format, true);
            if(reader == null) return;
            using (reader)
            {
                // Tracks a single open top-level object; a second StartObject before its
                // EndObject, or an EndObject with none open, throws.
                var objectStart = false;
                var nextToken = true;
                // Before the first Read the token type is None, which matches no case, so the
                // first pass just advances the reader.
                while (nextToken)
                {
                    switch (reader.TokenType)
                    {
                        case JsonToken.StartObject:
                            if (objectStart)
                            {
                                throw new InvalidOperationException("Unexpected object start.");
                            }

                            objectStart = true;
                            break;
                        case JsonToken.EndObject:
                            if (!objectStart)
                            {
                                throw new InvalidOperationException("Unexpected object end.");
                            }

                            objectStart = false;
                            break;
                        case JsonToken.PropertyName:
                            var propName = reader.Value as string;

                            // Property names are looked up by the dictionary's own comparer; an
                            // unknown name goes to the visitor.
                            if (dataContexts.TryGetValue(propName, out var dataContext))
                            {
                                dataContext.ReadDataPackage(
                                    reader,
                                    forVersion);
                                // Skips the Read at the loop end, so ReadDataPackage must leave
                                // the reader on the token after its package, which is then handled
                                // here.
                                continue;
                            }
                            else
                            {
                                // Returning true means the visitor consumed the value and left the
                                // reader on the next unhandled token, as with a context; returning
                                // false or having no visitor falls through to Skip.
                                if (noDataContextPropertyVisitor?.Invoke(propName, reader) == true)
                                {
                                    continue;
                                }

                                // Skip moves from the property name past its whole value. For
                                // {"X":{"y":1}} it ends on the inner EndObject, and the Read below
                                // then reaches the outer closing brace.
                                reader.Skip();
                            }
                            break;
                    }
                    // Read returns false at end of input, which ends the loop.
                    nextToken = reader.Read();
                }
            }
        }
    }
}
