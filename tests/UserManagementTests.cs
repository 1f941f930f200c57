/*
 * Tests the user data calls the windows make, each test on an empty SQLite file of its own. The
 * constructor points the static DatabasePath at a new temporary file before any call opens it.
 * AddUser stands in for the add dialog. Stored reads back a single row. The assertions compare
 * rows before and after each step, to show what changed and what did not.
 */
using Qualero.LineGene.DataAccessors;
using Qualero.LineGene.Models;
using System;
using System.IO;
using System.Linq;

namespace Qualero.LineGene.Tests
{
    // Each test makes the calls that the window's handler makes, in its order, on a database file of its own.
    public class UserManagementTests
    {
        private readonly EncryptionHelper encryption = new EncryptionHelper();
        /// <summary>
        /// The accessor holds no path; it reads the static DatabasePath on each Open, so setting
        /// the path in the constructor after this initializer is still in time.
        /// </summary>
        private readonly UserDataAccessor accessor = new UserDataAccessor();

        public UserManagementTests()
        {
            // xUnit makes a new instance for each test, so every test gets a new GUID-named file.
            UserDataAccessor.DatabasePath = Path.Combine(Path.GetTempPath(), "LineGene-" + Guid.NewGuid() + ".db");
        }

        // UserManagementWindow.Add_Click after the dialog's OK.
        private int AddUser(string name, string password, params string[] permissions)
        {
            string passwordSalt = encryption.GetRandomString();
            UserInfo user = new UserInfo { UserName = name, Password = encryption.Md5Encrypt(passwordSalt + password), PasswordSalt = passwordSalt, Disabled = false, Locked = false, CreateTime = DateTime.Now };
            Assert.False(accessor.IsUserNameExisted(user));
            accessor.InsertUser(user);
            // Relies on the new row having the highest UserID, because GetAllUserInfos sorts by
            // UserID ascending.
            int userid = accessor.GetAllUserInfos().Last().UserID;
            foreach (string permission in permissions)
            {
                accessor.InsertUserPermission(new UserPermission { UserID = userid, Permission = permission });
            }
            return userid;
        }

        private UserInfo Stored(int userId)
        {
            // Single also proves that the ID matches exactly one row.
            return accessor.GetAllUserInfos().Single(u => u.UserID == userId);
        }

        [Fact]
        public void Start_NewDatabaseListsNoUsers()
        {
            Assert.Empty(accessor.GetAllUserInfos());
            Assert.True(File.Exists(UserDataAccessor.DatabasePath));
        }

        [Fact]
        public void List_NeverLoggedInUserReadsBackDefaultTimes()
        {
            int id = AddUser("user1", "pw", "exper:view", "user:manage");
            UserInfo user = Stored(id);
            // The never-set DateTime properties were written as their default and read back as
            // year 0001.
            Assert.Equal("0001-01-01", user.LastLoginTime.ToString("yyyy-MM-dd"));
            Assert.Equal("0001-01-01", user.LastLockedTime.ToString("yyyy-MM-dd"));
            Assert.Null(user.LastLoginAddress);
            Assert.Equal(new[] { "exper:view", "user:manage" }, accessor.GetUserAllPermissions(id));
        }

        [Fact]
        public void Add_StoresSaltedHashAndPermissionsUnderTheNewId()
        {
            int first = AddUser("first", "pw1", "exper:manage");
            int id = AddUser("second", "pw2", "user:manage", "exper:run");
            UserInfo user = Stored(id);
            Assert.NotEqual(first, id);
            Assert.Equal("second", user.UserName);
            Assert.Equal(encryption.Md5Encrypt(user.PasswordSalt + "pw2"), user.Password);
            // The salts differ, so each user gets a new random salt.
            Assert.NotEqual(Stored(first).PasswordSalt, user.PasswordSalt);
            Assert.False(user.Disabled);
            Assert.False(user.Locked);
            // CreateTime was set to DateTime.Now in AddUser, so it should be less than a minute
            // old.
            Assert.True(DateTime.Now - user.CreateTime < TimeSpan.FromMinutes(1));
            Assert.Equal(new[] { "user:manage", "exper:run" }, accessor.GetUserAllPermissions(id));
            Assert.Equal(new[] { "exper:manage" }, accessor.GetUserAllPermissions(first));
        }

