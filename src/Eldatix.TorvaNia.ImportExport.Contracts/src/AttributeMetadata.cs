/*
 * Describes one attribute of an exported entity and converts it to and from a single
 * semicolon-separated line. ToString writes six fields in a fixed order and escapes only the
 * display name. FromString splits the line and reads the fields back by position, and it accepts
 * lines that stop after the fourth or fifth field. The copy constructor duplicates all nine
 * properties, including the three flags that the text form does not carry.
 */
using System;
using System.Text;

namespace Eldatix.TorvaNia.ImportExport.Contracts
{
    public class AttributeMetadata
    {
        /// <summary>
        /// Fields are read back by position, so this character must not appear unescaped inside
        /// Name or StreamPathProperty.
        /// </summary>
        private const char Separator = ';';
        
        public AttributeMetadata()
        {
            
        }

        /// <summary>
        /// A null template throws NullReferenceException on the first property read.
        /// </summary>
        public AttributeMetadata(AttributeMetadata template)
        {
            Name = template.Name;
            DisplayName = template.DisplayName;
            IsMandatory = template.IsMandatory;
            IsSelected = template.IsSelected;
            ContainsStream = template.ContainsStream;
            StreamPathProperty = template.StreamPathProperty;
            IsInvisible = template.IsInvisible;
            IsForExport = template.IsForExport;
            IsDynamicPropertiesContainer = template.IsDynamicPropertiesContainer;
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsMandatory { get; set; }

        public bool IsSelected { get; set; }

        public bool ContainsStream { get; set; }

        public string StreamPathProperty { get; set; }

        public bool IsInvisible { get; set; }

        public bool IsForExport { get; set; }

        public bool IsDynamicPropertiesContainer { get; set; }

        /// <summary>
        /// Example: IsMandatory true, the other two flags false and a null StreamPathProperty give
        /// Name, the escaped display name, then True;False;False; ending in a separator, because
        /// appending a null string adds nothing. IsInvisible, IsForExport and
        /// IsDynamicPropertiesContainer are not written.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Name);
            sb.Append(Separator);
            sb.Append(EntityMetadata.Escaper.EscapeString(DisplayName));
            sb.Append(Separator);
            // A bool appends as True or False, which Convert.ToBoolean in FromString parses back.
            sb.Append(IsMandatory);
            sb.Append(Separator);
            sb.Append(IsSelected);
            sb.Append(Separator);
            sb.Append(ContainsStream);
            sb.Append(Separator);
            sb.Append(StreamPathProperty);
            return sb.ToString();
        }

        public static AttributeMetadata FromString(string stringData)
        {
            // Empty fragments are kept so fields stay in place; the trailing empty fragment left by a
            // null StreamPathProperty is read back as null. Fewer than four fragments makes the indexing below throw.
            var fragments = stringData.Split(new[] { Separator }, StringSplitOptions.None);
            var result = new AttributeMetadata
            {
                Name = fragments[0],
                DisplayName = EntityMetadata.Escaper.UnescapeString(fragments[1]),
                IsMandatory = Convert.ToBoolean(fragments[2]),
                IsSelected = Convert.ToBoolean(fragments[3])
            };

            // A line of exactly four fragments leaves ContainsStream at false. Any fragment in
            // positions 2 to 4 that is not a boolean text makes Convert.ToBoolean throw
            // FormatException.
            if (fragments.Length > 4)
            {
                result.ContainsStream = Convert.ToBoolean(fragments[4]);
            }

            if (fragments.Length > 5 && fragments[5].Length > 0)
            {
                result.StreamPathProperty = fragments[5];
            }

            return result;
        }
    }
}
