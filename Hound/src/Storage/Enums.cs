/*
 * Outcomes of load and save operations; loading also reports missing data.
 */
namespace Hound.Storage
{
public enum LoadResult
{
    Success,
    Failed,
    NotExist,
}

public enum SaveResult
{
    Success,
    Failed,
}
}
