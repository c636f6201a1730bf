-- Tables that ApplicationDbContext maps (Entity Framework 6 Code First names; the *_Id columns hold the List<> associations).

CREATE TABLE IF NOT EXISTS `dallefen_errorlogs` (
  `Id` BIGINT NOT NULL AUTO_INCREMENT,
  `ErrorMessage` LONGTEXT NULL,
  `Location` LONGTEXT NULL,
  `CreatedAt` DATETIME NOT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_customers` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventId` INT NOT NULL DEFAULT 0,
  `ReferenceId` INT NOT NULL DEFAULT 0,
  `Name` LONGTEXT NULL,
  `Address` LONGTEXT NULL,
  `Organization` LONGTEXT NULL,
  `GSTNo` LONGTEXT NULL,
  `OrganizationUrl` LONGTEXT NULL,
  `OrganizationMobileNo` LONGTEXT NULL,
  `EmailId` LONGTEXT NULL,
  `MobileNo` LONGTEXT NULL,
  `GovernmentId` LONGTEXT NULL,
  `IdProof` LONGTEXT NULL,
  `EventDetails` LONGTEXT NULL,
  `NoPeople` INT NOT NULL DEFAULT 0,
  `EventTicket` LONGTEXT NULL,
  `EventCharity` LONGTEXT NULL,
  `TicketDetails` LONGTEXT NULL,
  `EnteranceFee` LONGTEXT NULL,
  `LiquorLicence` LONGTEXT NULL,
  `LiquorDetails` LONGTEXT NULL,
  `Entertainment` LONGTEXT NULL,
  `Food` LONGTEXT NULL,
  `FoodDetails` LONGTEXT NULL,
  `Bins` LONGTEXT NULL,
  `Barriers` LONGTEXT NULL,
  `BarrierDetails` LONGTEXT NULL,
  `Risk` LONGTEXT NULL,
  `Toilets` LONGTEXT NULL,
  `ToiletDetails` LONGTEXT NULL,
  `LiveBands` LONGTEXT NULL,
  `Rides` LONGTEXT NULL,
  `Stalls` LONGTEXT NULL,
  `Staging` LONGTEXT NULL,
  `HealthSafety` LONGTEXT NULL,
  `Route` LONGTEXT NULL,
  `Guidelines` LONGTEXT NULL,
  `OrganizationPosition` LONGTEXT NULL,
  `ParkingArea` LONGTEXT NULL,
  `AuthorisedSignature` LONGTEXT NULL,
  `CoverLetter` LONGTEXT NULL,
  `EventPlan` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `LetterFlag` INT NOT NULL DEFAULT 0,
  `LetterGeneratedDate` DATETIME NULL,
  `TransactionNo` LONGTEXT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_verify_customers` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventId` INT NOT NULL DEFAULT 0,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `CustomerId` INT NOT NULL DEFAULT 0,
  `Flag` INT NOT NULL DEFAULT 0,
  `CustomerEmail` LONGTEXT NULL,
  `Reason` LONGTEXT NULL,
  `Comments` LONGTEXT NULL,
  `VerifiedBy` LONGTEXT NULL,
  `VerifiedAt` DATETIME NULL,
  `NocCopy` LONGTEXT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_customer_details` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `CustomerId` INT NOT NULL DEFAULT 0,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `DepartmentFlag` INT NOT NULL DEFAULT 0,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_events` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventCategory` LONGTEXT NULL,
  `AdditionalDetails` LONGTEXT NULL,
  `EventPlaceDetails` LONGTEXT NULL,
  `StartBookingDate` DATETIME NULL,
  `EndBookingDate` DATETIME NULL,
  `StartBookingTime` TIME NULL,
  `EndBookingTime` TIME NULL,
  `CreatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_event_lists` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventName` LONGTEXT NULL,
  `EventImage` LONGTEXT NULL,
  `EventDescription` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedBy` LONGTEXT NULL,
  `UpdatedBy` LONGTEXT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_event_lists_details` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventId` INT NOT NULL DEFAULT 0,
  `Place` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `EventSettingsDetails` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventId` INT NOT NULL DEFAULT 0,
  `Place` LONGTEXT NULL,
  `EventListDetails_Id` INT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_place` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `Place` LONGTEXT NULL,
  `Image` LONGTEXT NULL,
  `Description` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedBy` LONGTEXT NULL,
  `UpdatedBy` LONGTEXT NULL,
  `Capacity` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_department_details` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `DepartmentName` LONGTEXT NULL,
  `AuthorityName` LONGTEXT NULL,
  `EmailId` LONGTEXT NULL,
  `MobileNo` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedBy` LONGTEXT NULL,
  `UpdatedBy` LONGTEXT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
ALTER TABLE `dallefen_department_details` MODIFY `MobileNo` LONGTEXT NULL;

CREATE TABLE IF NOT EXISTS `dallefen_settings` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `EventId` INT NOT NULL DEFAULT 0,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `Department` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedBy` LONGTEXT NULL,
  `UpdatedBy` LONGTEXT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_department_lists_details` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `Department` LONGTEXT NULL,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `CreatedAt` DATETIME NULL,
  `Customer_Id` INT NULL,
  `Settings_Id` INT NULL,
  `Meeting_Id` INT NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_news` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `News` LONGTEXT NULL,
  `CreatedBy` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_meeting` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `CustomerId` INT NOT NULL DEFAULT 0,
  `MeetingDate` DATETIME NOT NULL,
  `StartTime` TIME NOT NULL,
  `EndTime` TIME NOT NULL,
  `Place` LONGTEXT NULL,
  `PurposeOfMeeting` LONGTEXT NULL,
  `CreatedAt` DATETIME NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_meeting_details` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `MeetingId` INT NOT NULL DEFAULT 0,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS `dallefen_users` (
  `Id` INT NOT NULL AUTO_INCREMENT,
  `FirstName` LONGTEXT NULL,
  `Role` LONGTEXT NULL,
  `CustomerId` INT NOT NULL DEFAULT 0,
  `DepartmentId` INT NOT NULL DEFAULT 0,
  `MobileNumber` LONGTEXT NULL,
  `EmailID` LONGTEXT NULL,
  `UserName` LONGTEXT NULL,
  `Address` LONGTEXT NULL,
  `Password` LONGTEXT NULL,
  `PasswordHash` LONGTEXT NULL,
  `Flag` INT NOT NULL DEFAULT 0,
  `CreatedAt` DATETIME NULL,
  `UpdatedAt` DATETIME NULL,
  PRIMARY KEY (`Id`)
) DEFAULT CHARSET=utf8mb4;
