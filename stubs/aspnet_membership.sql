-- Stand-in for the membership schema that ASP.NET installs on SQL Server (aspnet_regsql): the one
-- table and the four procedures that System.Web.Security.SqlMembershipProvider calls here, written
-- for MariaDB. Each procedure's OUT parameter ReturnValue goes back to the provider as the return
-- status (see stubs/SqlServer).
DELIMITER //

CREATE TABLE aspnet_Membership (
    UserId CHAR(36) PRIMARY KEY,
    ApplicationName VARCHAR(256) NOT NULL,
    UserName VARCHAR(256) NOT NULL,
    Password VARCHAR(128) NOT NULL,
    PasswordSalt VARCHAR(128) NOT NULL,
    PasswordFormat INT NOT NULL,
    Email VARCHAR(256),
    PasswordQuestion VARCHAR(256),
    PasswordAnswer VARCHAR(128),
    IsApproved TINYINT(1) NOT NULL,
    IsLockedOut TINYINT(1) NOT NULL DEFAULT 0,
    CreateDate DATETIME NOT NULL,
    LastLoginDate DATETIME NOT NULL,
    LastActivityDate DATETIME NOT NULL,
    LastPasswordChangedDate DATETIME NOT NULL,
    LastLockoutDate DATETIME NOT NULL,
    Comment TEXT,
    UNIQUE (ApplicationName, UserName)
)//

-- 0 when this store serves the feature at that schema version, 1 otherwise.
CREATE PROCEDURE aspnet_CheckSchemaVersion(IN Feature VARCHAR(128), IN CompatibleSchemaVersion VARCHAR(128),
    OUT ReturnValue INT)
BEGIN
    SET ReturnValue = IF(LOWER(Feature) = 'membership' AND CompatibleSchemaVersion = '1', 0, 1);
END//

-- 0 created, 6 duplicate user name, 7 duplicate email (when emails must be unique).
CREATE PROCEDURE aspnet_Membership_CreateUser(IN ApplicationName VARCHAR(256), IN UserName VARCHAR(256),
    IN Password VARCHAR(128), IN PasswordSalt VARCHAR(128), IN Email VARCHAR(256),
    IN PasswordQuestion VARCHAR(256), IN PasswordAnswer VARCHAR(128), IN IsApproved TINYINT(1),
    IN CurrentTimeUtc DATETIME, IN CreateDate DATETIME, IN UniqueEmail INT, IN PasswordFormat INT,
    INOUT UserId CHAR(36), OUT ReturnValue INT)
BEGIN
    IF EXISTS (SELECT 1 FROM aspnet_Membership m WHERE m.ApplicationName = ApplicationName AND m.UserName = UserName) THEN
        SET ReturnValue = 6;
    ELSEIF UniqueEmail = 1 AND EXISTS (SELECT 1 FROM aspnet_Membership m
            WHERE m.ApplicationName = ApplicationName AND LOWER(m.Email) = LOWER(Email)) THEN
        SET ReturnValue = 7;
    ELSE
        INSERT INTO aspnet_Membership (UserId, ApplicationName, UserName, Password, PasswordSalt,
            PasswordFormat, Email, PasswordQuestion, PasswordAnswer, IsApproved, CreateDate,
            LastLoginDate, LastActivityDate, LastPasswordChangedDate, LastLockoutDate)
        VALUES (UserId, ApplicationName, UserName, Password, PasswordSalt, PasswordFormat, Email,
            PasswordQuestion, PasswordAnswer, IsApproved, CreateDate, CreateDate, CreateDate,
            CreateDate, '1754-01-01');
        SET ReturnValue = 0;
    END IF;
END//

CREATE PROCEDURE aspnet_Membership_GetUserByName(IN UserName VARCHAR(256), IN ApplicationName VARCHAR(256),
    IN CurrentTimeUtc DATETIME, IN UpdateLastActivity TINYINT(1))
BEGIN
    IF UpdateLastActivity = 1 THEN
        UPDATE aspnet_Membership m SET m.LastActivityDate = CurrentTimeUtc
        WHERE m.ApplicationName = ApplicationName AND m.UserName = UserName;
    END IF;
    SELECT m.Email, m.PasswordQuestion, m.Comment, m.IsApproved, m.CreateDate, m.LastLoginDate,
        m.LastActivityDate, m.LastPasswordChangedDate, m.UserId, m.IsLockedOut, m.LastLockoutDate
    FROM aspnet_Membership m WHERE m.ApplicationName = ApplicationName AND m.UserName = UserName;
END//

-- 0 updated, 1 no such user, 7 duplicate email (when emails must be unique).
CREATE PROCEDURE aspnet_Membership_UpdateUser(IN ApplicationName VARCHAR(256), IN UserName VARCHAR(256),
    IN Email VARCHAR(256), IN Comment TEXT, IN IsApproved TINYINT(1), IN LastLoginDate DATETIME,
    IN LastActivityDate DATETIME, IN UniqueEmail INT, IN CurrentTimeUtc DATETIME, OUT ReturnValue INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM aspnet_Membership m WHERE m.ApplicationName = ApplicationName AND m.UserName = UserName) THEN
        SET ReturnValue = 1;
    ELSEIF UniqueEmail = 1 AND EXISTS (SELECT 1 FROM aspnet_Membership m WHERE m.ApplicationName = ApplicationName
            AND LOWER(m.Email) = LOWER(Email) AND m.UserName <> UserName) THEN
        SET ReturnValue = 7;
    ELSE
        UPDATE aspnet_Membership m SET m.Email = Email, m.Comment = Comment, m.IsApproved = IsApproved,
            m.LastLoginDate = LastLoginDate, m.LastActivityDate = LastActivityDate
        WHERE m.ApplicationName = ApplicationName AND m.UserName = UserName;
        SET ReturnValue = 0;
    END IF;
END//
