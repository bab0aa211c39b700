-- The tables that EventLogger, DataAcquisitionLogger and DataAcquisitionDetailLogger write into,
-- as LoggerConfigurator.GenerateColumnOptions describes them. The sinks do not create them: run
-- this script once against the log database.

CREATE TABLE [dbo].[eventLog] (
    [id] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [message] NVARCHAR(MAX) NOT NULL,
    [messageTemplate] NVARCHAR(MAX) NULL,
    [exception] NVARCHAR(MAX) NULL,
    [level] TINYINT NOT NULL,
    [timeStamp] DATETIME NOT NULL,
    [properties] NVARCHAR(MAX) NULL,
    [actionId] INT NOT NULL,
    [statusId] INT NOT NULL,
    [categoryId] INT NOT NULL,
    [userId] INT NOT NULL
);

CREATE TABLE [dbo].[dataAcquisition] (
    [operationID] UNIQUEIDENTIFIER NOT NULL,
    [renderProcessType] TINYINT NULL,
    [renderProcessSource] TINYINT NULL,
    [renderProcessInitiatorName] NVARCHAR(100) NULL,
    [renderProcessInitiatorID] INT NULL,
    [renderProcessID] NVARCHAR(100) NULL,
    [context] TINYINT NULL,
    [customerID] INT NULL,
    [interfaceID] INT NULL,
    [serviceID] NVARCHAR(50) NULL,
    [rootChannelID] BIGINT NULL,
    [parentChannelID] BIGINT NULL,
    [channelID] BIGINT NULL,
    [clipID] BIGINT NULL,
    [totalDuration] INT NULL,
    [fetchRetries] INT NULL,
    [requestMethod] VARCHAR(50) NULL,
    [requestProtocol] VARCHAR(10) NULL,
    [requestHost] NVARCHAR(200) NULL,
    [requestUrl] NVARCHAR(1024) NULL,
    [requestPort] INT NULL,
    [requestContentLength] BIGINT NULL,
    [requestContentType] VARCHAR(50) NULL,
    [requestContent] NVARCHAR(MAX) NULL,
    [requestContentXml] NVARCHAR(MAX) NULL,
    [operationStart] DATETIME NULL,
    [operationEnd] DATETIME NULL
);

CREATE TABLE [dbo].[dataAcquisitionDetail] (
    [id] BIGINT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [parentID] UNIQUEIDENTIFIER NOT NULL,
    [retryNr] INT NULL,
    [localIP] VARCHAR(20) NULL,
    [requestDuration] INT NULL,
    [responseDuration] INT NULL,
    [responseStatusCode] INT NULL,
    [responseContent] NVARCHAR(MAX) NULL,
    [responseContentXml] NVARCHAR(MAX) NULL,
    [responseContentLength] BIGINT NULL,
    [exceptionType] VARCHAR(MAX) NULL,
    [exceptionMessage] VARCHAR(MAX) NULL,
    [exceptionStatusCode] INT NULL,
    [operationDetailStart] DATETIME NULL,
    [operationDetailEnd] DATETIME NULL
);
