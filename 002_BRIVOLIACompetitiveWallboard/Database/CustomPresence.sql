-- BRIVOLIA Custom Presence Status: the database of the custom-presence product, as far as the wallboard reads it.
--
-- The wallboard finds it by name (DataAccess.CheckDatabaseExists looks in sys.databases for a name containing
-- 'BRIVOLIA Custom Presence Status' on the server of its own connection) and then reads, over the same login:
--   select a.CustomStatus, DxColor from [CustomStatus] a RIGHT JOIN Agent ON Agent.CustomStatus = a.CustomStatus
--   [WHERE [Extension] = @Extension]                              (DataAccess.GetCustomStatus, UpdateAgentCustomStatus)
-- DxColor and Extension are unqualified there, so DxColor may only be a column of CustomStatus and Extension only
-- a column of Agent. DxColor is copied into the wallboard's Agent.CustomColor, so it is a CSS colour ('#rrggbb').
--
-- The database name is fixed by that lookup, so this script creates it (when missing) and switches to it.
-- It can be run again. Batches are separated by GO lines.

IF DB_ID(N'BRIVOLIA Custom Presence Status') IS NULL
    CREATE DATABASE [BRIVOLIA Custom Presence Status];
GO

USE [BRIVOLIA Custom Presence Status];
GO

-- The custom statuses and their colours.
IF OBJECT_ID(N'dbo.CustomStatus', N'U') IS NULL
CREATE TABLE dbo.CustomStatus
(
    CustomStatus NVARCHAR(100) NOT NULL CONSTRAINT PK_CustomStatus PRIMARY KEY,
    DxColor      NVARCHAR(50)  NULL
);
GO

-- The custom status each extension has set.
IF OBJECT_ID(N'dbo.Agent', N'U') IS NULL
CREATE TABLE dbo.Agent
(
    Extension    NVARCHAR(50)  NOT NULL CONSTRAINT PK_Agent PRIMARY KEY,
    CustomStatus NVARCHAR(100) NULL
);
GO

IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Available')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Available', N'#00FF00');
IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Away')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Away', N'#FFFF00');
IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Do Not Disturb')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Do Not Disturb', N'#953734');
IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Lunch')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Lunch', N'#FFA500');
IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Meeting')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Meeting', N'#1E90FF');
IF NOT EXISTS (SELECT 1 FROM dbo.CustomStatus WHERE CustomStatus = N'Training')
    INSERT INTO dbo.CustomStatus (CustomStatus, DxColor) VALUES (N'Training', N'#8A2BE2');
GO
