/*
 * Lists the kinds of indexed entry: unknown, resource, task and group.
 */
namespace cJkBasicObject
{
    public enum tsIndexType
    {
        stUnknow,
        stResource,
        stTask,
        stGroup,
    }
}
