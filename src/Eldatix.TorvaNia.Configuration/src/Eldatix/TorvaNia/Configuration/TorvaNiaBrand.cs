namespace Eldatix.TorvaNia.Configuration
{
    /// <summary>
    /// Brand ids as configured in Security:BrandId / BrandIds.
    /// </summary>
    public enum TorvaNiaBrand
    {
        NoBrand = 0,
        Zalvivia = 1,
        Mitedor = 2,
        Valvilia = 3,
        Pramet = 4,
        Eldatix = 5,
    }

    /// <summary>
    /// Visual themes; a brand id maps to the theme with the same value.
    /// </summary>
    public enum TorvaNiaTheme
    {
        Unknown = -1,
        Default = 0,
        TorvaNia = Default,
        ToolStation = 1,
        EldatixMitedorToolLogistics = 2,
        ValviliaPoint = 3,
        ProLog = 4,
        SelvoVel = 5,
    }

    /// <summary>
    /// Environment names that may appear as a URL segment next to a theme name. No code names a
    /// value.
    /// </summary>
    public enum TorvaNiaEnvironment
    {
    }
}
