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

-- Removes what registering made: the profile and its sign-in account.
CREATE PROCEDURE DeleteRegisterUser(IN Pkey VARCHAR(100))
BEGIN
    DELETE FROM UserProfile WHERE UserProfile.Pkey = Pkey;
    DELETE FROM aspnet_Membership WHERE aspnet_Membership.UserName = Pkey;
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
    SELECT SQL_CALC_FOUND_ROWS p.Pkey, p.UserName, p.EmailAddress, p.Phone, p.Image, p.Signature, p.isupdated,
        p.lastTransectionID, p.qualification, p.RoleName, p.IsDeleted
    FROM UserProfile p
    WHERE Search IS NULL OR CONCAT_WS(' ', p.Pkey, p.UserName, p.EmailAddress, p.Phone) LIKE CONCAT('%', Search, '%')
    ORDER BY p.Pkey LIMIT skip, RecsPerPage;
    SELECT FOUND_ROWS();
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

-- Devices: details and status, test results, QC data, location, emailed samples, payments, rates

CREATE TABLE Device (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    Description VARCHAR(500),
    DeviceID VARCHAR(50) NOT NULL UNIQUE,
    date DATETIME,
    mobileno VARCHAR(30),
    Email VARCHAR(200),
    Address VARCHAR(500),
    Organization VARCHAR(200),
    mobileLab VARCHAR(50),
    isRunning INT NOT NULL DEFAULT 0
)//
-- One test result as a device reports it (written by the device side, read here).
CREATE TABLE DeviceTestResult (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    DeviceID VARCHAR(50) NOT NULL,
    sample VARCHAR(50) NOT NULL,
    label VARCHAR(100) NOT NULL,
    value VARCHAR(50),
    testdate DATETIME NOT NULL
)//
-- Quality-control readings; a calibration of a device is one of its QC readings.
CREATE TABLE DeviceQcData (
    DeviceID VARCHAR(50) NOT NULL,
    L1 DOUBLE, L2 DOUBLE, C1 DOUBLE, C2 DOUBLE, C3 DOUBLE,
    EmailDate DATETIME NOT NULL,
    QcType VARCHAR(50) NOT NULL,
    PRIMARY KEY (DeviceID, EmailDate, QcType)
)//
CREATE TABLE DevicePhysicalLocation (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    DeviceID VARCHAR(50) NOT NULL,
    Longitude DOUBLE,
    Latitude DOUBLE,
    CreatedOn DATETIME
)//
-- Tests counted per sample from a device's e-mails.
CREATE TABLE EmailSample (
    sample VARCHAR(50) NOT NULL,
    DeviceID VARCHAR(50) NOT NULL,
    date DATETIME NOT NULL,
    testCount INT NOT NULL DEFAULT 0,
    IsCalculated TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (sample, DeviceID, date)
)//
-- The mail account the samples are read from.
CREATE TABLE EmailAccount (
    email VARCHAR(200) NOT NULL,
    password VARCHAR(200)
)//
CREATE TABLE OperatorPayment (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    DeviceID VARCHAR(50) NOT NULL,
    PaidAmt DECIMAL(18,2),
    PayDate DATETIME,
    PaymentMode VARCHAR(50),
    BalAmt DECIMAL(18,2),
    TotalCredit DECIMAL(18,2),
    UsedCredit DECIMAL(18,2)
)//
CREATE TABLE TestRate (
    DeviceID VARCHAR(50) NOT NULL,
    sampleId VARCHAR(50) NOT NULL,
    rate DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (DeviceID, sampleId)
)//

-- IsNew = 1 registers a device; any other value updates the device with that Pkey.
CREATE PROCEDURE spInsertOrUpdateDeviceDetails(IN Pkey INT, IN Description VARCHAR(500), IN deviceID VARCHAR(50),
    IN date DATETIME, IN mobile VARCHAR(30), IN email VARCHAR(200), IN address VARCHAR(500),
    IN organization VARCHAR(200), IN mobilelab VARCHAR(50), IN IsNew INT)
BEGIN
    IF IsNew = 1 THEN
        INSERT INTO Device (Description, DeviceID, date, mobileno, Email, Address, Organization, mobileLab)
        VALUES (Description, deviceID, date, mobile, email, address, organization, mobilelab);
    ELSE
        UPDATE Device d SET d.Description = Description, d.DeviceID = deviceID, d.date = date,
            d.mobileno = mobile, d.Email = email, d.Address = address, d.Organization = organization,
            d.mobileLab = mobilelab
        WHERE d.pkey = Pkey;
    END IF;
END//

-- The columns DeviceDB's mapper reads, for the devices whose DeviceID is given, or all (NULL).
CREATE PROCEDURE spDeviceDetails(IN DeviceID VARCHAR(50))
BEGIN
    SELECT CAST(d.pkey AS CHAR) AS pkey, d.Description AS `Desc`, d.DeviceID, d.date, d.mobileno, d.Email,
        d.Address, d.Organization, d.mobileLab, d.isRunning, IF(d.isRunning = 1, 'Running', 'Stopped') AS Status,
        (SELECT l.NAME FROM RelDeviceLab r JOIN Lab l ON l.LABID = r.LabID WHERE r.deviceID = d.DeviceID LIMIT 1) AS labName,
        (SELECT MAX(q.EmailDate) FROM DeviceQcData q WHERE q.DeviceID = d.DeviceID) AS TDATE
    FROM Device d WHERE DeviceID IS NULL OR d.DeviceID = DeviceID ORDER BY d.pkey;
END//

CREATE PROCEDURE spGetAllDeviceDetails()
BEGIN
    CALL spDeviceDetails(NULL);
END//

CREATE PROCEDURE spGetAllDeviceDetailsFromDeviceID(IN WhereCluse VARCHAR(50))
BEGIN
    CALL spDeviceDetails(WhereCluse);
END//

CREATE PROCEDURE GetDeviceByDeviceId(IN DeviceID VARCHAR(50))
BEGIN
    CALL spDeviceDetails(DeviceID);
END//

-- A device by its key (DeviceDB.GetDeviceByPkey).
CREATE PROCEDURE spGetDeviceDetailByPkey(IN pkey VARCHAR(20))
BEGIN
    DECLARE id VARCHAR(50);
    SELECT d.DeviceID INTO id FROM Device d WHERE d.pkey = pkey;
    IF id IS NOT NULL THEN
        CALL spDeviceDetails(id);
    END IF;
END//

-- Devices in the labs assigned to the user (Pkey), optionally only one DeviceID.
CREATE PROCEDURE GetGetAllDeviceDetailsByUserID(IN Pkey VARCHAR(100), IN DeviceID VARCHAR(50))
BEGIN
    SELECT CAST(d.pkey AS CHAR) AS pkey, d.Description AS `Desc`, d.DeviceID, d.date, d.mobileno, d.Email,
        d.Address, d.Organization, d.mobileLab, d.isRunning, l.NAME AS labName
    FROM Device d JOIN RelDeviceLab r ON r.deviceID = d.DeviceID
        JOIN tblLabsAssignToUsers a ON a.LabIdPkey = r.LabID
        LEFT JOIN Lab l ON l.LABID = r.LabID
    WHERE a.UserIdPkey = Pkey AND (DeviceID IS NULL OR d.DeviceID = DeviceID) ORDER BY d.pkey;
END//

-- Devices with at least one calibration, TDATE the last one.
CREATE PROCEDURE spGetAllCalibrateDeviceDetails()
BEGIN
    SELECT CAST(d.pkey AS CHAR) AS pkey, d.Description AS `Desc`, d.DeviceID, d.Organization, d.isRunning,
        MAX(q.EmailDate) AS TDATE
    FROM Device d JOIN DeviceQcData q ON q.DeviceID = d.DeviceID
    GROUP BY d.pkey, d.Description, d.DeviceID, d.Organization, d.isRunning ORDER BY d.pkey;
END//

CREATE PROCEDURE spChangeDeviceStatus(IN DeviceId VARCHAR(50), IN isRunning INT)
BEGIN
    UPDATE Device d SET d.isRunning = isRunning WHERE d.DeviceID = DeviceId;
END//

CREATE PROCEDURE spGetDeviceStatusBtDeviceID(IN DeviceID VARCHAR(50))
BEGIN
    SELECT d.DeviceID, d.isRunning, IF(d.isRunning = 1, 'Running', 'Stopped') AS Status
    FROM Device d WHERE d.DeviceID = DeviceID;
END//

-- Running status with the date of the last calibration (QC reading).
CREATE PROCEDURE spGetDeviceControlStatusBtDeviceID(IN DeviceID VARCHAR(50))
BEGIN
    SELECT d.DeviceID, d.isRunning, IF(d.isRunning = 1, 'Running', 'Stopped') AS Status,
        (SELECT MAX(q.EmailDate) FROM DeviceQcData q WHERE q.DeviceID = d.DeviceID) AS TDATE
    FROM Device d WHERE d.DeviceID = DeviceID;
END//

