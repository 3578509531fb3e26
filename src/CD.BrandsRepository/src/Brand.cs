/*
 * Holds one brand's settings as plain data filled from JSON. The four shortcut properties look up
 * an entry in Shortcuts by a fixed identifier and return its display name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Eldatix.CD.BrandsRepository {
  public class Brand {
    public string Id { get; set; }
    public string Name { get; set; }
    public string ApplicationFamily { get; set; }
    public string ApplicationPublisher { get; set; }
    public string PublicSignKey { get; set; }
    public IList<Shortcut> Shortcuts { get; set; }
    public string ShortcutFolder { get; set; }
    public string Icon { get; set; }
    public string ShortcutIcon { get; set; }
    public string TrayIcon { get; set; }
    /// <summary>
    /// Single throws InvalidOperationException when no entry has this identifier or more than one
    /// does, and ArgumentNullException when Shortcuts is null. The same holds for the three
    /// properties below.
    /// </summary>
    public string ShortcutManager => Shortcuts
      .Single(s => s.ShortcutId == "Manager")
      .ShortcutName;
    public string ShortcutClient => Shortcuts
      .Single(s => s.ShortcutId == "Client")
      .ShortcutName;
    public string ShortcutServer => Shortcuts
      .Single(s => s.ShortcutId == "Server")
      .ShortcutName;
    public string ShortcutAdminClient => Shortcuts
      .Single(s => s.ShortcutId == "AdminClient")
      .ShortcutName;
    public string SplashScreen { get; set; }
    public override string ToString() {
      return Name;
    }
  }
}
