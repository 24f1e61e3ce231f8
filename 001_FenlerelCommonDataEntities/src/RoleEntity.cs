/*
 * A standalone entity class with no base class, holding only an integer Id.
 */
namespace Fenlerel.Common.DataEntities
{
    public class RoleEntity
    {
        public int Id { get; set; }
    }
}