        [Fact]
        public void Update_SavesNameDisabledUnlockAndPermissionsKeepsTheRest()
        {
            int id = AddUser("user1", "pw", "user:manage", "exper:run");
            UserInfo locked = Stored(id);
            locked.Locked = true;
            locked.FailedPasswordAttemptCount = 3;
            accessor.UpdateUser(locked);
            UserInfo row = Stored(id);

            // UserManagementWindow.Update_Click: the row's values as the list shows them, "unlock" chosen.
            UserInfo updated = new UserInfo { UserID = id, UserName = "renamed", Password = row.Password, PasswordSalt = row.PasswordSalt, Disabled = true, Locked = false, FailedPasswordAttemptCount = 0 };
            // Round-tripping through this format drops fractions of a second: 10:15:30.482 becomes
            // 10:15:30. The assertion below compares at that same precision.
            updated.CreateTime = Convert.ToDateTime(row.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            updated.LastLoginAddress = row.LastLoginAddress;
            // Permissions are cleared before the update and added after it, the same order as the
            // window's handler.
            accessor.DeleteUserAllPermissions(updated.UserID);
            accessor.UpdateUser(updated);
            accessor.InsertUserPermission(new UserPermission { UserID = updated.UserID, Permission = "exper:view" });

            UserInfo user = Stored(id);
            Assert.Equal("renamed", user.UserName);
            Assert.True(user.Disabled);
            Assert.False(user.Locked);
            Assert.Equal(0, user.FailedPasswordAttemptCount);
            Assert.Equal(row.Password, user.Password);
            Assert.Equal(row.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"), user.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.Equal(new[] { "exper:view" }, accessor.GetUserAllPermissions(id));
        }

        [Fact]
        public void Delete_RemovesTheUserAndItsPermissionsOnly()
        {
            int keep = AddUser("keep", "pw", "exper:run");
            int id = AddUser("gone", "pw", "user:manage", "exper:view");
            UserInfo kept = Stored(keep);
            accessor.DeleteUser(id);
            // Deleting the user leaves its permission rows in place, so they are deleted with a
            // separate call.
            accessor.DeleteUserAllPermissions(id);
            Assert.DoesNotContain(accessor.GetAllUserInfos(), u => u.UserID == id);
            Assert.Empty(accessor.GetUserAllPermissions(id));
            // Assert.Equivalent compares the rows member by member, showing the other user is
            // untouched.
            Assert.Equivalent(kept, Stored(keep));
            Assert.Equal(new[] { "exper:run" }, accessor.GetUserAllPermissions(keep));
        }

        [Fact]
        public void ChangePassword_ChecksOldPasswordAndStoresNewSaltAndHashOnly()
        {
            int other = AddUser("other", "pw");
            int id = AddUser("user1", "old", "exper:run");
            UserInfo otherBefore = Stored(other);
            UserInfo before = Stored(id);
            // ChangePasswordWindow(UserInfo) is handed these four values; its OK checks the old password first.
            UserInfo user = new UserInfo { UserID = id, UserName = before.UserName, Password = before.Password, PasswordSalt = before.PasswordSalt };
            Assert.NotEqual(user.Password, encryption.Md5Encrypt(user.PasswordSalt + "wrong"));
            Assert.Equal(user.Password, encryption.Md5Encrypt(user.PasswordSalt + "old"));

            UserInfo storedUser = accessor.GetAllUserInfos().First(u => u.UserID == user.UserID);
            storedUser.PasswordSalt = encryption.GetRandomString();
            storedUser.Password = encryption.Md5Encrypt(storedUser.PasswordSalt + "new");
            accessor.UpdateUser(storedUser);

            UserInfo after = Stored(id);
            Assert.NotEqual(before.PasswordSalt, after.PasswordSalt);
            Assert.Equal(encryption.Md5Encrypt(after.PasswordSalt + "new"), after.Password);
            // Copying the two changed fields into the earlier row lets one comparison show that
            // every other column kept its value.
            before.Password = after.Password;
            before.PasswordSalt = after.PasswordSalt;
            Assert.Equivalent(before, after);
            Assert.Equivalent(otherBefore, Stored(other));
        }

        [Fact]
        public void IsUserNameExisted_FindsATakenNameOnly()
        {
            AddUser("taken", "pw");
            // Only the exact stored name is reported as taken.
            Assert.True(accessor.IsUserNameExisted(new UserInfo { UserName = "taken" }));
            Assert.False(accessor.IsUserNameExisted(new UserInfo { UserName = "free" }));
        }

        [Fact]
        public void Md5Encrypt_GivesLowercaseHexOfUtf8Bytes()
        {
            // The expected value is the well-known MD5 of the UTF-8 text abc, as lowercase
            // hexadecimal.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", encryption.Md5Encrypt("abc"));
        }
    }
}
