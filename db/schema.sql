-- Tables and stored procedures of the dorrevex database, in MariaDB's dialect. Each procedure
-- bears the name the library calls and takes its parameters by the names it sends (without @);
-- a parameter the call leaves out arrives as NULL, and a NULL filter means "no filter".
-- Columns are qualified by table alias wherever a parameter has the same name.
DELIMITER //

-- Geography and master data ------------------------------------------------------------------

CREATE TABLE Country (
    CountryId INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL
)//
CREATE TABLE State (
    pkey BIGINT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL,
    CountryId INT NOT NULL
)//
CREATE TABLE District (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    fKey BIGINT NOT NULL,
    district VARCHAR(100) NOT NULL,
    districtCode VARCHAR(20)
)//
CREATE TABLE City (
    pkey BIGINT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL,
    fkState BIGINT NOT NULL
)//
CREATE TABLE Villages (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    fKey INT NOT NULL,
    village VARCHAR(100) NOT NULL
)//
CREATE TABLE HealthSampleMasterData (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    HealthSample VARCHAR(50) NOT NULL,
    HSFullName VARCHAR(200),
    LowLimit VARCHAR(20),
    HighLimit VARCHAR(20),
    unit VARCHAR(20)
)//

CREATE PROCEDURE spGetAllCountry()
BEGIN
    SELECT c.Name, c.CountryId FROM Country c ORDER BY c.Name;
END//

CREATE PROCEDURE spGetAllStateByCountryId(IN CountryId INT)
BEGIN
    SELECT s.Name, s.CountryId, s.pkey FROM State s WHERE s.CountryId = CountryId ORDER BY s.Name;
END//

CREATE PROCEDURE spSelectAllDistrictByState(IN StateId BIGINT)
BEGIN
    SELECT d.pkey, d.fKey, d.district, d.districtCode FROM District d WHERE d.fKey = StateId ORDER BY d.district;
END//

CREATE PROCEDURE spGetAllCityByStateId(IN fkState BIGINT)
BEGIN
    SELECT c.Name, c.fkState, c.pkey FROM City c WHERE c.fkState = fkState ORDER BY c.Name;
END//

CREATE PROCEDURE spSelectAllVillagesByDistrict(IN District INT)
BEGIN
    SELECT v.pkey, v.fKey, v.village FROM Villages v WHERE v.fKey = District ORDER BY v.village;
END//

CREATE PROCEDURE spGetAllHealthSampleMasterData()
BEGIN
    SELECT CAST(h.pkey AS CHAR) AS pkey, h.HealthSample, h.HSFullName, h.LowLimit, h.HighLimit, h.unit
    FROM HealthSampleMasterData h ORDER BY h.pkey;
END//

-- Users: profiles, patients, mobile codes, sessions, validation keys, health reports, signatures

-- A user profile; Pkey is also the user name of its sign-in account (aspnet_Membership).
CREATE TABLE UserProfile (
    Pkey VARCHAR(100) PRIMARY KEY,
    UserName VARCHAR(200),
    EmailAddress VARCHAR(200),
    Phone VARCHAR(30),
    Image LONGBLOB,
    Signature LONGBLOB,
    isupdated INT NOT NULL DEFAULT 0,
    lastTransectionID INT NOT NULL DEFAULT 0,
    qualification VARCHAR(200),
    RoleName VARCHAR(50),
    IsDeleted CHAR(1) NOT NULL DEFAULT 'N'
)//
CREATE TABLE tblLabsAssignToUsers (
    LabIdPkey VARCHAR(50) NOT NULL,
    UserIdPkey VARCHAR(100) NOT NULL
)//
-- A registered patient.
CREATE TABLE UserRegistration (
    pid VARCHAR(50) PRIMARY KEY,
    UserName VARCHAR(200),
    Email VARCHAR(200),
    phone VARCHAR(30),
    TDATE DATETIME,
    Image LONGBLOB,
    Sex VARCHAR(10),
    Height DOUBLE,
    Weight DOUBLE,
    Diet VARCHAR(50),
    Address VARCHAR(500),
    BMI DOUBLE,
    Age INT,
    BP VARCHAR(20),
    sync INT,
    Country VARCHAR(100),
    State VARCHAR(100),
    District VARCHAR(100),
    Village VARCHAR(100)
)//
CREATE TABLE MobileCode (
    Mobileno VARCHAR(30) PRIMARY KEY,
    VerificationCode VARCHAR(20) NOT NULL
)//
CREATE TABLE SessionStatus (
    UserId VARCHAR(100) NOT NULL,
    Token VARCHAR(500) NOT NULL,
    CreateDateTime DATETIME
)//
CREATE TABLE ValidationKey (
    MobileNo VARCHAR(30) PRIMARY KEY,
    ValidationKey VARCHAR(200) NOT NULL
)//
CREATE TABLE PatientHealthSample (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    fkHealthSample INT NOT NULL,
    Pid VARCHAR(50) NOT NULL,
    `Values` VARCHAR(50),
    RequestDate DATETIME
)//
CREATE TABLE PathologistSignature (
    fkUserId VARCHAR(50) NOT NULL,
    fkEvent VARCHAR(50) NOT NULL,
    fkPathologist VARCHAR(100),
    OnDate DATETIME,
    labid VARCHAR(50),
    pcode VARCHAR(50),
    labno VARCHAR(50),
    Comments VARCHAR(1000),
    PRIMARY KEY (fkUserId, fkEvent)
)//

