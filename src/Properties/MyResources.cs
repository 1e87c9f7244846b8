/*
 * Derives an internal class from the project's Resources type without adding any members.
 */
namespace RenreVex.Properties
{
    internal class MyResources : Resources
    {}
}
