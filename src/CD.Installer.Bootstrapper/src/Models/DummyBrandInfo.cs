/*
 * Maps a brand key to fixed display data: a product name, application and shortcut names, an icon
 * id and a publisher. Only two exact, case-sensitive keys are recognised. Any other key, including
 * null, leaves every string field null and ManagerIconId at 0, and the readonly fields cannot
 * change after construction.
 */
namespace Eldatix.CD.Installer.Bootstrapper.Models
{
    public class DummyBrandInfo
    {
        public readonly string Name, ApplicationName, ManagerShortcutName, ApplicationPublisher;
        public readonly int ManagerIconId;

        public DummyBrandInfo(string brand)
        {
            switch (brand)
            {
                case "BrameNia":
                    this.Name = "BrameNia";
                    this.ApplicationName = "BrameNia Application Manager";
                    this.ManagerShortcutName = "BrameNia Application Manager";
                    this.ManagerIconId = 0;
                    this.ApplicationPublisher = "AB Eldatix Mitedor";
                    break;
                case "Zalvivia":
                    this.Name = "Zalvivia";
                    this.ApplicationName = "Zalvivia Application Manager";
                    this.ManagerShortcutName = "Zalvivia Application Manager";
                    this.ManagerIconId = 0;
                    this.ApplicationPublisher = "Zalvivia AG";
                    break;
            }
        }
    }
}
