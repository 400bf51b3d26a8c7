CREATE TABLE "User" (
    "UserID" INTEGER NOT NULL PRIMARY KEY,
    "Username" TEXT,
    "Email" TEXT,
    "LastDataModifiedDate" DATETIME NOT NULL
);
CREATE TABLE "DeviceType" (
    "ID" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT
);
CREATE TABLE "PatternSet" (
    "ID" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "DateCreated" DATETIME NOT NULL,
    "Public" BIT NOT NULL,
    "Owner_UserID" INTEGER NOT NULL REFERENCES "User" ("UserID")
);
CREATE TABLE "File" (
    "ID" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "URL" TEXT,
    "Width" INTEGER NOT NULL,
    "Height" INTEGER NOT NULL,
    "Size" INTEGER NOT NULL,
    "Public" BIT NOT NULL,
    "PatternSet_ID" INTEGER REFERENCES "PatternSet" ("ID")
);
CREATE TABLE "Device" (
    "ID" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "Serial" TEXT,
    "ManufactureDate" DATETIME NOT NULL,
    "PurchaseDate" DATETIME NOT NULL,
    "Owner_UserID" INTEGER REFERENCES "User" ("UserID"),
    "Type_ID" INTEGER REFERENCES "DeviceType" ("ID")
);
CREATE TABLE "ConnectedDevice" (
    "ID" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
    "Name" TEXT,
    "Address" TEXT,
    "Pin" TEXT,
    "Device_ID" INTEGER REFERENCES "Device" ("ID"),
    "PatternSet_ID" INTEGER REFERENCES "PatternSet" ("ID"),
    "User_UserID" INTEGER REFERENCES "User" ("UserID")
);
CREATE TABLE "UserPatternSet" (
    "UserID" INTEGER NOT NULL REFERENCES "User" ("UserID"),
    "PatternSetID" INTEGER NOT NULL REFERENCES "PatternSet" ("ID"),
    PRIMARY KEY ("UserID", "PatternSetID")
);
