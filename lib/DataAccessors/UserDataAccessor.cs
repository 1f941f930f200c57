/*
 * Reads and writes users and their permissions in a SQLite file whose path is held in a static
 * property. Every public method goes through Query or Execute. These open a fresh connection for
 * each call and bind named parameters through CreateCommand. They close the connection before
 * returning. Open builds the tables from an embedded schema script the first time it finds no file
 * at DatabasePath. No call wraps several statements in a transaction, so callers that delete
 * permissions and then insert them issue separate statements.
 */
using Microsoft.Data.Sqlite;
using Qualero.LineGene.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace Qualero.LineGene.DataAccessors
{
    /// <summary>
    /// 用户及用户权限的数据访问(SQLite)
    /// </summary>
    public class UserDataAccessor
    {
        /// <summary>
        /// 数据库文件,默认为程序旁的 LineGene.db;新文件打开时建表
        /// </summary>
        public static string DatabasePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "LineGene.db");

        /// <summary>
        /// The column order here must match the reader indices 1 to 10 in GetAllUserInfos and the
        /// VALUES list in InsertUser.
        /// </summary>
        private const string UserColumns = "UserName, Password, PasswordSalt, Disabled, Locked, CreateTime, LastLoginTime, LastLockedTime, LastLoginAddress, FailedPasswordAttemptCount";

        //按 UserID 升序,最后一个即最新插入的用户
        public IList<UserInfo> GetAllUserInfos()
        {
            // Nullable text columns are checked with IsDBNull and become null. The other columns
            // are read directly, so a NULL in them would fail the read. A DateTime that was never
            // set is stored and read back as 0001-01-01.
            return Query("SELECT UserID, " + UserColumns + " FROM Users ORDER BY UserID", reader => new UserInfo
            {
                UserID = reader.GetInt32(0),
                UserName = reader.GetString(1),
                Password = reader.IsDBNull(2) ? null : reader.GetString(2),
                PasswordSalt = reader.IsDBNull(3) ? null : reader.GetString(3),
                Disabled = reader.GetBoolean(4),
                Locked = reader.GetBoolean(5),
                CreateTime = reader.GetDateTime(6),
                LastLoginTime = reader.GetDateTime(7),
                LastLockedTime = reader.GetDateTime(8),
                LastLoginAddress = reader.IsDBNull(9) ? null : reader.GetString(9),
                FailedPasswordAttemptCount = reader.GetInt32(10)
            });
        }

        public IList<string> GetUserAllPermissions(int userId)
        {
            // Ordering by rowid returns permissions in the order their rows were inserted, which
            // the tests rely on.
            return Query("SELECT Permission FROM UserPermissions WHERE UserID = @UserID ORDER BY rowid", reader => reader.GetString(0), ("@UserID", userId));
        }

        public bool IsUserNameExisted(UserInfo user)
        {
            // Returns true when any row has this name. The whole result list is built just to take
            // its count.
            return Query("SELECT 1 FROM Users WHERE UserName = @UserName", reader => true, ("@UserName", user.UserName)).Count > 0;
        }

        public void InsertUser(UserInfo user)
        {
            // UserID is left out of the column list, so the database assigns it. The @UserID
            // parameter that UserParameters also supplies is not referenced by this statement.
            Execute("INSERT INTO Users (" + UserColumns + ") VALUES (@UserName, @Password, @PasswordSalt, @Disabled, @Locked, @CreateTime, @LastLoginTime, @LastLockedTime, @LastLoginAddress, @FailedPasswordAttemptCount)", UserParameters(user));
        }

        public void UpdateUser(UserInfo user)
        {
            // Writes every column from the given object, so fields left at their defaults
            // overwrite the stored values.
            Execute("UPDATE Users SET UserName = @UserName, Password = @Password, PasswordSalt = @PasswordSalt, Disabled = @Disabled, Locked = @Locked, CreateTime = @CreateTime, LastLoginTime = @LastLoginTime, LastLockedTime = @LastLockedTime, LastLoginAddress = @LastLoginAddress, FailedPasswordAttemptCount = @FailedPasswordAttemptCount WHERE UserID = @UserID", UserParameters(user));
        }

        public void DeleteUser(int userId)
        {
            Execute("DELETE FROM Users WHERE UserID = @UserID", ("@UserID", userId));
        }

        public void DeleteUserAllPermissions(int userId)
        {
            Execute("DELETE FROM UserPermissions WHERE UserID = @UserID", ("@UserID", userId));
        }

        public void InsertUserPermission(UserPermission userPermission)
        {
            Execute("INSERT INTO UserPermissions (UserID, Permission) VALUES (@UserID, @Permission)", ("@UserID", userPermission.UserID), ("@Permission", userPermission.Permission));
        }

        private static (string, object)[] UserParameters(UserInfo user)
        {
            return new (string, object)[]
            {
                ("@UserID", user.UserID), ("@UserName", user.UserName), ("@Password", user.Password), ("@PasswordSalt", user.PasswordSalt),
                ("@Disabled", user.Disabled), ("@Locked", user.Locked), ("@CreateTime", user.CreateTime), ("@LastLoginTime", user.LastLoginTime),
                ("@LastLockedTime", user.LastLockedTime), ("@LastLoginAddress", user.LastLoginAddress), ("@FailedPasswordAttemptCount", user.FailedPasswordAttemptCount)
            };
        }

        /// <summary>
        /// The reader is drained into the list before the usings close the connection, so the
        /// returned rows stay usable after this call.
        /// </summary>
        private static List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string, object)[] parameters)
        {
            List<T> rows = new List<T>();
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = CreateCommand(connection, sql, parameters))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(read(reader));
                }
            }
            return rows;
        }

        private static void Execute(string sql, params (string, object)[] parameters)
        {
            using (SqliteConnection connection = Open())
            using (SqliteCommand command = CreateCommand(connection, sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, (string, object)[] parameters)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach ((string name, object value) in parameters)
            {
                // A null value is bound as DBNull.Value, so it is stored as SQL NULL.
                command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            }
            return command;
        }

        private static SqliteConnection Open()
        {
            // This is checked before Open, because opening a SQLite connection creates a missing
            // file and the check would then always see it.
            bool isNew = !File.Exists(DatabasePath);
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabasePath }.ToString());
            connection.Open();
            if (isNew)
            {
                // The script runs as a single command. An empty file that already exists is not
                // treated as new, so it gets no tables.
                using (Stream stream = typeof(UserDataAccessor).Assembly.GetManifestResourceStream("Qualero.LineGene.DataAccessors.Schema.sql"))
                using (StreamReader schema = new StreamReader(stream))
                using (SqliteCommand command = CreateCommand(connection, schema.ReadToEnd(), new (string, object)[0]))
                {
                    command.ExecuteNonQuery();
                }
            }
            return connection;
        }
    }
}