-- A device's test results, newest first.
CREATE PROCEDURE GetDeviceDataByID(IN DeviceID VARCHAR(50))
BEGIN
    SELECT t.DeviceID, t.sample, t.label, t.value, t.testdate FROM DeviceTestResult t
    WHERE t.DeviceID = DeviceID ORDER BY t.testdate DESC, t.pkey;
END//

-- The latest result of each test of a device.
CREATE PROCEDURE GetDeviceDataByIDvr1(IN DeviceID VARCHAR(50))
BEGIN
    SELECT t.DeviceID, t.sample, t.label, t.value, t.testdate FROM DeviceTestResult t
    WHERE t.DeviceID = DeviceID AND t.testdate = (SELECT MAX(u.testdate) FROM DeviceTestResult u
        WHERE u.DeviceID = t.DeviceID AND u.label = t.label)
    ORDER BY t.label;
END//

-- A device's results on the day of TestDate.
CREATE PROCEDURE GetDeviceDataByID_Date(IN DeviceID VARCHAR(50), IN TestDate DATETIME)
BEGIN
    SELECT t.DeviceID, t.sample, t.label, t.value, t.testdate FROM DeviceTestResult t
    WHERE t.DeviceID = DeviceID AND DATE(t.testdate) = DATE(TestDate) ORDER BY t.testdate, t.pkey;
END//

-- The tests a device ran on the day of TestDate, or in its month when Type is 'Month'.
CREATE PROCEDURE GetTestList(IN DeviceID VARCHAR(50), IN TestDate DATETIME, IN Type VARCHAR(20))
BEGIN
    SELECT t.label, COUNT(*) AS TestCount, MAX(t.testdate) AS testdate FROM DeviceTestResult t
    WHERE t.DeviceID = DeviceID AND IF(Type = 'Month', DATE_FORMAT(t.testdate, '%Y-%m') = DATE_FORMAT(TestDate, '%Y-%m'),
        DATE(t.testdate) = DATE(TestDate))
    GROUP BY t.label ORDER BY t.label;
END//

-- The QC readings of one QC type (Type) on the day of TestDate.
CREATE PROCEDURE GetQCList(IN DeviceID VARCHAR(50), IN TestDate DATETIME, IN Type VARCHAR(50))
BEGIN
    SELECT q.DeviceID, q.QcType, q.EmailDate, q.L1, q.L2, q.C1, q.C2, q.C3 FROM DeviceQcData q
    WHERE q.DeviceID = DeviceID AND (Type IS NULL OR q.QcType = Type) AND DATE(q.EmailDate) = DATE(TestDate)
    ORDER BY q.EmailDate;
END//

-- One QC value (OptionName: L1, L2, C1, C2 or C3) of a QC type over a date range, or over the last
-- ten days when Last10Days is '1'.
CREATE PROCEDURE GetQCValueList(IN DeviceID VARCHAR(50), IN QSStartDate DATETIME, IN QSEndDate DATETIME,
    IN QcType VARCHAR(50), IN OptionName VARCHAR(10), IN Last10Days VARCHAR(10))
BEGIN
    SELECT q.EmailDate, q.QcType,
        CASE OptionName WHEN 'L1' THEN q.L1 WHEN 'L2' THEN q.L2 WHEN 'C1' THEN q.C1 WHEN 'C2' THEN q.C2 WHEN 'C3' THEN q.C3 END AS Value
    FROM DeviceQcData q
    WHERE q.DeviceID = DeviceID AND q.QcType = QcType
        AND IF(Last10Days = '1', q.EmailDate >= NOW() - INTERVAL 10 DAY, DATE(q.EmailDate) BETWEEN DATE(QSStartDate) AND DATE(QSEndDate))
    ORDER BY q.EmailDate;
END//

CREATE PROCEDURE GetAllQCTest(IN DeviceID VARCHAR(50))
BEGIN
    SELECT q.DeviceID, q.QcType, q.EmailDate, q.L1, q.L2, q.C1, q.C2, q.C3 FROM DeviceQcData q
    WHERE q.DeviceID = DeviceID ORDER BY q.EmailDate DESC;
END//

CREATE PROCEDURE getCalibrationDetailByDevice(IN deviceID VARCHAR(50))
BEGIN
    SELECT q.DeviceID, q.QcType, q.EmailDate AS TDATE, q.L1, q.L2, q.C1, q.C2, q.C3 FROM DeviceQcData q
    WHERE q.DeviceID = deviceID ORDER BY q.EmailDate DESC;
END//

CREATE PROCEDURE getLastCalibrationByDevice(IN DeviceId VARCHAR(50))
BEGIN
    SELECT q.DeviceID, MAX(q.EmailDate) AS TDATE FROM DeviceQcData q WHERE q.DeviceID = DeviceId GROUP BY q.DeviceID;
END//

CREATE PROCEDURE spGetOrganizationList()
BEGIN
    SELECT DISTINCT d.Organization FROM Device d WHERE d.Organization IS NOT NULL ORDER BY d.Organization;
END//

-- DeviceIDs of the labs assigned to the user, or all of them when Pkey is NULL.
CREATE PROCEDURE spGetAllDeviceID(IN Pkey VARCHAR(100))
BEGIN
    SELECT d.DeviceID FROM Device d
    WHERE Pkey IS NULL OR d.DeviceID IN (SELECT r.deviceID FROM RelDeviceLab r
        JOIN tblLabsAssignToUsers a ON a.LabIdPkey = r.LabID WHERE a.UserIdPkey = Pkey)
    ORDER BY d.DeviceID;
END//

CREATE PROCEDURE spGetAllDeviceIDUsingOrganization(IN Organization VARCHAR(200))
BEGIN
    SELECT d.DeviceID FROM Device d WHERE Organization IS NULL OR d.Organization = Organization ORDER BY d.DeviceID;
END//

-- Per device: its details, number of results and last test date. DeviceIDs is a comma list.
CREATE PROCEDURE spReportGetAllDevice(IN Pkey VARCHAR(100), IN DeviceIDs VARCHAR(4000))
BEGIN
    SELECT d.DeviceID, d.Organization, d.mobileLab, d.isRunning,
        (SELECT COUNT(*) FROM DeviceTestResult t WHERE t.DeviceID = d.DeviceID) AS TestCount,
        (SELECT MAX(t.testdate) FROM DeviceTestResult t WHERE t.DeviceID = d.DeviceID) AS LastTestDate
    FROM Device d
    WHERE (DeviceIDs IS NULL OR FIND_IN_SET(d.DeviceID, REPLACE(DeviceIDs, ' ', '')) > 0)
        AND (Pkey IS NULL OR d.DeviceID IN (SELECT r.deviceID FROM RelDeviceLab r
            JOIN tblLabsAssignToUsers a ON a.LabIdPkey = r.LabID WHERE a.UserIdPkey = Pkey))
    ORDER BY d.DeviceID;
END//

-- Test results within the filters; Last10Days = '1' keeps the last ten days.
CREATE PROCEDURE spReportGetAllTestResult(IN DeviceId VARCHAR(50), IN DateFrom DATETIME, IN DateTo DATETIME,
    IN Last10Days VARCHAR(10))
BEGIN
    SELECT t.DeviceID, t.sample, t.label, t.value, t.testdate FROM DeviceTestResult t
    WHERE (DeviceId IS NULL OR t.DeviceID = DeviceId)
        AND (DateFrom IS NULL OR DATE(t.testdate) >= DATE(DateFrom))
        AND (DateTo IS NULL OR DATE(t.testdate) <= DATE(DateTo))
        AND (Last10Days IS NULL OR Last10Days <> '1' OR t.testdate >= NOW() - INTERVAL 10 DAY)
    ORDER BY t.testdate, t.pkey;
END//

CREATE PROCEDURE spInsertDevicePhysicalLocation(IN DeviceID VARCHAR(50), IN Longitude DOUBLE, IN Latitude DOUBLE,
    IN CreatedOn DATETIME)
BEGIN
    INSERT INTO DevicePhysicalLocation (DeviceID, Longitude, Latitude, CreatedOn)
    VALUES (DeviceID, Longitude, Latitude, CreatedOn);
END//

CREATE PROCEDURE InsertDeviceQcData(IN DeviceID VARCHAR(50), IN L1 DOUBLE, IN L2 DOUBLE, IN C1 DOUBLE, IN C2 DOUBLE,
    IN C3 DOUBLE, IN EmailDate DATETIME, IN QcType VARCHAR(50))
BEGIN
    INSERT INTO DeviceQcData (DeviceID, L1, L2, C1, C2, C3, EmailDate, QcType)
    VALUES (DeviceID, L1, L2, C1, C2, C3, EmailDate, QcType)
    ON DUPLICATE KEY UPDATE L1 = VALUES(L1), L2 = VALUES(L2), C1 = VALUES(C1), C2 = VALUES(C2), C3 = VALUES(C3);
END//

