using Se.AlteTec.License;

// The module's licence: "EmailEncoder" in beldaviaLicense.config in the site's folder.
[assembly: LicenseSettings("EmailEncoder")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
