CREATE TABLE Empresa (
    IdEmpresa INT IDENTITY(1,1) PRIMARY KEY,
    Nombre NVARCHAR(100) NOT NULL,
    Cif NVARCHAR(20) NOT NULL
);

CREATE TABLE Terminal (
    IdTerminal INT IDENTITY(1,1) PRIMARY KEY,
    Nombre NVARCHAR(50) NOT NULL
);

CREATE TABLE Usuario (
    IdUsuario INT IDENTITY(1,1) PRIMARY KEY,
    Nombre NVARCHAR(50) NOT NULL,
    Password NVARCHAR(50) NOT NULL
);

CREATE TABLE Licencia (
    Clave NVARCHAR(100) NOT NULL
);

-- Attendance: a clock-in opens a row, the same user's next clock-out closes it.
CREATE TABLE ControlPresencia (
    IdControlPresencia INT IDENTITY(1,1) PRIMARY KEY,
    Usuario NVARCHAR(50) NOT NULL,
    Entrada DATETIME NOT NULL,
    Salida DATETIME NULL
);

-- The closed documents a sales terminal has already sent to the back-office.
CREATE TABLE DocumentoReplicado (
    IdDocument INT NOT NULL PRIMARY KEY
);
