-- Valvabex Portal database for PostgreSQL. The portal ran on SQL Server, whose scripts are not
-- in the sources; these are the tables that the repositories read and write. The script can be
-- run again on an existing database.
CREATE TABLE IF NOT EXISTS SchemaChanges (
    SchemaChangeID serial PRIMARY KEY,
    PortalVersion integer NOT NULL,
    PortalRevision integer NOT NULL,
    ScriptName varchar(255) NOT NULL,
    DateApplied timestamp NOT NULL DEFAULT now()
);
INSERT INTO SchemaChanges (PortalVersion, PortalRevision, ScriptName)
SELECT 1, 0, 'ValvabexPortal.sql' WHERE NOT EXISTS (SELECT 1 FROM SchemaChanges);

CREATE TABLE IF NOT EXISTS Assays (
    AssayID uuid PRIMARY KEY,
    Name varchar(255) NOT NULL UNIQUE,
    Analyte varchar(255),
    Units varchar(255),
    Targets text[] NOT NULL
);

CREATE TABLE IF NOT EXISTS ConcentrationDataSets (
    ConcentrationDataSetID uuid PRIMARY KEY,
    AssayID uuid NOT NULL REFERENCES Assays,
    ImportDate timestamp NOT NULL
);

CREATE TABLE IF NOT EXISTS SampleConcentrations (
    SampleConcentrationID uuid PRIMARY KEY,
    ConcentrationDataSetID uuid NOT NULL REFERENCES ConcentrationDataSets ON DELETE CASCADE,
    SampleID varchar(255) NOT NULL,
    IsDeactivated boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS Concentrations (
    SampleConcentrationID uuid NOT NULL REFERENCES SampleConcentrations ON DELETE CASCADE,
    Target varchar(255) NOT NULL,
    Value double precision,
    PRIMARY KEY (SampleConcentrationID, Target)
);

CREATE TABLE IF NOT EXISTS Runs (
    RunID uuid PRIMARY KEY,
    RunType integer NOT NULL,
    RunState integer NOT NULL,
    ProcessingMethodName varchar(255),
    InstrumentSerialNumber varchar(255),
    UserName varchar(255),
    VariantName varchar(255),
    StartTime timestamp,
    EndTime timestamp
);

CREATE TABLE IF NOT EXISTS VariantVariables (
    RunID uuid NOT NULL REFERENCES Runs ON DELETE CASCADE,
    Name varchar(255) NOT NULL,
    Value varchar(255),
    PRIMARY KEY (RunID, Name)
);

CREATE TABLE IF NOT EXISTS TipTypeCounts (
    RunID uuid NOT NULL REFERENCES Runs ON DELETE CASCADE,
    TipType varchar(255) NOT NULL,
    Count integer NOT NULL,
    PRIMARY KEY (RunID, TipType)
);

CREATE TABLE IF NOT EXISTS SampleRecords (
    SampleRecordID uuid PRIMARY KEY,
    RunID uuid NOT NULL REFERENCES Runs ON DELETE CASCADE,
    SampleID varchar(255),
    KitCatalogNumber varchar(255),
    KitLotNumber varchar(255),
    KitExpirationDate timestamp,
    InputSampleIndex integer,
    InputSampleBarcode varchar(255),
    InputLabwareBarcode varchar(255),
    OutputSampleIndex integer,
    OutputSampleBarcode varchar(255),
    OutputLabwareBarcode varchar(255)
);
