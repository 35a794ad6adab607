using System;

/// <summary>
/// Read-only at runtime; it has to be changed by hand together with the build script's version.
/// </summary>
public static class CurrentBundleVersion
{
    //***********************************************
    // ВАЖНО - ВЕРСИЯ ДОЛЖНА БЫТЬ ОБНОВЛЕНА В БУЛД СКРИПТЕ
    //***********************************************
    public static readonly String version = "1.2.2";    
}