-- A device's QC readings of one type on the day of EmailDate.
CREATE PROCEDURE GetDeviceQcData(IN DeviceID VARCHAR(50), IN EmailDate DATETIME, IN QcType VARCHAR(50))
BEGIN
    SELECT q.DeviceID, q.L1, q.L2, q.C1, q.C2, q.C3, q.EmailDate, q.QcType FROM DeviceQcData q
    WHERE q.DeviceID = DeviceID AND DATE(q.EmailDate) = DATE(EmailDate) AND q.QcType = QcType ORDER BY q.EmailDate;
END//

-- IsNew = 1 adds a sample count; any other value updates the count for that sample, device and date.
CREATE PROCEDURE spInsertOrUpdateEmailDetails(IN IsNew INT, IN sample VARCHAR(50), IN devideId VARCHAR(50),
    IN date DATETIME, IN testCount INT, IN IsCalculated TINYINT(1))
BEGIN
    IF IsNew = 1 THEN
        INSERT INTO EmailSample (sample, DeviceID, date, testCount, IsCalculated)
        VALUES (sample, devideId, date, testCount, IsCalculated);
    ELSE
        UPDATE EmailSample e SET e.testCount = testCount, e.IsCalculated = IsCalculated
        WHERE e.sample = sample AND e.DeviceID = devideId AND e.date = date;
    END IF;
END//

CREATE PROCEDURE insertOrUpdateEmailAdd(IN email VARCHAR(200), IN password VARCHAR(200))
BEGIN
    IF EXISTS (SELECT 1 FROM EmailAccount) THEN
        UPDATE EmailAccount a SET a.email = email, a.password = password;
    ELSE
        INSERT INTO EmailAccount (email, password) VALUES (email, password);
    END IF;
END//

CREATE PROCEDURE getEmailAddress()
BEGIN
    SELECT a.email, a.password FROM EmailAccount a;
END//

-- Tests per sample of a device on a date.
CREATE PROCEDURE getTestCountByDate(IN date DATETIME, IN DeviceId VARCHAR(50))
BEGIN
    SELECT e.sample, SUM(e.testCount) AS TestCount FROM EmailSample e
    WHERE e.DeviceID = DeviceId AND DATE(e.date) = DATE(date) GROUP BY e.sample ORDER BY e.sample;
END//

-- Tests per sample of a device in a month ('yyyy-MM').
CREATE PROCEDURE getTestCountByMonth(IN month VARCHAR(30), IN DeviceId VARCHAR(50))
BEGIN
    SELECT e.sample, SUM(e.testCount) AS TestCount FROM EmailSample e
    WHERE e.DeviceID = DeviceId AND DATE_FORMAT(e.date, '%Y-%m') = TRIM(month) GROUP BY e.sample ORDER BY e.sample;
END//

-- A device's tests month by month.
CREATE PROCEDURE CompareResultsByDeviceID(IN DeviceID VARCHAR(50))
BEGIN
    SELECT DATE_FORMAT(e.date, '%Y-%m') AS month, SUM(e.testCount) AS TestCount FROM EmailSample e
    WHERE e.DeviceID = DeviceID GROUP BY DATE_FORMAT(e.date, '%Y-%m') ORDER BY month;
END//

-- A device's tests day by day within a month ('yyyy-MM').
CREATE PROCEDURE CompareResultsByMonth(IN DeviceID VARCHAR(50), IN month VARCHAR(30))
BEGIN
    SELECT DATE(e.date) AS testdate, SUM(e.testCount) AS TestCount FROM EmailSample e
    WHERE e.DeviceID = DeviceID AND DATE_FORMAT(e.date, '%Y-%m') = month GROUP BY DATE(e.date) ORDER BY testdate;
END//

-- A device's tests day by day from fromDate to toDate.
CREATE PROCEDURE CompareResultsByDate(IN DeviceID VARCHAR(50), IN toDate DATETIME, IN fromDate DATETIME)
BEGIN
    SELECT DATE(e.date) AS testdate, SUM(e.testCount) AS TestCount FROM EmailSample e
    WHERE e.DeviceID = DeviceID AND DATE(e.date) BETWEEN DATE(fromDate) AND DATE(toDate)
    GROUP BY DATE(e.date) ORDER BY testdate;
END//

-- Credit used by a device: its tests priced at the device's test rates.
CREATE PROCEDURE GetUsedCreditDetails(IN DeviceID VARCHAR(50))
BEGIN
    DECLARE tests INT;
    DECLARE credit DECIMAL(18,2);
    SELECT COALESCE(SUM(e.testCount), 0), COALESCE(SUM(e.testCount * COALESCE(r.rate, 0)), 0) INTO tests, credit
    FROM EmailSample e LEFT JOIN TestRate r ON r.DeviceID = e.DeviceID AND r.sampleId = e.sample
    WHERE e.DeviceID = DeviceID;
    SELECT DeviceID AS DeviceID, credit AS UsedCredit, tests AS TestCount;
END//

-- A device's sample counts since its last payment (top-up).
CREATE PROCEDURE spgetDeviceTestDetailsAfterTopup(IN DeviceID VARCHAR(50))
BEGIN
    SELECT e.sample, e.date, e.testCount FROM EmailSample e
    WHERE e.DeviceID = DeviceID
        AND e.date >= COALESCE((SELECT MAX(p.PayDate) FROM OperatorPayment p WHERE p.DeviceID = DeviceID), '1000-01-01')
    ORDER BY e.date, e.sample;
END//

-- One sample's test counts on a device, date by date.
CREATE PROCEDURE GetDateWiseTestBySampleId(IN sample VARCHAR(50), IN device VARCHAR(50))
BEGIN
    SELECT e.sample, e.date AS testdate, e.testCount AS TestCount FROM EmailSample e
    WHERE e.sample = sample AND e.DeviceID = device ORDER BY e.date;
END//

CREATE PROCEDURE InsertOperatorPaymentDetails(IN DeviceID VARCHAR(50), IN paidAmt DECIMAL(18,2), IN payDate DATETIME,
    IN PaymentMode VARCHAR(50), IN BalAmt DECIMAL(18,2), IN TotalCredit DECIMAL(18,2), IN UsedCredit DECIMAL(18,2))
BEGIN
    INSERT INTO OperatorPayment (DeviceID, PaidAmt, PayDate, PaymentMode, BalAmt, TotalCredit, UsedCredit)
    VALUES (DeviceID, paidAmt, payDate, PaymentMode, BalAmt, TotalCredit, UsedCredit);
END//

-- Payments of the devices assigned to a lab.
CREATE PROCEDURE spGetPaymentDetailsBylabid(IN labid VARCHAR(50))
BEGIN
    SELECT p.DeviceID, p.PaidAmt, p.PayDate, p.PaymentMode, p.BalAmt AS Balnc, p.TotalCredit, p.UsedCredit
    FROM OperatorPayment p JOIN RelDeviceLab r ON r.deviceID = p.DeviceID
    WHERE r.LabID = labid ORDER BY p.PayDate, p.pkey;
END//

-- A device's balance: its latest payment row.
CREATE PROCEDURE spGetBanlceDetailsbyDevice(IN deviceID VARCHAR(50))
BEGIN
    SELECT p.DeviceID, p.PaidAmt, p.PayDate, p.PaymentMode, p.BalAmt AS Balnc, p.TotalCredit, p.UsedCredit
    FROM OperatorPayment p WHERE p.DeviceID = deviceID ORDER BY p.pkey DESC LIMIT 1;
END//

CREATE PROCEDURE UpdateBalanceDetails(IN DeviceID VARCHAR(50), IN BalAmt DECIMAL(18,2), IN UsedCredit DECIMAL(18,2))
BEGIN
    UPDATE OperatorPayment p SET p.BalAmt = BalAmt, p.UsedCredit = UsedCredit
    WHERE p.pkey = (SELECT MAX(q.pkey) FROM OperatorPayment q WHERE q.DeviceID = DeviceID);
END//

CREATE PROCEDURE InsertOrUpdateTestRates(IN deviceid VARCHAR(50), IN sampleId VARCHAR(50), IN rate DECIMAL(18,2))
BEGIN
    INSERT INTO TestRate (DeviceID, sampleId, rate) VALUES (deviceid, sampleId, rate)
    ON DUPLICATE KEY UPDATE rate = VALUES(rate);
END//

CREATE PROCEDURE GetTestRateBySampleId(IN sample VARCHAR(50), IN device VARCHAR(50))
BEGIN
    SELECT r.rate, r.DeviceID, r.sampleId FROM TestRate r WHERE r.sampleId = sample AND r.DeviceID = device;
END//

CREATE PROCEDURE spGetAllDevices()
BEGIN
    SELECT d.DeviceID, d.Organization FROM Device d ORDER BY d.DeviceID;
END//

-- The tests that can be rated: the health samples of the master data.
CREATE PROCEDURE getAllTestNames()
BEGIN
    SELECT h.HealthSample AS sampleId, h.HSFullName AS TestName FROM HealthSampleMasterData h ORDER BY h.HealthSample;
END//

-- Labs, events and assignments ------------------------------------------------------------------

