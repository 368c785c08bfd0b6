-- The gam tables as they stand before the upgrade; the file is attached as schema gam.
CREATE TABLE Session (
	RepId INT NOT NULL,
	SesToken CHAR(120) NOT NULL,
	PRIMARY KEY (RepId, SesToken)
);
CREATE TABLE SessionHistory (
	RepId INT NOT NULL,
	SesHisToken CHAR(120) NOT NULL,
	PRIMARY KEY (RepId, SesHisToken)
);
CREATE TABLE AppPermission (
	RepId INT NOT NULL,
	AppId BIGINT NOT NULL,
	AppPrmGUID NVARCHAR(40) NOT NULL,
	AppPrmName NVARCHAR(254),
	PRIMARY KEY (RepId, AppId, AppPrmGUID)
);
CREATE TABLE RoleAppPrm (
	RepId INT NOT NULL,
	RoleId BIGINT NOT NULL,
	AppId BIGINT NOT NULL,
	AppPrmGUID NVARCHAR(40) NOT NULL,
	RoleAppPrmToken NVARCHAR(254) NOT NULL,
	AppPrmName NVARCHAR(254),
	PRIMARY KEY (RepId, RoleId, AppId, AppPrmGUID, RoleAppPrmToken)
);
