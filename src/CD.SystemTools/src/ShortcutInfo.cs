/*
 * Holds the properties read back from a shortcut and compares them by value. Equals and
 * GetHashCode pass every string through HashCode with the same ignoreCase and
 * handleEmptyStringAsNull flags, with case kept only for Description, so the two stay consistent;
 * changing a flag in one without the other would let equal objects hash differently.
 */
using System;

namespace Eldatix.CD.SystemTools
{
    public class ShortcutInfo
    {
        public string Arguments { get; set; }

        public string Description { get; set; }

        public string TargetPath { get; set; }

        public WindowStyle ShowCommand { get; set; }

        public string WorkingDirectory { get; set; }

        public String IconFilename { get; set; }

        /// <summary>
        /// Only code in this assembly can set the index.
        /// </summary>
        public Int32 IconIndex { get; internal set; }

        public string Hotkey { get; set; }

        /// <summary>
        /// Expects a non-null argument of the same type, which Equals(object) ensures before
        /// calling it; returns false at the first field that differs.
        /// </summary>
        protected bool Equals(ShortcutInfo other)
        {
            if (!Equals(this.Arguments, other.Arguments, ignoreCase: true, handleEmptyStringAsNull: true))
                return false;
            if (!Equals(this.Description, other.Description, ignoreCase: false, handleEmptyStringAsNull: true))
                return false;
            if (!Equals(this.TargetPath, other.TargetPath, ignoreCase: true, handleEmptyStringAsNull: true))
                return false;
            if (this.ShowCommand != other.ShowCommand)
                return false;
            if (!Equals(this.WorkingDirectory, other.WorkingDirectory, ignoreCase: true, handleEmptyStringAsNull: true))
                return false;
            if (!Equals(this.IconFilename, other.IconFilename, ignoreCase: true, handleEmptyStringAsNull: true))
                return false;
            if (this.IconIndex != other.IconIndex)
                return false;
            if (!Equals(this.Hotkey, other.Hotkey, ignoreCase: true, handleEmptyStringAsNull: true))
                return false;
            return true;
        }

        /// <summary>
        /// Both values are normalized with the same flags, then compared with the static
        /// object.Equals, which also handles nulls.
        /// </summary>
        private static bool Equals(string value1, string value2, bool ignoreCase, bool handleEmptyStringAsNull)
        {
            var normalized1 = HashCode.Normalize(value1, ignoreCase, handleEmptyStringAsNull);
            var normalized2 = HashCode.Normalize(value2, ignoreCase, handleEmptyStringAsNull);
            return Equals(normalized1, normalized2);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match means an instance of a derived type never equals a plain
            // ShortcutInfo.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ShortcutInfo) obj);
        }

        /// <summary>
        /// Adds the same fields with the same flags, in the same order as Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(this.Arguments, true, true);
            hashCode.Add(this.Description, false, true);
            hashCode.Add(this.TargetPath, true, true);
            hashCode.Add(this.ShowCommand);
            hashCode.Add(this.WorkingDirectory, true, true);
            hashCode.Add(this.IconFilename, true, true);
            hashCode.Add(this.IconIndex);
            hashCode.Add(this.Hotkey, true, true);
            return hashCode.Compute();
        }
    }
}
