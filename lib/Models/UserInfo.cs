/*
 * Plain holder for one Users row. UserDataAccessor fills it when reading and writes every property
 * back on insert or update.
 */
using System;

namespace Qualero.LineGene.Models
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Assigned by the database. Insert ignores it, and update uses it to find the row.
        /// </summary>
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string PasswordSalt { get; set; }
        public bool Disabled { get; set; }
        public bool Locked { get; set; }
        public DateTime CreateTime { get; set; }
        public DateTime LastLoginTime { get; set; }
        public DateTime LastLockedTime { get; set; }
        public string LastLoginAddress { get; set; }
        public int FailedPasswordAttemptCount { get; set; }
    }
}