CREATE PROCEDURE spInsertOrUpdateRegistration(IN Pkey VARCHAR(100), IN UserName VARCHAR(200),
    IN EmailAddress VARCHAR(200), IN Phone VARCHAR(30), IN Image LONGBLOB)
BEGIN
    INSERT INTO UserProfile (Pkey, UserName, EmailAddress, Phone, Image)
    VALUES (Pkey, UserName, EmailAddress, Phone, Image)
    ON DUPLICATE KEY UPDATE UserName = VALUES(UserName), EmailAddress = VALUES(EmailAddress),
        Phone = VALUES(Phone), Image = VALUES(Image);
END//

CREATE PROCEDURE DeleteRegisterUser(IN Pkey VARCHAR(100))
BEGIN
    DELETE FROM UserProfile WHERE UserProfile.Pkey = Pkey;
END//

-- One user's profile with the comment and approval of its sign-in account.
CREATE PROCEDURE spGetUserInfoByUserId(IN pkey VARCHAR(100))
BEGIN
    SELECT p.Pkey, p.UserName, p.EmailAddress, p.Phone, p.Image, p.Signature, p.isupdated,
        p.lastTransectionID, p.qualification, p.RoleName, p.IsDeleted, m.Comment, m.IsApproved
    FROM UserProfile p LEFT JOIN aspnet_Membership m ON m.UserName = p.Pkey
    WHERE p.Pkey = pkey;
END//

CREATE PROCEDURE spGetAllUserInfo()
BEGIN
    SELECT p.Pkey, p.UserName, p.EmailAddress, p.Phone, p.Image, p.Signature, p.isupdated,
        p.lastTransectionID, p.qualification, p.RoleName, p.IsDeleted, m.Comment, m.IsApproved
    FROM UserProfile p LEFT JOIN aspnet_Membership m ON m.UserName = p.Pkey
    ORDER BY p.Pkey;
END//

-- One page of profiles (Search matches key, name, email or phone), then the total count.
CREATE PROCEDURE GetAllUserInfoWithRole(IN Page BIGINT, IN RecsPerPage BIGINT, IN Search VARCHAR(200))
BEGIN
    DECLARE skip BIGINT DEFAULT (Page - 1) * RecsPerPage;
    SELECT p.Pkey, p.UserName, p.EmailAddress, p.Phone, p.Image, p.Signature, p.isupdated,
        p.lastTransectionID, p.qualification, p.RoleName, p.IsDeleted
    FROM UserProfile p
    WHERE Search IS NULL OR CONCAT_WS(' ', p.Pkey, p.UserName, p.EmailAddress, p.Phone) LIKE CONCAT('%', Search, '%')
    ORDER BY p.Pkey LIMIT skip, RecsPerPage;
    SELECT COUNT(*) FROM UserProfile p
    WHERE Search IS NULL OR CONCAT_WS(' ', p.Pkey, p.UserName, p.EmailAddress, p.Phone) LIKE CONCAT('%', Search, '%');
END//

CREATE PROCEDURE GetAllUserInfoWithRoleByUserId(IN Pkey VARCHAR(100))
BEGIN
    SELECT p.RoleName FROM UserProfile p WHERE p.Pkey = Pkey;
    SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = Pkey ORDER BY a.LabIdPkey;
END//

CREATE PROCEDURE UpdateRegistration(IN Pkey VARCHAR(100), IN UserName VARCHAR(200),
    IN EmailAddress VARCHAR(200), IN Phone VARCHAR(30), IN Image LONGBLOB, IN Signature LONGBLOB,
    IN lastTansID INT, IN qualification VARCHAR(200))
BEGIN
    UPDATE UserProfile p SET p.UserName = UserName, p.EmailAddress = EmailAddress, p.Phone = Phone,
        p.Image = Image, p.Signature = Signature, p.lastTransectionID = lastTansID,
        p.qualification = qualification, p.isupdated = 1
    WHERE p.Pkey = Pkey;
END//

