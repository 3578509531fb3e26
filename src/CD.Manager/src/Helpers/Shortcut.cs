/*
 * Immutable description of a shortcut: target executable, destination, file name and directory.
 * Equality compares Directory, Filename and TargetExe ordinally and requires the exact same
 * runtime type. Destination is left out, so two shortcuts that differ only there count as equal.
 */
namespace Eldatix.CD.Manager.Helpers
{
	internal class Shortcut
	{
		public Shortcut(string targetExe, ShortcutDestination destination, string filename, string directory)
		{
			TargetExe = targetExe;
			Filename = filename;
			Directory = directory;
			Destination = destination;
		}

		public string Directory { get; }

		public string Filename { get; }

		public string TargetExe { get; }

		public ShortcutDestination Destination { get; }

		protected bool Equals(Shortcut other)
		{
			return string.Equals(Directory, other.Directory) && string.Equals(Filename, other.Filename) && string.Equals(TargetExe, other.TargetExe);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != GetType())
				return false;
			return Equals((Shortcut)obj);
		}

		/// <summary>
		/// Uses the same three fields as Equals, so equal shortcuts hash alike. Null fields
		/// contribute 0, and the unchecked multiply by 397 may overflow without throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Directory?.GetHashCode() ?? 0;
				hashCode = (hashCode * 397) ^ (Filename?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (TargetExe?.GetHashCode() ?? 0);
				return hashCode;
			}
		}
	}
}
