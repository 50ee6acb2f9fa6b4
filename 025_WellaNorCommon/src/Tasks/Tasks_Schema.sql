-- Tables of the task dispatcher store (SqlTaskDatabase / SqlResourceManager). Safe to run again.
IF OBJECT_ID(N'dbo.vrm_tasks_TaskExecutionAgents', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_TaskExecutionAgents (
    TaskExecutionAgentId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ExpirationDateTimeUtc DATETIME NOT NULL
)
GO
IF OBJECT_ID(N'dbo.vrm_tasks_Tasks', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_Tasks (
    TaskId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TaskData VARBINARY(MAX) NOT NULL,
    -- TaskExecutionStatus: 0 Idle, 1 Executing
    TaskExecutionStatus INT NOT NULL DEFAULT 0,
    IdleTimeout DATETIME NULL,
    NonExistentResourcesTimeout DATETIME NULL,
    ExecutionTimeout DATETIME NULL,
    StatusUpdateTimeout DATETIME NULL
)
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RequestHandlers', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_RequestHandlers (
    RequestHandlerId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY
)
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RequestHandlerResources', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_RequestHandlerResources (
    RequestHandlerId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(450) NOT NULL,
    Value NVARCHAR(450) NULL
)
GO
IF OBJECT_ID(N'dbo.vrm_tasks_Requests', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_Requests (
    RequestId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    SequenceNumber INT IDENTITY(1,1) NOT NULL,
    -- The handler the request was handed to; NULL while it waits.
    RequestHandlerId UNIQUEIDENTIFIER NULL
)
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RequestResources', N'U') IS NULL
CREATE TABLE dbo.vrm_tasks_RequestResources (
    RequestId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(450) NOT NULL,
    Value NVARCHAR(450) NULL,
    Usage DECIMAL(18, 4) NOT NULL,
    AllowedUsage DECIMAL(18, 4) NOT NULL,
    Explicit BIT NOT NULL
)
GO
