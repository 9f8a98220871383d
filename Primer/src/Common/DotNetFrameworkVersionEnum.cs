/*
 * Lists the .NET Framework versions from 1.0 through 4.5 as enumeration values.
 */
namespace Primer.Common
{
    public enum DotNetFrameworkVersionEnum
    {
        Version10,
        Version11,
        Version20,
        Version30,
        Version35,
        Version40,
        Version45
    }
}