-- Marks the operator's profile deleted: 0 when done, 1 when there is no such profile.
CREATE PROCEDURE DeleteRegistration(IN operatorID VARCHAR(100))
BEGIN
    UPDATE UserProfile p SET p.IsDeleted = 'Y' WHERE p.Pkey = operatorID;
    SELECT IF(EXISTS (SELECT 1 FROM UserProfile p WHERE p.Pkey = operatorID), 0, 1);
END//

CREATE PROCEDURE spGetUserInfoByMobileNo(IN mobno VARCHAR(30))
BEGIN
    SELECT * FROM UserRegistration r WHERE r.phone = mobno ORDER BY r.TDATE;
END//

CREATE PROCEDURE GetUserInfoByPkey(IN Pkey VARCHAR(50))
BEGIN
    SELECT * FROM UserRegistration r WHERE r.pid = Pkey;
END//

CREATE PROCEDURE spGetUserInfoByPkey(IN pkey VARCHAR(50))
BEGIN
    SELECT * FROM UserRegistration r WHERE r.pid = pkey;
END//

CREATE PROCEDURE spInsertOrUpDateMobileCode(IN MobileNo VARCHAR(30), IN Code VARCHAR(20))
BEGIN
    INSERT INTO MobileCode (Mobileno, VerificationCode) VALUES (MobileNo, Code)
    ON DUPLICATE KEY UPDATE VerificationCode = VALUES(VerificationCode);
END//

CREATE PROCEDURE spVerifyExistCode(IN Code VARCHAR(20))
BEGIN
    SELECT m.VerificationCode AS MOBVERCODE, m.Mobileno AS MOBILE FROM MobileCode m WHERE m.VerificationCode = Code;
END//

CREATE PROCEDURE spGetALlGCode(IN MobileNo VARCHAR(30))
BEGIN
    SELECT m.Mobileno, m.VerificationCode FROM MobileCode m
    WHERE MobileNo IS NULL OR m.Mobileno = MobileNo ORDER BY m.Mobileno;
END//

-- isnew = 1 registers a new patient; any other value updates the patient with that pid.
CREATE PROCEDURE spInsertOrUpdateUser(IN Name VARCHAR(200), IN pid VARCHAR(50), IN Email VARCHAR(200),
    IN phone VARCHAR(30), IN RegDate DATETIME, IN Image LONGBLOB, IN Sex VARCHAR(10), IN Height DOUBLE,
    IN Weight DOUBLE, IN Diet VARCHAR(50), IN Address VARCHAR(500), IN BMI DOUBLE, IN Age INT,
    IN Bp VARCHAR(20), IN sync INT, IN isnew INT, IN Country VARCHAR(100), IN State VARCHAR(100),
    IN District VARCHAR(100), IN Village VARCHAR(100))
BEGIN
    IF isnew = 1 THEN
        INSERT INTO UserRegistration (pid, UserName, Email, phone, TDATE, Image, Sex, Height, Weight,
            Diet, Address, BMI, Age, BP, sync, Country, State, District, Village)
        VALUES (pid, Name, Email, phone, RegDate, Image, Sex, Height, Weight, Diet, Address, BMI, Age,
            Bp, sync, Country, State, District, Village);
    ELSE
        UPDATE UserRegistration r SET r.UserName = Name, r.Email = Email, r.phone = phone,
            r.TDATE = RegDate, r.Image = Image, r.Sex = Sex, r.Height = Height, r.Weight = Weight,
            r.Diet = Diet, r.Address = Address, r.BMI = BMI, r.Age = Age, r.BP = Bp, r.sync = sync,
            r.Country = Country, r.State = State, r.District = District, r.Village = Village
        WHERE r.pid = pid;
    END IF;
END//

-- A BMI entry registers a patient under a new pid.
CREATE PROCEDURE spInsertBMIUser(IN Name VARCHAR(200), IN Email VARCHAR(200), IN phone VARCHAR(30),
    IN RegDate DATETIME, IN Height DOUBLE, IN Weight DOUBLE, IN BMI DOUBLE, IN BP VARCHAR(20))
BEGIN
    INSERT INTO UserRegistration (pid, UserName, Email, phone, TDATE, Height, Weight, BMI, BP)
    VALUES (UUID(), Name, Email, phone, RegDate, Height, Weight, BMI, BP);
END//

-- IsNew = 1 adds a session; any other value renews the user's token.
CREATE PROCEDURE spInsertOrSessionStatus(IN UserId VARCHAR(100), IN Token VARCHAR(500),
    IN CreateDateTime DATETIME, IN IsNew INT)
BEGIN
    IF IsNew = 1 THEN
        INSERT INTO SessionStatus (UserId, Token, CreateDateTime) VALUES (UserId, Token, CreateDateTime);
    ELSE
        UPDATE SessionStatus s SET s.Token = Token, s.CreateDateTime = CreateDateTime WHERE s.UserId = UserId;
    END IF;
END//

