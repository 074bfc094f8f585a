-- Schema of the dictionary database read by DictionaryDatabase and ValidationFunctions.
CREATE TABLE DictionaryList (
   ID int NOT NULL PRIMARY KEY,
   Name nvarchar(100) NOT NULL
);

CREATE TABLE Dictionary (
   ID int NOT NULL PRIMARY KEY,
   ID_dict int NOT NULL REFERENCES DictionaryList (ID),
   Value nvarchar(255) NOT NULL,
   Original bit NOT NULL DEFAULT 0,
   Occurrences int NOT NULL DEFAULT 0
);

CREATE TABLE OmrJapanDictionary (
   FieldName nvarchar(100) NOT NULL,
   Kod nvarchar(10) NOT NULL
);

CREATE TABLE s_dict_Jmena (
   ID int NOT NULL PRIMARY KEY,
   Jmeno nvarchar(100) NOT NULL,
   Source_Count int NOT NULL DEFAULT 0,
   CALLAREL_Count int NOT NULL DEFAULT 0
);

CREATE TABLE s_dict_Prijmeni (
   ID int NOT NULL PRIMARY KEY,
   Prijmeni nvarchar(100) NOT NULL,
   Source_Count int NOT NULL DEFAULT 0,
   CALLAREL_Count int NOT NULL DEFAULT 0
);
