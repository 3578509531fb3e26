/*
 * Pairs a shortcut's fixed identifier, which Brand uses for lookup, with its display name.
 */
namespace Eldatix.CD.BrandsRepository {
  public class Shortcut {
    public string ShortcutId { get; set; }
    public string ShortcutName { get; set; }
    public override string ToString() {
      return ShortcutName;
    }
  }
}
