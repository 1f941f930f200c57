/*
 * One row of UserPermissions, linking a permission string to a UserID.
 */
namespace Qualero.LineGene.Models
{
    /// <summary>
    /// 用户权限
    /// </summary>
    public class UserPermission
    {
        public int UserID { get; set; }
        public string Permission { get; set; }
    }
}
