-- Tables of DrabeDex's DocumentService: the documents (sales tickets and labels), their lines, and each
-- seller's open document.
CREATE TABLE Document (
    IdDocument INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdSeller INT NOT NULL,
    SellerName NVARCHAR(50) NULL,
    Serie NVARCHAR(8) NULL,
    Number INT NOT NULL,
    Total MONEY NOT NULL,
    Date DATETIME NOT NULL,
    IsClosed BIT NOT NULL
);

CREATE TABLE DocumentLine (
    IdDocumentLine INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    IdDocument INT NOT NULL,
    IdItem INT NOT NULL,
    Description NVARCHAR(100) NULL,
    Units DECIMAL(18,3) NOT NULL,
    Price DECIMAL(18,3) NOT NULL,
    Import DECIMAL(18,3) NOT NULL,
    IsWeight BIT NOT NULL,
    Terminal NVARCHAR(50) NULL,
    IdTransaction BIGINT NOT NULL
);

CREATE TABLE ActiveDocument (
    IdSeller INT NOT NULL PRIMARY KEY,
    IdDocument INT NOT NULL
);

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
