CREATE TABLE Users (
    UserID INTEGER PRIMARY KEY,
    UserName TEXT NOT NULL,
    Password TEXT,
    PasswordSalt TEXT,
    Disabled INTEGER NOT NULL,
    Locked INTEGER NOT NULL,
    CreateTime TEXT NOT NULL,
    LastLoginTime TEXT NOT NULL,
    LastLockedTime TEXT NOT NULL,
    LastLoginAddress TEXT,
    FailedPasswordAttemptCount INTEGER NOT NULL
);

CREATE TABLE UserPermissions (
    UserID INTEGER NOT NULL,
    Permission TEXT NOT NULL
);
