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
