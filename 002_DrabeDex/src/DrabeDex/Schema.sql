-- The scale's transactions, stored by EPELSA's TransactionService.
CREATE TABLE ScaleTransaction (
    IdTransaction BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdItem INT NOT NULL,
    IdSeller INT NOT NULL,
    Date DATETIME NOT NULL,
    Price DECIMAL(18,3) NOT NULL,
    Units DECIMAL(18,3) NOT NULL,
    Weight DECIMAL(18,3) NOT NULL,
    Tare DECIMAL(18,3) NOT NULL,
    Import DECIMAL(18,3) NOT NULL,
    IsReturn BIT NOT NULL
);
