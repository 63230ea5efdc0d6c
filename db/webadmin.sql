-- WEBADMIN on PostgreSQL (SQL Server in production): tables, stp_UpdatePasswordSettings and sample users.
-- Every sample user logs in with Pass@123; the SSO stand-in holds its own password for SSO01 and SSO02.
CREATE TABLE SECRET_QUESTION (nSecretQuestCode int PRIMARY KEY, sSecretQuestion text);

CREATE TABLE USER_MASTER (sUserId text PRIMARY KEY, sGroupId text, sProduct text, bOdin boolean, sUserCode text,
    SAFName text, SALName text, SAPAN text, sEmail bytea, sMobile bytea, sAddress1 text, sAddress2 text, sPIN text, sCity text,
    sFax text, sFaxOff text, sPassword text, nSecretQuestCode int, sSecretAnswer text);

CREATE TABLE USER_SESSION (sUserId text, sGroupId text, nType int, sSessionId text, PRIMARY KEY (sUserId, sGroupId, nType));

CREATE TABLE SSO_USER (sUserId text, sGroupId text, bSSOEnabled boolean, sAPPId text, sInstanceId text, PRIMARY KEY (sUserId, sGroupId));

-- with flag 'Y' the password is checked here (1: mismatch, nothing stored); with 'N' chk-core or SSO checked it already
CREATE FUNCTION stp_UpdatePasswordSettings(p_UserId text, p_Password text, p_QuestCode int, p_Answer text, p_Flag text, p_GroupId text) RETURNS int AS $$
BEGIN
    IF p_Flag = 'Y' AND NOT EXISTS (SELECT 1 FROM USER_MASTER WHERE sUserId = p_UserId AND sGroupId = p_GroupId AND sPassword = p_Password) THEN
        RETURN 1;
    END IF;
    UPDATE USER_MASTER SET nSecretQuestCode = p_QuestCode, sSecretAnswer = p_Answer WHERE sUserId = p_UserId AND sGroupId = p_GroupId;
    RETURN 0;
END $$ LANGUAGE plpgsql;

INSERT INTO SECRET_QUESTION VALUES (1, 'What is your favourite colour?'), (2, 'What was the name of your first school?'), (3, 'In which city were you born?');

INSERT INTO USER_MASTER (sUserId, sGroupId, sProduct, bOdin, sUserCode, SAFName, SALName, SAPAN, sEmail, sAddress1, sPIN, sCity, sPassword)
SELECT *, '12 Market Road', '600001', 'Chennai', encode(sha256('Pass@123'), 'base64') FROM (VALUES
('NET01', 'G1', 'NETNET', false, NULL, 'Asha', 'Rao', 'ABCPR1234A', '\x1f8b0800000000000203cb4b2d31307448cec94ccd2bd12b492d2e010068b39ad311000000'::bytea),
('DIET01', 'G1', 'DIET', false, NULL, 'Dev', 'Iyer', 'ABCPI2345B', '\x1f8b08000000000002034bc94c2d31307448cec94ccd2bd12b492d2e010085ee9fb112000000'),
('SAVE01', 'G1', 'NETNET', false, NULL, 'Sara', 'Vel', 'ABCPV3456C', '\x1f8b08000000000002032b4e2c4b35307448cec94ccd2bd12b492d2e0100ac3974aa12000000'),
('LOGIN01', 'G1', 'NETNET', false, NULL, 'Lal', 'Gin', 'ABCPG4567D', '\x1f8b0800000000000203cbc94fcfcc33307448cec94ccd2bd12b492d2e010095d875bf13000000'),
('ODIN01', 'G2', 'NETNET', true, 'OC101', 'Om', 'Din', 'ABCPD5678E', '\x1f8b0800000000000203cb4fc9cc33307448cec94ccd2bd12b492d2e0100680fb9da12000000'),
('ODIN02', 'G2', 'NETNET', true, 'OC102', 'Oli', 'Das', 'ABCPD6789F', '\x1f8b0800000000000203cb4fc9cc33307248cec94ccd2bd12b492d2e0100a663736712000000'),
('SSO01', 'G3', 'NETNET', false, NULL, 'Sam', 'Sen', 'ABCPS7890G', '\x1f8b08000000000002032b2ece37307448cec94ccd2bd12b492d2e0100cce755f911000000'),
('SSO02', 'G3', 'NETNET', false, NULL, 'Sia', 'Sur', 'ABCPS8901H', '\x1f8b08000000000002032b2ece37307248cec94ccd2bd12b492d2e0100028b9f4411000000')) AS u;

UPDATE USER_MASTER SET nSecretQuestCode = 1, sSecretAnswer = encode(sha256('Blue'), 'base64') WHERE sUserId = 'DIET01';

INSERT INTO SSO_USER VALUES ('SSO01', 'G3', true, 'WEB', 'INST1'), ('SSO02', 'G3', true, 'WEB', 'INST1');
