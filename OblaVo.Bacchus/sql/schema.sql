-- Audit log database (MariaDB): the entries table, the view the audit log viewer reads and the
-- procedures that DBAuditLog calls. BeginEntry reserves a row, CommitEntry fills it in and marks it
-- committed, RollbackEntry deletes it; the view shows committed entries only.

CREATE TABLE LogEntries (
  ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Committed TINYINT NOT NULL DEFAULT 0,
  ModuleID INT NOT NULL DEFAULT 0,
  RecordFriendlyName VARCHAR(255) NOT NULL DEFAULT '',
  RecordID INT NOT NULL DEFAULT 0,
  SessionID CHAR(36) NOT NULL DEFAULT '00000000-0000-0000-0000-000000000000',
  UserID INT NOT NULL DEFAULT 0,
  UserName VARCHAR(255) NOT NULL DEFAULT '',
  NameOfUser VARCHAR(255) NOT NULL DEFAULT '',
  Date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ActionType INT NOT NULL DEFAULT 0,
  ClassType SMALLINT NOT NULL DEFAULT 0,
  ActionSubTypes INT NOT NULL DEFAULT 0,
  IPAddress VARCHAR(64) NOT NULL DEFAULT '',
  Details TEXT NULL
);

CREATE VIEW ROAuditLogEntry AS
  SELECT ID, ModuleID, RecordFriendlyName AS Identifier, RecordID, SessionID, UserID, UserName,
         NameOfUser, Date, ActionType, ClassType, ActionSubTypes, IPAddress, Details
  FROM LogEntries
  WHERE Committed = 1;

DELIMITER //

-- Reserves an entry and returns its ID as an INT column.
CREATE PROCEDURE AddNewLogEntry()
BEGIN
  DECLARE NewID INT;
  INSERT INTO LogEntries (Committed) VALUES (0);
  SET NewID = LAST_INSERT_ID();
  SELECT NewID AS ID;
END //

-- The parameters hide the columns of the same name, so the columns are qualified with the table.
CREATE PROCEDURE CommitLogEntry(IN ID INT, IN ModuleID INT, IN RecordFriendlyName VARCHAR(255),
  IN RecordID INT, IN SessionID CHAR(36), IN UserID INT, IN UserName VARCHAR(255),
  IN NameOfUser VARCHAR(255), IN ActionType INT, IN ActionSubTypes INT, IN Details TEXT,
  IN ClassType SMALLINT, IN IPAddress VARCHAR(64))
BEGIN
  UPDATE LogEntries SET
    LogEntries.Committed = 1,
    LogEntries.ModuleID = ModuleID,
    LogEntries.RecordFriendlyName = RecordFriendlyName,
    LogEntries.RecordID = RecordID,
    LogEntries.SessionID = SessionID,
    LogEntries.UserID = UserID,
    LogEntries.UserName = UserName,
    LogEntries.NameOfUser = NameOfUser,
    LogEntries.Date = NOW(),
    LogEntries.ActionType = ActionType,
    LogEntries.ActionSubTypes = ActionSubTypes,
    LogEntries.Details = Details,
    LogEntries.ClassType = ClassType,
    LogEntries.IPAddress = IPAddress
  WHERE LogEntries.ID = ID;
END //

CREATE PROCEDURE RollbackLogEntry(IN ID INT)
BEGIN
  DELETE FROM LogEntries WHERE LogEntries.ID = ID;
END //

DELIMITER ;