CREATE TABLE Lab (
    LABID VARCHAR(50) PRIMARY KEY,
    NAME VARCHAR(200) NOT NULL,
    EMAILID VARCHAR(200),
    address VARCHAR(500),
    LICENCENO VARCHAR(100)
)//
CREATE TABLE RelDeviceLab (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    deviceID VARCHAR(50) NOT NULL,
    LabID VARCHAR(50) NOT NULL
)//
CREATE TABLE LabRate (
    LabID VARCHAR(50) NOT NULL,
    testid VARCHAR(50) NOT NULL,
    TestName VARCHAR(200),
    rate DOUBLE,
    PRIMARY KEY (LabID, testid)
)//

CREATE PROCEDURE getAllTestRateByLabID(IN LabID VARCHAR(50))
BEGIN
    SELECT r.LabID AS LABID, r.TestName, r.rate AS BasedPrice, r.testid AS TestCode FROM LabRate r
    WHERE r.LabID = LabID ORDER BY r.testid;
END//

CREATE PROCEDURE spInsertOrUpdateRelDeviceLab(IN pkey VARCHAR(20), IN DeviceId VARCHAR(50), IN LabID VARCHAR(50))
BEGIN
    IF EXISTS (SELECT 1 FROM RelDeviceLab r WHERE r.pkey = pkey) THEN
        UPDATE RelDeviceLab r SET r.deviceID = DeviceId, r.LabID = LabID WHERE r.pkey = pkey;
    ELSE
        INSERT INTO RelDeviceLab (deviceID, LabID) VALUES (DeviceId, LabID);
    END IF;
END//

CREATE TABLE LabRevenue (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    LabID VARCHAR(50) NOT NULL,
    userid VARCHAR(100),
    revenue_type VARCHAR(50),
    testid VARCHAR(50),
    rate DOUBLE,
    ActualPrice DECIMAL(18,2),
    revenue DECIMAL(18,2),
    CreatedDate DATETIME
)//
CREATE TABLE ReportPdf (
    PCODE VARCHAR(50) NOT NULL,
    LABID VARCHAR(50) NOT NULL,
    PdfBytes LONGBLOB,
    PRIMARY KEY (PCODE, LABID)
)//
CREATE TABLE Event (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    Description VARCHAR(500),
    eventname VARCHAR(200) NOT NULL,
    FromDate DATETIME,
    ToDate DATETIME,
    State VARCHAR(100),
    CountryId VARCHAR(50),
    ZipCode VARCHAR(20),
    District VARCHAR(100),
    Village VARCHAR(100)
)//
-- A patient (UserId = UserRegistration.pid) registered at an event, or at a lab: the code puts
-- either key in EventId. PCODE and LABNO are the patient code and lab number of that registration.
CREATE TABLE UserEvent (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    EventId VARCHAR(50) NOT NULL,
    UserId VARCHAR(50) NOT NULL,
    PCODE VARCHAR(50),
    LABNO VARCHAR(50),
    TDATE DATETIME NOT NULL
)//
-- Operators (UserProfile.Pkey) assigned to events and to labs.
CREATE TABLE RelUserEvent (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    eventID VARCHAR(50) NOT NULL,
    operatorID VARCHAR(100) NOT NULL
)//
CREATE TABLE RelUserLab (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    labid VARCHAR(50) NOT NULL,
    operatorID VARCHAR(100) NOT NULL
)//
CREATE TABLE OperatorLogo (
    pkey VARCHAR(50) PRIMARY KEY,
    Logo LONGTEXT,
    RequestDate DATETIME
)//

CREATE PROCEDURE spGetAllLabs()
BEGIN
    SELECT l.NAME, l.LABID, l.EMAILID, l.address, l.LICENCENO FROM Lab l ORDER BY l.NAME, l.LABID;
END//

-- isnew = 1 adds a revenue entry; any other value updates the lab's entry for that test and type.
CREATE PROCEDURE spInsertOrUpdateLabRevenue(IN LabID VARCHAR(50), IN userid VARCHAR(100), IN type VARCHAR(50),
    IN testid VARCHAR(50), IN rate DOUBLE, IN ActualPrice DECIMAL(18,2), IN revenue DECIMAL(18,2),
    IN CreatedDate DATETIME, IN isnew INT)
BEGIN
    IF isnew = 1 THEN
        INSERT INTO LabRevenue (LabID, userid, revenue_type, testid, rate, ActualPrice, revenue, CreatedDate)
        VALUES (LabID, userid, type, testid, rate, ActualPrice, revenue, CreatedDate);
    ELSE
        UPDATE LabRevenue r SET r.userid = userid, r.rate = rate, r.ActualPrice = ActualPrice, r.revenue = revenue,
            r.CreatedDate = CreatedDate
        WHERE r.LabID = LabID AND r.testid = testid AND r.revenue_type = type;
    END IF;
END//

-- Sets the revenue of every entry of a lab with that revenue type.
CREATE PROCEDURE spUpdatelabdetregByRevenue(IN LabID VARCHAR(50), IN revenue_type VARCHAR(50), IN revenue DECIMAL(18,2),
    IN last_update DATETIME)
BEGIN
    UPDATE LabRevenue r SET r.revenue = revenue, r.CreatedDate = last_update
    WHERE r.LabID = LabID AND r.revenue_type = revenue_type;
END//

-- Without a testid this removes all of the lab's rates; otherwise isnew = 1 adds a rate and any
-- other value updates it.
CREATE PROCEDURE spInsertOrUpdateLabRate(IN LabID VARCHAR(50), IN testid VARCHAR(50), IN rate DOUBLE,
    IN testname VARCHAR(200), IN isnew INT)
BEGIN
    IF testid IS NULL THEN
        DELETE FROM LabRate WHERE LabRate.LabID = LabID;
    ELSEIF isnew = 1 THEN
        INSERT INTO LabRate (LabID, testid, TestName, rate) VALUES (LabID, testid, testname, rate);
    ELSE
        UPDATE LabRate r SET r.TestName = testname, r.rate = rate WHERE r.LabID = LabID AND r.testid = testid;
    END IF;
END//

CREATE PROCEDURE spEventDetails(IN pkey VARCHAR(20))
BEGIN
    SELECT CAST(e.pkey AS CHAR) AS pkey, e.Description, e.eventname, e.FromDate, e.ToDate, e.State, e.CountryId,
        e.ZipCode, e.District, e.Village
    FROM Event e WHERE pkey IS NULL OR e.pkey = pkey ORDER BY e.pkey;
END//

CREATE PROCEDURE spGetAllEvents()
BEGIN
    CALL spEventDetails(NULL);
END//

CREATE PROCEDURE spGetEventDetailByPkey(IN pkey VARCHAR(20))
BEGIN
    CALL spEventDetails(pkey);
END//

-- IsNew = 1 creates an event; any other value updates the event with that Pkey.
CREATE PROCEDURE spInsertOrUpdateEvents(IN Pkey INT, IN Description VARCHAR(500), IN eventname VARCHAR(200),
    IN Fromdate DATETIME, IN ToDate DATETIME, IN State VARCHAR(100), IN CountryId VARCHAR(50), IN IsNew INT,
    IN ZipCode VARCHAR(20), IN District VARCHAR(100), IN Village VARCHAR(100))
BEGIN
    IF IsNew = 1 THEN
        INSERT INTO Event (Description, eventname, FromDate, ToDate, State, CountryId, ZipCode, District, Village)
        VALUES (Description, eventname, Fromdate, ToDate, State, CountryId, ZipCode, District, Village);
    ELSE
        UPDATE Event e SET e.Description = Description, e.eventname = eventname, e.FromDate = Fromdate,
            e.ToDate = ToDate, e.State = State, e.CountryId = CountryId, e.ZipCode = ZipCode,
            e.District = District, e.Village = Village
        WHERE e.pkey = Pkey;
    END IF;
END//

-- Registers a patient at an event (or lab); an existing pkey moves that registration.
CREATE PROCEDURE spInsertOrUPdateUserEvent(IN pkey VARCHAR(20), IN eventId VARCHAR(50), IN UserId VARCHAR(50))
BEGIN
    IF EXISTS (SELECT 1 FROM UserEvent u WHERE u.pkey = pkey) THEN
        UPDATE UserEvent u SET u.EventId = eventId, u.UserId = UserId WHERE u.pkey = pkey;
    ELSE
        INSERT INTO UserEvent (EventId, UserId, TDATE) VALUES (eventId, UserId, NOW());
        UPDATE UserEvent u SET u.PCODE = CONCAT('PC', u.pkey), u.LABNO = CAST(u.pkey AS CHAR)
        WHERE u.pkey = LAST_INSERT_ID();
    END IF;
END//

-- Registrations with their patient, event or lab name, filtered by whichever argument is not NULL.
CREATE PROCEDURE spUserEvents(IN mobno VARCHAR(30), IN eventname VARCHAR(200), IN labname VARCHAR(200),
    IN fromDate DATETIME, IN toDate DATETIME)
