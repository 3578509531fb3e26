/*
 * Describes an exportable entity and its attributes, and converts arrays of these descriptions to
 * and from one delimited string. Each entry is written as
 * ModuleName|Name|DisplayName|IsSelected|attributes, with attributes joined by "!!" and entries
 * joined by "#". ArrayFromString and FromString split that text in the same order.
 */
using System;
using System.Linq;
using System.Text;
using Eldatix.TorvaNia.Infrastructure.Data;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class EntityMetadata
    {
        private const char Separator = '|';

        /// <summary>
        /// Only DisplayName goes through the escaper, so ModuleName and Name must not contain '|'
        /// or '#' if they are to read back intact.
        /// </summary>
        public static readonly StringEscaper Escaper = new StringEscaper('%', "%", "|", "#", "!", ";", ".");

        public string ModuleName { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Not part of the string form, so it always reads back as false.
        /// </summary>
        public bool RequiresDocumentsStream { get; set; }

        public AttributeMetadata[] Attributes { get; set; }

        public new static string ToString(EntityMetadata[] metadata)
        {
            var result = string.Join("#", metadata.Select(m => m.ToString()));
            return result;
        }

        /// <summary>
        /// Empty segments are dropped, so an empty string gives an empty array.
        /// </summary>
        public static EntityMetadata[] ArrayFromString(string serialized)
        {
            return serialized
                .Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(FromString).ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.ModuleName);
            sb.Append(Separator);
            sb.Append(this.Name);
            sb.Append(Separator);
            sb.Append(Escaper.EscapeString(this.DisplayName));
            sb.Append(Separator);
            sb.Append(this.IsSelected);
            sb.Append(Separator);
            sb.Append(string.Join("!!", this.Attributes.Select(a => a.ToString())));
            return sb.ToString();
        }

        private static EntityMetadata FromString(string serialized)
        {
            // A segment with fewer than five parts throws when indexed.
            var parts = serialized.Split(new[] { Separator }, StringSplitOptions.None);
            // The "!!" text becomes the character set {'!'}, so attributes are split on each '!'
            // with empty pieces dropped: "a!!b" gives "a" and "b".
            return new EntityMetadata
            {
                ModuleName = parts[0],
                Name = parts[1],
                DisplayName = Escaper.UnescapeString(parts[2]),
                IsSelected = Convert.ToBoolean(parts[3]),
                Attributes = parts[4].Split("!!".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(AttributeMetadata.FromString).ToArray()
            };
        }
    }
}
