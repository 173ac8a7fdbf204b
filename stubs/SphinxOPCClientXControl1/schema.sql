-- The access-control system's database: the tables the driver reads, and the personnel and
-- operator tables of the client stand-in. Times are text, as 'YYYY-MM-DD HH:MM:SS[.fffffff]'.
CREATE TABLE Access_Dpues (
    LineID INTEGER NOT NULL,
    DPUID INTEGER NOT NULL,
    DoorCount INTEGER NOT NULL,
    DpuType INTEGER NOT NULL,
    Model TEXT NOT NULL,
    Version TEXT NOT NULL,
    DPUName TEXT NOT NULL,
    Connected BOOLEAN NOT NULL,
    PRIMARY KEY (LineID, DPUID)
);

-- DotType: 1 door, 2 input, 3 output, 4 other. DotST: the dot's state.
CREATE TABLE Access_Dots (
    LineID INTEGER NOT NULL,
    DPUID INTEGER NOT NULL,
    DotID INTEGER NOT NULL,
    DotName TEXT NOT NULL,
    DotType INTEGER NOT NULL,
    DotST INTEGER NOT NULL,
    PRIMARY KEY (LineID, DPUID, DotID)
);

-- The event history: hardware, card and anti-pass-back (area) events.
CREATE TABLE Access_TransEvent (
    AutoID INTEGER PRIMARY KEY,
    EVTime DATETIME NOT NULL,
    LineID INTEGER NOT NULL,
    DPUID INTEGER NOT NULL,
    DotID INTEGER NOT NULL,
    EVCode INTEGER NOT NULL
);

CREATE TABLE Access_TransCard (
    AutoID INTEGER PRIMARY KEY,
    EVTime DATETIME NOT NULL,
    LineID INTEGER NOT NULL,
    DPUID INTEGER NOT NULL,
    DotID INTEGER NOT NULL,
    EVCode INTEGER NOT NULL,
    CardNO TEXT NOT NULL,
    PersonnelID INTEGER NOT NULL
);

CREATE TABLE Access_TransArea (
    AutoID INTEGER PRIMARY KEY,
    EVTime DATETIME NOT NULL,
    LineID INTEGER NOT NULL,
    DPUID INTEGER NOT NULL,
    DotID INTEGER NOT NULL,
    EVCode INTEGER NOT NULL,
    CardNO TEXT NOT NULL,
    PersonnelID INTEGER NOT NULL
);

CREATE TABLE Access_Personnel (
    PersonnelID INTEGER PRIMARY KEY,
    LastName TEXT NOT NULL,
    FirstName TEXT NOT NULL,
    PersonnelCode TEXT NOT NULL,
    CardNO INTEGER NOT NULL UNIQUE
);

CREATE TABLE Access_Operator (
    OperatorName TEXT PRIMARY KEY,
    Password TEXT NOT NULL
);
