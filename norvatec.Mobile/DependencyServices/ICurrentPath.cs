/*
 * Contract that shared code resolves through DependencyService to get a directory path from
 * platform code.
 */
namespace norvatec.Mobile.DependencyServices
{
    public interface ICurrentPath
    {
        string GetCurrentPath();
    }
}
