using System.Runtime.CompilerServices;

// The test project calls Primer's internal classes (OracleAccess) the way Primer itself does.
[assembly: InternalsVisibleTo("Tests")]
