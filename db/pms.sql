-- PMS: the portfolios, their transactions and the holding summary.
DROP DATABASE IF EXISTS PMSDB;
CREATE DATABASE PMSDB;
USE PMSDB;

CREATE TABLE tbl_PMSPortfolio (
    nPortfolioId INT AUTO_INCREMENT PRIMARY KEY,
    nUserId INT NOT NULL,
    sPortfolioName VARCHAR(50) NOT NULL
);

CREATE TABLE tbl_PMSScripMaster (
    nMarketSegmentId INT NOT NULL,
    nToken INT NOT NULL,
    sScripName VARCHAR(50) NOT NULL,
    nLTP DECIMAL(18,2) NOT NULL,
    PRIMARY KEY (nMarketSegmentId, nToken)
);

CREATE TABLE tbl_PMSTransaction (
    nTransactionId INT AUTO_INCREMENT PRIMARY KEY,
    nPortfolioId INT NOT NULL,
    nMarketSegmentId INT NOT NULL,
    nToken INT NOT NULL,
    cBuySell CHAR(1) NOT NULL, -- B buy, S sell
    nQuantity INT NOT NULL,
    nPrice DECIMAL(18,2) NOT NULL
);

-- The last traded prices that the holding summary bulk copies in, before stp_PMSUpdateScripDetails.
CREATE TABLE tbl_PMSDumpMasterScrip (
    nMarketSegmentId INT NOT NULL,
    nToken INT NOT NULL,
    nLTP DECIMAL(18,2) NOT NULL
);

DELIMITER //
-- Result 1: the user's portfolios. Result 2: the scrips of the user's transactions.
CREATE PROCEDURE stp_PMSGetPortfolioDetails(p_UserId INT)
BEGIN
    SELECT nPortfolioId, sPortfolioName FROM tbl_PMSPortfolio WHERE nUserId = p_UserId;
    SELECT DISTINCT t.nMarketSegmentId, t.nToken
    FROM tbl_PMSTransaction t JOIN tbl_PMSPortfolio p ON p.nPortfolioId = t.nPortfolioId
    WHERE p.nUserId = p_UserId;
END //

CREATE PROCEDURE stp_PMSUpdateScripDetails()
BEGIN
    UPDATE tbl_PMSScripMaster m JOIN tbl_PMSDumpMasterScrip d USING (nMarketSegmentId, nToken)
    SET m.nLTP = d.nLTP;
    DELETE FROM tbl_PMSDumpMasterScrip;
END //

-- A row per portfolio and scrip of the user. The average price is the bought value over the bought
-- quantity; realised gain is on the sold quantity at that average. nSoldCost and nBuyValue, the bases
-- of the realised and total return percents, let the page's footer weigh each holding by its base.
CREATE PROCEDURE stp_PMSGetHoldingSummary(p_UserId INT)
BEGIN
    SELECT sPortfolioName, sScripName, nQty, nAvgPrice, nTotalCost, nLTP, nCurrentCost,
           nRealisedGainValue, IF(nSoldCost = 0, 0, nRealisedGainValue * 100 / nSoldCost) nRealisedGainPercent,
           nCurrentCost - nTotalCost nUnRealisedGainValue,
           IF(nTotalCost = 0, 0, (nCurrentCost - nTotalCost) * 100 / nTotalCost) nUnRealisedGainPercent,
           nRealisedGainValue + nCurrentCost - nTotalCost nTotalReturnValue,
           IF(nBuyValue = 0, 0, (nRealisedGainValue + nCurrentCost - nTotalCost) * 100 / nBuyValue) nTotalReturnPercent,
           nSoldCost, nBuyValue
    FROM (SELECT sPortfolioName, sScripName, nQty, nAvgPrice, nBuyValue, nLTP,
                 nQty * nAvgPrice nTotalCost, nQty * nLTP nCurrentCost, nSellQty * nAvgPrice nSoldCost,
                 nSellValue - nSellQty * nAvgPrice nRealisedGainValue
          FROM (SELECT p.sPortfolioName, m.sScripName, m.nLTP,
                       SUM(IF(t.cBuySell = 'B', t.nQuantity, -t.nQuantity)) nQty,
                       SUM(IF(t.cBuySell = 'S', t.nQuantity, 0)) nSellQty,
                       SUM(IF(t.cBuySell = 'B', t.nQuantity * t.nPrice, 0)) nBuyValue,
                       SUM(IF(t.cBuySell = 'S', t.nQuantity * t.nPrice, 0)) nSellValue,
                       SUM(IF(t.cBuySell = 'B', t.nQuantity * t.nPrice, 0)) / SUM(IF(t.cBuySell = 'B', t.nQuantity, 0)) nAvgPrice
                FROM tbl_PMSTransaction t
                JOIN tbl_PMSPortfolio p ON p.nPortfolioId = t.nPortfolioId
                JOIN tbl_PMSScripMaster m ON m.nMarketSegmentId = t.nMarketSegmentId AND m.nToken = t.nToken
                WHERE p.nUserId = p_UserId
                GROUP BY p.nPortfolioId, p.sPortfolioName, m.nMarketSegmentId, m.nToken, m.sScripName, m.nLTP) h) g
    ORDER BY sPortfolioName, sScripName;
END //

-- Saves one buy (B) or sell (S) of the scrip named p_ScripName; fails, saving nothing, when the
-- scrip master does not hold that name.
CREATE PROCEDURE stp_PMSAddTransaction(p_PortfolioId INT, p_ScripName VARCHAR(50), p_BuySell CHAR(1), p_Quantity INT, p_Price DECIMAL(18,2))
BEGIN
    INSERT INTO tbl_PMSTransaction (nPortfolioId, nMarketSegmentId, nToken, cBuySell, nQuantity, nPrice)
    SELECT p_PortfolioId, nMarketSegmentId, nToken, p_BuySell, p_Quantity, p_Price
    FROM tbl_PMSScripMaster WHERE sScripName = p_ScripName;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The scrip master holds no such scrip.';
    END IF;
END //
DELIMITER ;

-- Sample data: prices here are stale until a refresh copies OF's in.
INSERT INTO tbl_PMSScripMaster VALUES
    (1, 101, 'ABC', 100), (1, 102, 'DEF', 200), (1, 103, 'GHI', 50),
    (1, 104, 'JKL', 45), (1, 105, 'MNO', 10), (1, 106, 'PQR', 290);
INSERT INTO tbl_PMSPortfolio VALUES (1, 1, 'Growth'), (2, 1, 'Income'), (3, 2, 'Starter');
INSERT INTO tbl_PMSTransaction (nPortfolioId, nMarketSegmentId, nToken, cBuySell, nQuantity, nPrice) VALUES
    (1, 1, 101, 'B', 10, 100), (1, 1, 101, 'S', 4, 120), (1, 1, 102, 'B', 5, 200),
    (1, 1, 103, 'B', 20, 50), (2, 1, 104, 'B', 10, 50), (2, 1, 105, 'B', 100, 10);

CREATE USER IF NOT EXISTS pms@localhost IDENTIFIED BY 'pms';
GRANT ALL ON PMSDB.* TO pms@localhost;