BEGIN
    SELECT u.UserId, COALESCE(e.eventname, l.NAME) AS eventname, COALESCE(e.eventname, l.NAME) AS lab,
        CAST(u.pkey AS CHAR) AS pkey, u.PCODE, u.EventId, u.LABNO, u.TDATE, r.UserName AS Name, r.District,
        r.Village, r.Email, r.phone AS MOBILE, r.sync, r.TDATE AS Regdate, r.Height AS HEIGHT,
        r.Weight AS WEIGHT, r.Diet AS DIET, r.Sex, r.Address AS address, r.BMI, r.Age AS AGE, r.BP AS Bp,
        r.Country, r.State
    FROM UserEvent u JOIN UserRegistration r ON r.pid = u.UserId
        LEFT JOIN Event e ON CAST(e.pkey AS CHAR) = u.EventId
        LEFT JOIN Lab l ON l.LABID = u.EventId
    WHERE (mobno IS NULL OR r.phone = mobno) AND (eventname IS NULL OR e.eventname = eventname)
        AND (labname IS NULL OR l.NAME = labname) AND (fromDate IS NULL OR u.TDATE >= fromDate)
        AND (toDate IS NULL OR u.TDATE <= toDate)
    ORDER BY u.pkey;
END//

CREATE PROCEDURE spGetAllUserEventByMobileNo(IN mobno VARCHAR(30))
BEGIN
    CALL spUserEvents(mobno, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGetAllUserEventDetailByMobileNo(IN mobno VARCHAR(30))
BEGIN
    CALL spUserEvents(mobno, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGetAllUserByEvent(IN Event VARCHAR(200))
BEGIN
    CALL spUserEvents(NULL, Event, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGetAllUserByDate(IN fromDate DATETIME, IN toDate DATETIME)
BEGIN
    CALL spUserEvents(NULL, NULL, NULL, fromDate, toDate);
END//

CREATE PROCEDURE spGetAllUserByLab(IN lab VARCHAR(200))
BEGIN
    CALL spUserEvents(NULL, NULL, lab, NULL, NULL);
END//

-- Patients of an event; with LabId, only those with a report at that lab.
CREATE PROCEDURE sp_selectuserbyeventid(IN EventId VARCHAR(50), IN LabId VARCHAR(50))
BEGIN
    SELECT u.UserId, u.PCODE, u.LABNO, u.TDATE, r.UserName AS Name, r.phone AS MOBILE, r.Sex, r.Age AS AGE
    FROM UserEvent u JOIN UserRegistration r ON r.pid = u.UserId
    WHERE u.EventId = EventId
        AND (LabId IS NULL OR EXISTS (SELECT 1 FROM ReportPdf p WHERE p.PCODE = u.PCODE AND p.LABID = LabId))
    ORDER BY u.pkey;
END//

-- Patients registered at a lab between two dates.
CREATE PROCEDURE sp_selectUserByDate(IN `from` DATETIME, IN `to` DATETIME, IN Labid VARCHAR(50))
BEGIN
    SELECT u.UserId, u.PCODE, u.LABNO, u.TDATE, r.UserName AS Name, r.phone AS MOBILE
    FROM UserEvent u JOIN UserRegistration r ON r.pid = u.UserId
    WHERE u.EventId = Labid AND DATE(u.TDATE) BETWEEN DATE(`from`) AND DATE(`to`) ORDER BY u.pkey;
END//

-- Patients registered at an event between two dates.
CREATE PROCEDURE sp_selectEventUserByDate(IN `from` DATETIME, IN `to` DATETIME, IN EventId VARCHAR(50))
BEGIN
    SELECT u.UserId, u.PCODE, u.LABNO, u.TDATE, r.UserName AS Name, r.phone AS MOBILE
    FROM UserEvent u JOIN UserRegistration r ON r.pid = u.UserId
    WHERE u.EventId = EventId AND DATE(u.TDATE) BETWEEN DATE(`from`) AND DATE(`to`) ORDER BY u.pkey;
END//

CREATE PROCEDURE spDeleteRelDeviceLab(IN LabID VARCHAR(50))
BEGIN
    DELETE FROM RelDeviceLab WHERE RelDeviceLab.LabID = LabID;
END//

-- Device assignments with the lab and the device's organization, filtered by whichever argument
-- is not NULL: a lab, a user (labs assigned to the user) or an operator (labs of the operator).
CREATE PROCEDURE spDeviceLabs(IN labid VARCHAR(50), IN userid VARCHAR(100), IN operatorid VARCHAR(100))
BEGIN
    SELECT CAST(r.pkey AS CHAR) AS pkey, r.LabID, r.deviceID AS DeviceId, d.Organization, l.NAME
    FROM RelDeviceLab r LEFT JOIN Device d ON d.DeviceID = r.deviceID LEFT JOIN Lab l ON l.LABID = r.LabID
    WHERE (labid IS NULL OR r.LabID = labid)
        AND (userid IS NULL OR r.LabID IN (SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = userid))
        AND (operatorid IS NULL OR r.LabID IN (SELECT o.labid FROM RelUserLab o WHERE o.operatorID = operatorid))
    ORDER BY r.pkey;
END//

CREATE PROCEDURE spAssignedDevices()
BEGIN
    CALL spDeviceLabs(NULL, NULL, NULL);
END//

CREATE PROCEDURE GetLabsByUserID(IN Pkey VARCHAR(100))
BEGIN
    CALL spDeviceLabs(NULL, Pkey, NULL);
END//

CREATE PROCEDURE GetDeviceListByLabID(IN labid VARCHAR(50))
BEGIN
    CALL spDeviceLabs(labid, NULL, NULL);
END//

CREATE PROCEDURE getAssignedDevicesByOperator(IN OperatorId VARCHAR(100))
BEGIN
    CALL spDeviceLabs(NULL, NULL, OperatorId);
END//

-- Assigns an operator to an event; an existing pkey moves that assignment.
CREATE PROCEDURE spInsertOrUpdateRelUserEve(IN pkey VARCHAR(20), IN eventID VARCHAR(50), IN operatorID VARCHAR(100))
BEGIN
    IF EXISTS (SELECT 1 FROM RelUserEvent r WHERE r.pkey = pkey) THEN
        UPDATE RelUserEvent r SET r.eventID = eventID, r.operatorID = operatorID WHERE r.pkey = pkey;
    ELSE
        INSERT INTO RelUserEvent (eventID, operatorID) VALUES (eventID, operatorID);
    END IF;
END//

CREATE PROCEDURE spInsertOrUpdateRelUserLab(IN pkey VARCHAR(20), IN labid VARCHAR(50), IN operatorID VARCHAR(100))
BEGIN
    IF EXISTS (SELECT 1 FROM RelUserLab r WHERE r.pkey = pkey) THEN
        UPDATE RelUserLab r SET r.labid = labid, r.operatorID = operatorID WHERE r.pkey = pkey;
    ELSE
        INSERT INTO RelUserLab (labid, operatorID) VALUES (labid, operatorID);
    END IF;
END//

-- Operator assignments: column eventname carries the event's or the lab's key, UserName the
-- operator's key (the user name of the operator's account) and Operator the operator's name.
CREATE PROCEDURE spOperatorEvents(IN eventid VARCHAR(50), IN operatorid VARCHAR(100))
BEGIN
    SELECT r.eventID AS eventname, NULL AS LabId, e.eventname AS labName, r.operatorID AS UserName,
        CAST(r.pkey AS CHAR) AS pkey, p.UserName AS Operator, e.FromDate, e.ToDate
    FROM RelUserEvent r LEFT JOIN Event e ON CAST(e.pkey AS CHAR) = r.eventID LEFT JOIN UserProfile p ON p.Pkey = r.operatorID
    WHERE (eventid IS NULL OR r.eventID = eventid) AND (operatorid IS NULL OR r.operatorID = operatorid)
    ORDER BY r.pkey;
END//

CREATE PROCEDURE spOperatorLabs(IN labid VARCHAR(50), IN operatorid VARCHAR(100))
BEGIN
    SELECT r.labid AS eventname, r.labid AS LabId, l.NAME AS labName, r.operatorID AS UserName,
        CAST(r.pkey AS CHAR) AS pkey, p.UserName AS Operator
    FROM RelUserLab r LEFT JOIN Lab l ON l.LABID = r.labid LEFT JOIN UserProfile p ON p.Pkey = r.operatorID
    WHERE (labid IS NULL OR r.labid = labid) AND (operatorid IS NULL OR r.operatorID = operatorid)
    ORDER BY r.pkey;
END//

-- Every operator assignment, to events and then to labs, in one result.
CREATE PROCEDURE spAssignedOperator()
BEGIN
    SELECT r.eventID AS eventname, NULL AS LabId, e.eventname AS labName, r.operatorID AS UserName,
        CAST(r.pkey AS CHAR) AS pkey, p.UserName AS Operator
    FROM RelUserEvent r LEFT JOIN Event e ON CAST(e.pkey AS CHAR) = r.eventID LEFT JOIN UserProfile p ON p.Pkey = r.operatorID
    UNION ALL
    SELECT r.labid, r.labid, l.NAME, r.operatorID, CAST(r.pkey AS CHAR), p.UserName
    FROM RelUserLab r LEFT JOIN Lab l ON l.LABID = r.labid LEFT JOIN UserProfile p ON p.Pkey = r.operatorID;
END//

CREATE PROCEDURE spGetAllOperatorByEventId(IN event VARCHAR(50))
BEGIN
    CALL spOperatorEvents(event, NULL);
END//

CREATE PROCEDURE spGetAllEventByOperatorId(IN OperatorId VARCHAR(100))
BEGIN
    CALL spOperatorEvents(NULL, OperatorId);
END//

-- The events of an operator, with their details.
CREATE PROCEDURE proc_selectevent(IN OperatorId VARCHAR(100))
BEGIN
    SELECT CAST(e.pkey AS CHAR) AS pkey, e.eventname, e.Description, e.FromDate, e.ToDate
    FROM RelUserEvent r JOIN Event e ON CAST(e.pkey AS CHAR) = r.eventID
    WHERE r.operatorID = OperatorId ORDER BY e.pkey;
END//

CREATE PROCEDURE spGetAllLabByOperatorId(IN OperatorId VARCHAR(100))
BEGIN
    CALL spOperatorLabs(NULL, OperatorId);
END//

-- The labs of an operator.
CREATE PROCEDURE sp_getlabbyoperator(IN OperatorId VARCHAR(100))
BEGIN
    SELECT l.LABID, l.NAME, l.address FROM RelUserLab r JOIN Lab l ON l.LABID = r.labid
    WHERE r.operatorID = OperatorId ORDER BY l.LABID;
END//

CREATE PROCEDURE spGetAllOperatorByLabId(IN lab VARCHAR(50))
BEGIN
    CALL spOperatorLabs(lab, NULL);
END//

CREATE PROCEDURE DeleteLabsByUser(IN UserIDPkey VARCHAR(100))
BEGIN
    DELETE FROM tblLabsAssignToUsers WHERE tblLabsAssignToUsers.UserIdPkey = UserIDPkey;
END//

CREATE PROCEDURE CreateAssignLab(IN LabIDPKey VARCHAR(50), IN UserIDPkey VARCHAR(100))
BEGIN
    INSERT INTO tblLabsAssignToUsers (LabIdPkey, UserIdPkey) VALUES (LabIDPKey, UserIDPkey);
END//

CREATE PROCEDURE spDeleteLogoRecords()
BEGIN
    DELETE FROM OperatorLogo;
END//

CREATE PROCEDURE spInsertOrUpdateLogos(IN pkey VARCHAR(50), IN Logo LONGTEXT, IN RequestDate DATETIME)
BEGIN
    INSERT INTO OperatorLogo (pkey, Logo, RequestDate) VALUES (COALESCE(pkey, CAST(UUID() AS CHAR)), Logo, RequestDate)
    ON DUPLICATE KEY UPDATE Logo = VALUES(Logo), RequestDate = VALUES(RequestDate);
END//

CREATE PROCEDURE spSelectLogoRecords()
BEGIN
    SELECT o.pkey, o.Logo, o.RequestDate FROM OperatorLogo o;
END//

-- A lab's report header (its name, address, e-mail and licence) and footer (the operator logo).
CREATE PROCEDURE sproc_GetReportheaderfooterbyLabid(IN labid VARCHAR(50))
BEGIN
    SELECT l.NAME, l.address, l.EMAILID, l.LICENCENO FROM Lab l WHERE l.LABID = labid;
    SELECT o.Logo, o.RequestDate FROM OperatorLogo o;
END//

-- Accounts reports (AccountDB) --------------------------------------------------------------------
-- They read the registrations (UserEvent: a patient at an event or a lab, the code puts either
-- key in EventId), patients, health-sample results, labs, lab rates and lab revenue. Consultants,
-- panels and collections are written by no other job and have tables of their own.

CREATE TABLE Consultant (
    RefId VARCHAR(50) PRIMARY KEY,
    Name VARCHAR(200) NOT NULL,
    Phone VARCHAR(30),
    LabID VARCHAR(50),
    Commission DECIMAL(5,2) NOT NULL DEFAULT 0
)//
CREATE TABLE Panel (
    PanelId VARCHAR(50) PRIMARY KEY,
    PanelName VARCHAR(200) NOT NULL,
    Price DECIMAL(18,2)
)//
-- The tests (HealthSampleMasterData.HealthSample) of a panel.
CREATE TABLE PanelTest (
    PanelId VARCHAR(50) NOT NULL,
    testid VARCHAR(50) NOT NULL,
    PRIMARY KEY (PanelId, testid)
)//
-- Money collected from a patient at a lab, referred by a consultant, for a panel.
CREATE TABLE Collection (
    pkey INT AUTO_INCREMENT PRIMARY KEY,
    Pid VARCHAR(50) NOT NULL,
    LabID VARCHAR(50),
    RefId VARCHAR(50),
    PanelId VARCHAR(50),
    PayMode VARCHAR(50),
    Amount DECIMAL(18,2) NOT NULL,
    PayDate DATETIME NOT NULL
)//

-- Registrations with their patient, filtered by whichever argument is not NULL (Useridpkey: the
-- labs assigned to that user), one page of them (take NULL: all), then the total count.
CREATE PROCEDURE spPatientInfo(IN Useridpkey VARCHAR(100), IN Search VARCHAR(200), IN Eventid VARCHAR(50),
    IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME, IN Pid VARCHAR(50), IN skip BIGINT, IN take BIGINT)
BEGIN
    DECLARE n BIGINT DEFAULT COALESCE(take, 1000000000);
    SELECT SQL_CALC_FOUND_ROWS r.pid, u.PCODE, u.LABNO, r.UserName AS Name, r.phone, r.Email, r.Sex, r.Age, r.Address, u.EventId,
        COALESCE(e.eventname, l.NAME) AS eventname, u.TDATE
    FROM UserEvent u JOIN UserRegistration r ON r.pid = u.UserId
        LEFT JOIN Event e ON CAST(e.pkey AS CHAR) = u.EventId LEFT JOIN Lab l ON l.LABID = u.EventId
    WHERE (Useridpkey IS NULL OR u.EventId IN (SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = Useridpkey))
        AND (Search IS NULL OR CONCAT_WS(' ', r.UserName, r.phone, u.PCODE) LIKE CONCAT('%', Search, '%'))
        AND (Eventid IS NULL OR u.EventId = Eventid) AND (LabId IS NULL OR u.EventId = LabId)
        AND (`from` IS NULL OR u.TDATE >= `from`) AND (`to` IS NULL OR u.TDATE < `to` + INTERVAL 1 DAY)
        AND (Pid IS NULL OR r.pid = Pid)
    ORDER BY u.pkey LIMIT skip, n;
    SELECT FOUND_ROWS();
END//

CREATE PROCEDURE sp_getPatientInfo(IN Page BIGINT, IN RecsPerPage BIGINT, IN Search VARCHAR(200), IN Eventid VARCHAR(50),
    IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spPatientInfo(NULL, Search, Eventid, LabId, `from`, `to`, NULL, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE sp_getPatientInfoByLabsAssigned(IN Useridpkey VARCHAR(100), IN Page BIGINT, IN RecsPerPage BIGINT,
    IN Search VARCHAR(200), IN Eventid VARCHAR(50), IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spPatientInfo(Useridpkey, Search, Eventid, LabId, `from`, `to`, NULL, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE sp_getPatientInfo_byDate(IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spPatientInfo(NULL, NULL, NULL, NULL, `from`, `to`, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getPatientInfo_EventId(IN Eventid VARCHAR(50))
BEGIN
    CALL spPatientInfo(NULL, NULL, Eventid, NULL, NULL, NULL, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getPatientInfo_LabId(IN LabId VARCHAR(50))
BEGIN
    CALL spPatientInfo(NULL, NULL, NULL, LabId, NULL, NULL, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getPatientInfo_byEventId_byDate(IN Eventid VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spPatientInfo(NULL, NULL, Eventid, NULL, `from`, `to`, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getPatientInfo_byLab_byDate(IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spPatientInfo(NULL, NULL, NULL, LabId, `from`, `to`, NULL, 0, NULL);
END//

-- A patient's registration with every detail, for the popup.
CREATE PROCEDURE sp_get_clientinfo(IN pid VARCHAR(50))
BEGIN
    SELECT r.pid, r.UserName AS Name, r.Email, r.phone, r.Sex, r.Age, r.Height, r.Weight, r.BMI, r.BP, r.Diet,
        r.Address, r.Country, r.State, r.District, r.Village, r.TDATE
    FROM UserRegistration r WHERE r.pid = pid;
END//

-- Health-sample results of patients with the test's name and the lab's rate for it, filtered like
-- spPatientInfo, one page (take NULL: all), then the total count.
CREATE PROCEDURE spTestDetails(IN Useridpkey VARCHAR(100), IN Search VARCHAR(200), IN Eventid VARCHAR(50),
    IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME, IN Pid VARCHAR(50), IN skip BIGINT, IN take BIGINT)
BEGIN
    DECLARE n BIGINT DEFAULT COALESCE(take, 1000000000);
    SELECT SQL_CALC_FOUND_ROWS r.pid, u.PCODE, r.UserName AS Name, u.EventId, COALESCE(e.eventname, l.NAME) AS eventname,
        h.HealthSample AS TestCode, h.HSFullName AS TestName, s.`Values` AS Result, h.unit, s.RequestDate,
        lr.rate AS Price
    FROM PatientHealthSample s JOIN HealthSampleMasterData h ON h.pkey = s.fkHealthSample
        JOIN UserEvent u ON u.UserId = s.Pid JOIN UserRegistration r ON r.pid = s.Pid
        LEFT JOIN Event e ON CAST(e.pkey AS CHAR) = u.EventId LEFT JOIN Lab l ON l.LABID = u.EventId
        LEFT JOIN LabRate lr ON lr.LabID = u.EventId AND lr.testid = h.HealthSample
    WHERE (Useridpkey IS NULL OR u.EventId IN (SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = Useridpkey))
        AND (Search IS NULL OR CONCAT_WS(' ', r.UserName, u.PCODE, h.HealthSample, h.HSFullName) LIKE CONCAT('%', Search, '%'))
        AND (Eventid IS NULL OR u.EventId = Eventid) AND (LabId IS NULL OR u.EventId = LabId)
        AND (`from` IS NULL OR s.RequestDate >= `from`) AND (`to` IS NULL OR s.RequestDate < `to` + INTERVAL 1 DAY)
        AND (Pid IS NULL OR s.Pid = Pid)
    ORDER BY s.RequestDate, s.pkey, u.pkey LIMIT skip, n;
    SELECT FOUND_ROWS();
END//

-- A patient's tests at a lab.
CREATE PROCEDURE sp_getPatientInfo_byTest(IN Pid VARCHAR(50), IN LabId VARCHAR(50))
BEGIN
    CALL spTestDetails(NULL, NULL, NULL, LabId, NULL, NULL, Pid, 0, NULL);
END//

CREATE PROCEDURE sp_getTestDetail()
BEGIN
    CALL spTestDetails(NULL, NULL, NULL, NULL, NULL, NULL, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getTestDetail_Lab(IN Page BIGINT, IN RecsPerPage BIGINT, IN Search VARCHAR(200), IN Eventid VARCHAR(50),
    IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spTestDetails(NULL, Search, Eventid, LabId, `from`, `to`, NULL, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE sp_getTestDetailByClientId(IN Useridpkey VARCHAR(100), IN Page BIGINT, IN RecsPerPage BIGINT,
    IN Search VARCHAR(200), IN Eventid VARCHAR(50), IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spTestDetails(Useridpkey, Search, Eventid, LabId, `from`, `to`, NULL, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE sp_getTestDetail_byDate(IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spTestDetails(NULL, NULL, NULL, NULL, `from`, `to`, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getLabTestDetail_byDate(IN `from` DATETIME, IN `to` DATETIME, IN lab VARCHAR(50))
BEGIN
    CALL spTestDetails(NULL, NULL, NULL, lab, `from`, `to`, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getTestDetail_byEvent(IN EventId VARCHAR(50))
BEGIN
    CALL spTestDetails(NULL, NULL, EventId, NULL, NULL, NULL, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getTestDetail_byLabId(IN LabId VARCHAR(50))
BEGIN
    CALL spTestDetails(NULL, NULL, NULL, LabId, NULL, NULL, NULL, 0, NULL);
END//

CREATE PROCEDURE get_EventTestDetails_Bydate(IN `from` DATETIME, IN `to` DATETIME, IN EventId VARCHAR(50))
BEGIN
    CALL spTestDetails(NULL, NULL, EventId, NULL, `from`, `to`, NULL, 0, NULL);
END//

CREATE PROCEDURE sp_getLabsAssignedToClient(IN Useridpkey VARCHAR(100))
BEGIN
    SELECT l.LABID, l.NAME FROM tblLabsAssignToUsers a JOIN Lab l ON l.LABID = a.LabIdPkey
    WHERE a.UserIdPkey = Useridpkey ORDER BY l.NAME, l.LABID;
END//

-- The events of the operators of the labs assigned to the user.
CREATE PROCEDURE sp_getEventsByLabsAssignedToClient(IN Useridpkey VARCHAR(100))
BEGIN
    SELECT DISTINCT CAST(e.pkey AS CHAR) AS pkey, e.eventname, e.FromDate, e.ToDate
    FROM tblLabsAssignToUsers a JOIN RelUserLab o ON o.labid = a.LabIdPkey
        JOIN RelUserEvent re ON re.operatorID = o.operatorID JOIN Event e ON CAST(e.pkey AS CHAR) = re.eventID
    WHERE a.UserIdPkey = Useridpkey ORDER BY e.eventname;
END//

CREATE PROCEDURE sp_getevent()
BEGIN
    SELECT CAST(e.pkey AS CHAR) AS pkey, e.eventname FROM Event e ORDER BY e.eventname;
END//

CREATE PROCEDURE sp_getLab()
BEGIN
    SELECT l.LABID, l.NAME FROM Lab l ORDER BY l.NAME, l.LABID;
END//

-- A lab with its revenue entries of one revenue type.
CREATE PROCEDURE spGetLabByLabIDandRevenueType(IN revenue_type VARCHAR(50), IN LabID VARCHAR(50))
BEGIN
    SELECT l.LABID, l.NAME, r.revenue_type, r.testid, r.rate, r.ActualPrice, r.revenue, r.CreatedDate
    FROM Lab l JOIN LabRevenue r ON r.LabID = l.LABID
    WHERE l.LABID = LabID AND r.revenue_type = revenue_type ORDER BY r.pkey;
END//

-- Panels with their tests.
CREATE PROCEDURE sp_getpaneldetail()
BEGIN
    SELECT p.PanelId, p.PanelName, p.Price, t.testid, h.HSFullName AS TestName
    FROM Panel p LEFT JOIN PanelTest t ON t.PanelId = p.PanelId LEFT JOIN HealthSampleMasterData h ON h.HealthSample = t.testid
    ORDER BY p.PanelId, t.testid;
END//

-- Panels sold between two dates: how often and for how much.
CREATE PROCEDURE sp_getpaneldetail_Bydate(IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    SELECT p.PanelId, p.PanelName, COUNT(*) AS Sold, SUM(c.Amount) AS Amount
    FROM Collection c JOIN Panel p ON p.PanelId = c.PanelId
    WHERE c.PayDate >= `from` AND c.PayDate < `to` + INTERVAL 1 DAY
    GROUP BY p.PanelId, p.PanelName ORDER BY p.PanelId;
END//

CREATE PROCEDURE spget_panelId()
BEGIN
    SELECT p.PanelId, p.PanelName FROM Panel p ORDER BY p.PanelId;
END//

-- Consultants (Useridpkey: of the labs assigned to that user) matching Search, one page, then the count.
CREATE PROCEDURE spConsultants(IN Useridpkey VARCHAR(100), IN Search VARCHAR(200), IN skip BIGINT, IN take BIGINT)
BEGIN
    SELECT SQL_CALC_FOUND_ROWS c.RefId, c.Name, c.Phone, c.LabID, l.NAME AS LabName, c.Commission
    FROM Consultant c LEFT JOIN Lab l ON l.LABID = c.LabID
    WHERE (Useridpkey IS NULL OR c.LabID IN (SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = Useridpkey))
        AND (Search IS NULL OR CONCAT_WS(' ', c.RefId, c.Name, c.Phone) LIKE CONCAT('%', Search, '%'))
    ORDER BY c.Name, c.RefId LIMIT skip, take;
    SELECT FOUND_ROWS();
END//

CREATE PROCEDURE spGet_consultantdetails(IN Page BIGINT, IN RecsPerPage BIGINT, IN Search VARCHAR(200))
BEGIN
    CALL spConsultants(NULL, Search, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE spGet_consultantdetailsByClientID(IN Useridpkey VARCHAR(100), IN Page BIGINT, IN RecsPerPage BIGINT,
    IN Search VARCHAR(200))
BEGIN
    CALL spConsultants(Useridpkey, Search, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE spGet_Consultant()
BEGIN
    SELECT c.RefId, c.Name FROM Consultant c ORDER BY c.Name, c.RefId;
END//

-- Collections with patient, consultant and panel, filtered by whichever argument is not NULL.
CREATE PROCEDURE spCollections(IN RefId VARCHAR(50), IN PayMode VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME,
    IN LabId VARCHAR(50), IN PanelId VARCHAR(50), IN EventId VARCHAR(50))
BEGIN
    SELECT c.pkey, c.Pid, r.UserName AS Name, c.LabID, c.RefId, k.Name AS Consultant, c.PanelId, p.PanelName,
        c.PayMode, c.Amount, c.PayDate
    FROM Collection c LEFT JOIN UserRegistration r ON r.pid = c.Pid LEFT JOIN Consultant k ON k.RefId = c.RefId
        LEFT JOIN Panel p ON p.PanelId = c.PanelId
    WHERE (RefId IS NULL OR c.RefId = RefId) AND (PayMode IS NULL OR c.PayMode = PayMode)
        AND (`from` IS NULL OR c.PayDate >= `from`) AND (`to` IS NULL OR c.PayDate < `to` + INTERVAL 1 DAY)
        AND (LabId IS NULL OR c.LabID = LabId) AND (PanelId IS NULL OR c.PanelId = PanelId)
        AND (EventId IS NULL OR c.Pid IN (SELECT u.UserId FROM UserEvent u WHERE u.EventId = EventId))
    ORDER BY c.PayDate, c.pkey;
END//

CREATE PROCEDURE spGet_Paymentdetails()
BEGIN
    CALL spCollections(NULL, NULL, NULL, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGet_Paymentdetails_ByConsultant(IN RefId VARCHAR(50))
BEGIN
    CALL spCollections(RefId, NULL, NULL, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGet_Paymentdetails_ByPaymode(IN PayMode VARCHAR(50))
BEGIN
    CALL spCollections(NULL, PayMode, NULL, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGet_Paymentdetails_ByConsultant_ByPaymode(IN RefId VARCHAR(50), IN PayMode VARCHAR(50))
BEGIN
    CALL spCollections(RefId, PayMode, NULL, NULL, NULL, NULL, NULL);
END//

CREATE PROCEDURE spGet_Paymentdetails_ByDATE(IN RefId VARCHAR(50), IN PayMode VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spCollections(RefId, PayMode, `from`, `to`, NULL, NULL, NULL);
END//

CREATE PROCEDURE sp_getPayment(IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spCollections(NULL, NULL, `from`, `to`, NULL, NULL, NULL);
END//

-- Lab revenue per lab (Useridpkey: the labs assigned to that user) within the filters, one page,
-- then the number of labs.
CREATE PROCEDURE spLabRevenue(IN Useridpkey VARCHAR(100), IN Search VARCHAR(200), IN Eventid VARCHAR(50), IN LabId VARCHAR(50),
    IN `from` DATETIME, IN `to` DATETIME, IN skip BIGINT, IN take BIGINT)
BEGIN
    SELECT SQL_CALC_FOUND_ROWS l.LABID, l.NAME, SUM(r.ActualPrice) AS ActualPrice, SUM(r.revenue) AS Revenue
    FROM LabRevenue r JOIN Lab l ON l.LABID = r.LabID
    WHERE (Useridpkey IS NULL OR l.LABID IN (SELECT a.LabIdPkey FROM tblLabsAssignToUsers a WHERE a.UserIdPkey = Useridpkey))
        AND (Search IS NULL OR CONCAT_WS(' ', l.LABID, l.NAME) LIKE CONCAT('%', Search, '%'))
        AND (LabId IS NULL OR l.LABID = LabId) AND (Eventid IS NULL OR l.LABID IN
            (SELECT c.LabID FROM Collection c JOIN UserEvent u ON u.UserId = c.Pid WHERE u.EventId = Eventid))
        AND (`from` IS NULL OR r.CreatedDate >= `from`) AND (`to` IS NULL OR r.CreatedDate < `to` + INTERVAL 1 DAY)
    GROUP BY l.LABID, l.NAME ORDER BY l.NAME, l.LABID LIMIT skip, take;
    SELECT FOUND_ROWS();
END//

-- Revenue is lab revenue per lab; an event filter keeps the labs that its patients' collections went to.
CREATE PROCEDURE getRevenueForAllLabs(IN Page BIGINT, IN RecsPerPage BIGINT, IN Search VARCHAR(200), IN Eventid VARCHAR(50),
    IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spLabRevenue(NULL, Search, Eventid, LabId, `from`, `to`, (Page - 1) * RecsPerPage, RecsPerPage);
END//

CREATE PROCEDURE getRevenueByClientLabs(IN Useridpkey VARCHAR(100), IN Page BIGINT, IN RecsPerPage BIGINT,
    IN Search VARCHAR(200), IN Eventid VARCHAR(50), IN LabId VARCHAR(50), IN `from` DATETIME, IN `to` DATETIME)
BEGIN
    CALL spLabRevenue(Useridpkey, Search, Eventid, LabId, `from`, `to`, (Page - 1) * RecsPerPage, RecsPerPage);
END//

-- A lab's revenue entries (within the dates, when given).
CREATE PROCEDURE spLabRevenueEntries(IN LabId VARCHAR(50), IN datefrom DATETIME, IN dateto DATETIME)
BEGIN
    SELECT r.LabID, l.NAME, r.revenue_type, r.testid, r.rate, r.ActualPrice, r.revenue, r.CreatedDate
    FROM LabRevenue r LEFT JOIN Lab l ON l.LABID = r.LabID
    WHERE (LabId IS NULL OR r.LabID = LabId)
        AND (datefrom IS NULL OR r.CreatedDate >= datefrom) AND (dateto IS NULL OR r.CreatedDate < dateto + INTERVAL 1 DAY)
    ORDER BY r.CreatedDate, r.pkey;
END//

CREATE PROCEDURE getRevenueForLabByLabId(IN LabId VARCHAR(50))
BEGIN
    CALL spLabRevenueEntries(LabId, NULL, NULL);
END//

CREATE PROCEDURE getRevenueForLabByLabIdAndDate(IN labId VARCHAR(50), IN datefrom DATETIME, IN dateto DATETIME)
BEGIN
    CALL spLabRevenueEntries(labId, datefrom, dateto);
END//

CREATE PROCEDURE sp_getRevenue_ByDate(IN datefrom DATETIME, IN dateto DATETIME)
BEGIN
    CALL spLabRevenue(NULL, NULL, NULL, NULL, datefrom, dateto, 0, 1000000000);
END//

-- Lab revenue per lab in a month of a year (numbers).
CREATE PROCEDURE spgetRevenueByMonth(IN month VARCHAR(2), IN year VARCHAR(4))
BEGIN
    SELECT l.LABID, l.NAME, SUM(r.ActualPrice) AS ActualPrice, SUM(r.revenue) AS Revenue
    FROM LabRevenue r JOIN Lab l ON l.LABID = r.LabID
    WHERE MONTH(r.CreatedDate) = month AND YEAR(r.CreatedDate) = year
    GROUP BY l.LABID, l.NAME ORDER BY l.NAME, l.LABID;
END//

-- A lab's revenue per revenue type, as the update form shows it.
CREATE PROCEDURE sp_SelectUpdateRevenue(IN labid VARCHAR(50))
BEGIN
    SELECT r.LabID, r.revenue_type, MAX(r.revenue) AS revenue, MAX(r.CreatedDate) AS last_update
    FROM LabRevenue r WHERE r.LabID = labid GROUP BY r.LabID, r.revenue_type ORDER BY r.revenue_type;
END//

-- Revenue of every lab per revenue type.
CREATE PROCEDURE sp_GetRevnueDetailByLab()
BEGIN
    SELECT r.LabID, l.NAME, r.revenue_type, SUM(r.ActualPrice) AS ActualPrice, SUM(r.revenue) AS Revenue
    FROM LabRevenue r LEFT JOIN Lab l ON l.LABID = r.LabID
    GROUP BY r.LabID, l.NAME, r.revenue_type ORDER BY r.LabID, r.revenue_type;
END//

-- Each consultant's commission on the collections they referred.
CREATE PROCEDURE sp_getcommession()
BEGIN
    SELECT k.RefId, k.Name, SUM(c.Amount) AS Amount, k.Commission, ROUND(SUM(c.Amount) * k.Commission / 100, 2) AS CommissionAmount
    FROM Collection c JOIN Consultant k ON k.RefId = c.RefId
    GROUP BY k.RefId, k.Name, k.Commission ORDER BY k.Name, k.RefId;
END//

CREATE PROCEDURE sp_getRevenuebypanel()
BEGIN
    SELECT p.PanelId, p.PanelName, COUNT(*) AS Sold, SUM(c.Amount) AS Amount
    FROM Collection c JOIN Panel p ON p.PanelId = c.PanelId GROUP BY p.PanelId, p.PanelName ORDER BY p.PanelId;
END//

CREATE PROCEDURE sp_getRevenuebypanel_panelId(IN panelId VARCHAR(50))
BEGIN
    CALL spCollections(NULL, NULL, NULL, NULL, NULL, panelId, NULL);
END//

CREATE PROCEDURE sp_getRevenuebyEvent(IN EventId VARCHAR(50))
BEGIN
    CALL spCollections(NULL, NULL, NULL, NULL, NULL, NULL, EventId);
END//

CREATE PROCEDURE get_EventRevenueByDate(IN EventId VARCHAR(50), IN datefrom DATETIME, IN dateto DATETIME)
BEGIN
    CALL spCollections(NULL, NULL, datefrom, dateto, NULL, NULL, EventId);
END//
