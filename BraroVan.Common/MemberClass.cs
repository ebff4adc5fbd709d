/*
 * Declares an empty internal MemberClass with no members or behavior.
 */
namespace BraroVan.Common
{
    class MemberClass
    {
    }
}
