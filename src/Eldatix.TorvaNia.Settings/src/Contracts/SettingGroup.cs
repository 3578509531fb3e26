using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Settings.Contracts
{
    /// <summary>
    /// A named group of setting values. Derived groups expose typed properties over the values;
    /// a value that is not stored falls back to the group's default SettingValue of that id.
    /// </summary>
    public class SettingGroup : Entity
    {
        private const char ArraySeparator = '|';

        public SettingGroup()
        {
            SettingValues = new List<SettingValue>();
        }

        public SettingGroup(SettingGroup settingGroup, IEnumerable<SettingValue> settingValues)
            : this()
        {
            if (settingGroup != null)
            {
                InternalId = settingGroup.InternalId;
                Id = settingGroup.Id;
                Name = settingGroup.Name;
                CustomerId = settingGroup.CustomerId;
                IsDeleted = settingGroup.IsDeleted;
                Version = settingGroup.Version;
                CreatedBy = settingGroup.CreatedBy;
                CreatedOn = settingGroup.CreatedOn;
                ModifiedBy = settingGroup.ModifiedBy;
                LastModified = settingGroup.LastModified;
            }

            if (settingValues != null)
            {
                SettingValues = settingValues.ToList();
            }
        }

        public string Name { get; set; }

        public virtual ICollection<SettingValue> SettingValues { get; set; }

        /// <summary>
        /// Copies of the default values that the group type declares as static SettingValue fields.
        /// </summary>
        public static List<SettingValue> GetDefaultValues<T>() where T : SettingGroup
        {
            return typeof(T).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                .Where(x => x.FieldType == typeof(SettingValue))
                .Select(x => (SettingValue)x.GetValue(null))
                .Where(x => x != null)
                .Select(x => new SettingValue
                {
                    Id = x.Id,
                    SettingGroupId = x.SettingGroupId,
                    Value = x.Value,
                    DataType = x.DataType,
                    AllowedValues = x.AllowedValues
                })
                .ToList();
        }

        /// <summary>
        /// Ids of the settings of the group type: the names of the settable properties it declares.
        /// Reads no field, so a static initializer of the group type may call it.
        /// </summary>
        public static HashSet<string> GetSettingGroupIds<T>() where T : SettingGroup
        {
            return new HashSet<string>(typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                .Where(x => x.CanWrite && x.Name != nameof(Id))
                .Select(x => x.Name));
        }

        protected string GetStringSetting(string id, SettingValue defaultValue)
        {
            return GetSettingValue(id, defaultValue)?.Value;
        }

        protected bool? GetBooleanSetting(string id, SettingValue defaultValue)
        {
            return bool.TryParse(GetStringSetting(id, defaultValue), out var value) ? value : (bool?)null;
        }

        protected int? GetIntSetting(string id, SettingValue defaultValue)
        {
            return int.TryParse(GetStringSetting(id, defaultValue), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : (int?)null;
        }

        protected decimal? GetDecimalSetting(string id, SettingValue defaultValue)
        {
            return decimal.TryParse(GetStringSetting(id, defaultValue), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;
        }

        protected DateTimeOffset? GetDateTimeOffsetSetting(string id, SettingValue defaultValue)
        {
            return DateTimeOffset.TryParse(GetStringSetting(id, defaultValue), CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : (DateTimeOffset?)null;
        }

        protected string[] GetArraySetting(string id, SettingValue defaultValue)
        {
            return GetStringSetting(id, defaultValue)?.Split(new[] { ArraySeparator }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        }

        /// <summary>
        /// Stores the value as text under the id; a value not stored yet is added with the
        /// default's data type and allowed values.
        /// </summary>
        protected void SetSetting(string id, object value, SettingValue defaultValue)
        {
            if (SettingValues == null)
            {
                SettingValues = new List<SettingValue>();
            }

            var settingValue = SettingValues.FirstOrDefault(x => x.Id == id);
            if (settingValue == null)
            {
                settingValue = new SettingValue
                {
                    Id = id,
                    SettingGroupId = defaultValue?.SettingGroupId ?? Id,
                    DataType = defaultValue?.DataType,
                    AllowedValues = defaultValue?.AllowedValues
                };
                SettingValues.Add(settingValue);
            }

            settingValue.Value = ToText(value);
        }

        private SettingValue GetSettingValue(string id, SettingValue defaultValue)
        {
            return SettingValues?.FirstOrDefault(x => x.Id == id) ?? defaultValue;
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case string[] array:
                    return string.Join(ArraySeparator.ToString(), array);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