CREATE PROCEDURE spGetSessionTokenByUserId(IN UserId VARCHAR(100), IN Token VARCHAR(500))
BEGIN
    SELECT s.UserId, s.Token, s.CreateDateTime FROM SessionStatus s WHERE s.UserId = UserId AND s.Token = Token;
END//

CREATE PROCEDURE spGetSessionStatusByUserId(IN UserId VARCHAR(100))
BEGIN
    SELECT s.UserId, s.Token, s.CreateDateTime FROM SessionStatus s WHERE s.UserId = UserId ORDER BY s.CreateDateTime;
END//

CREATE PROCEDURE spInsertOrUpdateValidationKey(IN MobileNo VARCHAR(30), IN ValidationKey VARCHAR(200))
BEGIN
    INSERT INTO ValidationKey (MobileNo, ValidationKey) VALUES (MobileNo, ValidationKey)
    ON DUPLICATE KEY UPDATE ValidationKey = VALUES(ValidationKey);
END//

-- The key stored for the patient's mobile number.
CREATE PROCEDURE spGetValidationKeyByPid(IN Pid VARCHAR(50))
BEGIN
    SELECT v.MobileNo, v.ValidationKey FROM ValidationKey v JOIN UserRegistration r ON r.phone = v.MobileNo
    WHERE r.pid = Pid;
END//

CREATE PROCEDURE spGetValidationKeyByMobileNo(IN MobileNo VARCHAR(30))
BEGIN
    SELECT v.MobileNo, v.ValidationKey FROM ValidationKey v WHERE v.MobileNo = MobileNo;
END//

-- fkHealthSample is the key of a HealthSampleMasterData row; pkey names a row to update.
CREATE PROCEDURE spInsertOrUpDatePatinetHealthSampleData(IN pkey VARCHAR(20), IN fkHealthSample INT,
    IN Pid VARCHAR(50), IN `Values` VARCHAR(50), IN RequestDate DATETIME)
BEGIN
    IF EXISTS (SELECT 1 FROM PatientHealthSample s WHERE s.pkey = pkey) THEN
        UPDATE PatientHealthSample s SET s.fkHealthSample = fkHealthSample, s.Pid = Pid,
            s.`Values` = `Values`, s.RequestDate = RequestDate
        WHERE s.pkey = pkey;
    ELSE
        INSERT INTO PatientHealthSample (fkHealthSample, Pid, `Values`, RequestDate)
        VALUES (fkHealthSample, Pid, `Values`, RequestDate);
    END IF;
END//

CREATE PROCEDURE sp_getUserHealthSample(IN pkey VARCHAR(50))
BEGIN
    SELECT h.HSFullName, h.HealthSample, h.HighLimit, h.LowLimit, s.`Values`, s.RequestDate, h.unit
    FROM PatientHealthSample s JOIN HealthSampleMasterData h ON h.pkey = s.fkHealthSample
    WHERE s.Pid = pkey ORDER BY s.RequestDate, h.HealthSample;
END//

CREATE PROCEDURE spInsertOrUpdatePathologistSignature(IN fkUserId VARCHAR(50), IN fkPathologist VARCHAR(100),
    IN OnDate DATETIME, IN fkEvent VARCHAR(50), IN labid VARCHAR(50), IN pcode VARCHAR(50),
    IN labno VARCHAR(50), IN Comments VARCHAR(1000))
BEGIN
    INSERT INTO PathologistSignature (fkUserId, fkEvent, fkPathologist, OnDate, labid, pcode, labno, Comments)
    VALUES (fkUserId, fkEvent, fkPathologist, OnDate, labid, pcode, labno, Comments)
    ON DUPLICATE KEY UPDATE fkPathologist = VALUES(fkPathologist), OnDate = VALUES(OnDate),
        labid = VALUES(labid), pcode = VALUES(pcode), labno = VALUES(labno), Comments = VALUES(Comments);
END//

CREATE PROCEDURE spGetSignatureStatusByUserEventId(IN UserId VARCHAR(50))
BEGIN
    SELECT s.fkEvent, s.fkUserId, s.fkPathologist, s.OnDate, s.Comments
    FROM PathologistSignature s WHERE s.fkUserId = UserId ORDER BY s.OnDate;
END//

-- A user's sign-offs with the pathologist's name, qualification and signature (base64 text).
CREATE PROCEDURE spGetSignatureStatusByUser(IN UserId VARCHAR(50))
BEGIN
    SELECT s.fkEvent, s.fkUserId, s.fkPathologist, s.OnDate, s.Comments, TO_BASE64(p.Signature) AS Signature,
        p.UserName, p.qualification
    FROM PathologistSignature s LEFT JOIN UserProfile p ON p.Pkey = s.fkPathologist
    WHERE s.fkUserId = UserId ORDER BY s.OnDate;
END//
