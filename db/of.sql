-- OF: the scrip prices that the holding summary refreshes from.
DROP DATABASE IF EXISTS OFDB;
CREATE DATABASE OFDB;
USE OFDB;

CREATE TABLE tbl_ScripMaster (
    nMarketSegmentId INT NOT NULL,
    nToken INT NOT NULL,
    sSymbol VARCHAR(50) NOT NULL,
    nLastTradedPrice DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (nMarketSegmentId, nToken)
);

DELIMITER //
-- Returns the price of each scrip that the ScripDetails/Sequence elements of p_Xml list.
CREATE PROCEDURE stp_PMSGetScripDetails(p_Xml TEXT)
BEGIN
    DECLARE sSegmentIds TEXT DEFAULT ExtractValue(p_Xml, '/ScripDetails/Sequence/@SegmentId');
    DECLARE sTokens TEXT DEFAULT ExtractValue(p_Xml, '/ScripDetails/Sequence/@Token');
    DECLARE nCount INT DEFAULT ExtractValue(p_Xml, 'count(/ScripDetails/Sequence)');
    WITH RECURSIVE seq(i) AS (SELECT 1 FROM DUAL WHERE nCount > 0 UNION ALL SELECT i + 1 FROM seq WHERE i < nCount)
    SELECT s.nMarketSegmentId, s.nToken, s.nLastTradedPrice
    FROM seq
    JOIN tbl_ScripMaster s
      ON s.nMarketSegmentId = SUBSTRING_INDEX(SUBSTRING_INDEX(sSegmentIds, ' ', i), ' ', -1)
     AND s.nToken = SUBSTRING_INDEX(SUBSTRING_INDEX(sTokens, ' ', i), ' ', -1);
END //
DELIMITER ;

INSERT INTO tbl_ScripMaster VALUES
    (1, 101, 'ABC', 110), (1, 102, 'DEF', 220), (1, 103, 'GHI', 55),
    (1, 104, 'JKL', 40), (1, 105, 'MNO', 12.5), (1, 106, 'PQR', 300);

CREATE USER IF NOT EXISTS pms@localhost IDENTIFIED BY 'pms';
GRANT ALL ON OFDB.* TO pms@localhost;
