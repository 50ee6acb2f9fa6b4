-- Stored procedures of the task dispatcher store (SqlTaskDatabase / SqlResourceManager).
-- Each one is dropped and created again, so the script is safe to run again.
IF OBJECT_ID(N'dbo.vrm_tasks_CanHandleRequest', N'FN') IS NOT NULL DROP FUNCTION dbo.vrm_tasks_CanHandleRequest
GO
-- 1 when the handler offers every resource of the request: the same name and value, or, for a
-- resource that is not explicit, nothing under that name at all.
CREATE FUNCTION dbo.vrm_tasks_CanHandleRequest (@RequestId UNIQUEIDENTIFIER, @RequestHandlerId UNIQUEIDENTIFIER)
RETURNS BIT
AS
BEGIN
    IF EXISTS (
        SELECT 1 FROM dbo.vrm_tasks_RequestResources rr
        WHERE rr.RequestId = @RequestId
          AND NOT EXISTS (SELECT 1 FROM dbo.vrm_tasks_RequestHandlerResources hr
                          WHERE hr.RequestHandlerId = @RequestHandlerId AND hr.Name = rr.Name
                            AND (hr.Value = rr.Value OR (hr.Value IS NULL AND rr.Value IS NULL)))
          AND (rr.Explicit = 1
               OR EXISTS (SELECT 1 FROM dbo.vrm_tasks_RequestHandlerResources hr
                          WHERE hr.RequestHandlerId = @RequestHandlerId AND hr.Name = rr.Name)))
        RETURN 0
    RETURN 1
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_ExpireTaskExecutionAgents', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_ExpireTaskExecutionAgents
GO
CREATE PROCEDURE dbo.vrm_tasks_ExpireTaskExecutionAgents
    @CurrentDateTimeUtc DATETIME
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.vrm_tasks_TaskExecutionAgents
    OUTPUT deleted.TaskExecutionAgentId
    WHERE ExpirationDateTimeUtc <= @CurrentDateTimeUtc
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskExecutionAgentExpiration', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionAgentExpiration
GO
CREATE PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionAgentExpiration
    @TaskExecutionAgentId UNIQUEIDENTIFIER,
    @ExpirationDateTimeUtc DATETIME,
    @PreviousExpirationDateTimeUtc DATETIME = NULL OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @PreviousExpirationDateTimeUtc = NULL
    SELECT @PreviousExpirationDateTimeUtc = ExpirationDateTimeUtc
    FROM dbo.vrm_tasks_TaskExecutionAgents WITH (UPDLOCK, HOLDLOCK)
    WHERE TaskExecutionAgentId = @TaskExecutionAgentId

    IF @PreviousExpirationDateTimeUtc IS NULL
    BEGIN
        -- A new agent, or one already expired and removed: its previous expiration lies in the past.
        SET @PreviousExpirationDateTimeUtc = '17530101'
        INSERT INTO dbo.vrm_tasks_TaskExecutionAgents (TaskExecutionAgentId, ExpirationDateTimeUtc)
        VALUES (@TaskExecutionAgentId, @ExpirationDateTimeUtc)
    END
    ELSE
        UPDATE dbo.vrm_tasks_TaskExecutionAgents
        SET ExpirationDateTimeUtc = @ExpirationDateTimeUtc
        WHERE TaskExecutionAgentId = @TaskExecutionAgentId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_GetExpiredTasks', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_GetExpiredTasks
GO
-- TaskExecutionStatus: 0 Idle, 1 Executing, 2 IdleTimeout, 3 NonExistentResourcesTimeout,
-- 4 ExecutionTimeout, 5 StatusUpdateTimeout.
CREATE PROCEDURE dbo.vrm_tasks_GetExpiredTasks
    @CurrentDateTimeUtc DATETIME
AS
BEGIN
    SET NOCOUNT ON
    SELECT t.TaskId,
        CASE
            WHEN t.TaskExecutionStatus = 1 AND t.ExecutionTimeout <= @CurrentDateTimeUtc THEN 4
            WHEN t.TaskExecutionStatus = 1 THEN 5
            WHEN t.IdleTimeout <= @CurrentDateTimeUtc THEN 2
            ELSE 3
        END AS TaskExecutionStatus
    FROM dbo.vrm_tasks_Tasks t
    WHERE (t.TaskExecutionStatus = 1
           AND (t.ExecutionTimeout <= @CurrentDateTimeUtc OR t.StatusUpdateTimeout <= @CurrentDateTimeUtc))
       OR (t.TaskExecutionStatus = 0
           AND (t.IdleTimeout <= @CurrentDateTimeUtc
                OR (t.NonExistentResourcesTimeout <= @CurrentDateTimeUtc
                    AND NOT EXISTS (SELECT 1 FROM dbo.vrm_tasks_RequestHandlers h
                                    WHERE dbo.vrm_tasks_CanHandleRequest(t.TaskId, h.RequestHandlerId) = 1))))
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_AddTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_AddTask
GO
CREATE PROCEDURE dbo.vrm_tasks_AddTask
    @TaskId UNIQUEIDENTIFIER,
    @TaskData VARBINARY(MAX),
    @IdleTimeout DATETIME,
    @NonExistentResourcesTimeout DATETIME
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO dbo.vrm_tasks_Tasks (TaskId, TaskData, TaskExecutionStatus, IdleTimeout, NonExistentResourcesTimeout)
    VALUES (@TaskId, @TaskData, 0, @IdleTimeout, @NonExistentResourcesTimeout)
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_RemoveTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RemoveTask
GO
CREATE PROCEDURE dbo.vrm_tasks_RemoveTask
    @TaskId UNIQUEIDENTIFIER,
    @Removed BIT = 0 OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.vrm_tasks_Tasks WHERE TaskId = @TaskId
    SET @Removed = CASE WHEN @@ROWCOUNT > 0 THEN 1 ELSE 0 END
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskExecutionTimeout', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionTimeout
GO
CREATE PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionTimeout
    @TaskId UNIQUEIDENTIFIER,
    @Timeout DATETIME
AS
BEGIN
    SET NOCOUNT ON
    UPDATE dbo.vrm_tasks_Tasks SET ExecutionTimeout = @Timeout WHERE TaskId = @TaskId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskStatusUpdateTimeout', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskStatusUpdateTimeout
GO
CREATE PROCEDURE dbo.vrm_tasks_UpdateTaskStatusUpdateTimeout
    @TaskId UNIQUEIDENTIFIER,
    @Timeout DATETIME
AS
BEGIN
    SET NOCOUNT ON
    UPDATE dbo.vrm_tasks_Tasks SET StatusUpdateTimeout = @Timeout WHERE TaskId = @TaskId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskStatus', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskStatus
GO
CREATE PROCEDURE dbo.vrm_tasks_UpdateTaskStatus
    @TaskId UNIQUEIDENTIFIER,
    @TaskExecutionStatus INT
AS
BEGIN
    SET NOCOUNT ON
    UPDATE dbo.vrm_tasks_Tasks SET TaskExecutionStatus = @TaskExecutionStatus WHERE TaskId = @TaskId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_GetTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_GetTask
GO
CREATE PROCEDURE dbo.vrm_tasks_GetTask
    @TaskId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON
    SELECT TaskData FROM dbo.vrm_tasks_Tasks WHERE TaskId = @TaskId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_RegisterRequestHandler', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RegisterRequestHandler
GO
-- @Resources: an XmlSerializer'd Resource[] (ArrayOfResource/Resource/Name, Value).
CREATE PROCEDURE dbo.vrm_tasks_RegisterRequestHandler
    @RequestHandlerId UNIQUEIDENTIFIER,
    @Resources XML
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.vrm_tasks_RequestHandlerResources WHERE RequestHandlerId = @RequestHandlerId
    IF NOT EXISTS (SELECT 1 FROM dbo.vrm_tasks_RequestHandlers WHERE RequestHandlerId = @RequestHandlerId)
        INSERT INTO dbo.vrm_tasks_RequestHandlers (RequestHandlerId) VALUES (@RequestHandlerId)
    INSERT INTO dbo.vrm_tasks_RequestHandlerResources (RequestHandlerId, Name, Value)
    SELECT @RequestHandlerId,
        r.value('(Name)[1]', 'NVARCHAR(450)'),
        r.value('(Value)[1]', 'NVARCHAR(450)')
    FROM @Resources.nodes('/ArrayOfResource/Resource') AS x(r)
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_UnregisterRequestHandler', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UnregisterRequestHandler
GO
CREATE PROCEDURE dbo.vrm_tasks_UnregisterRequestHandler
    @RequestHandlerId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.vrm_tasks_RequestHandlerResources WHERE RequestHandlerId = @RequestHandlerId
    DELETE FROM dbo.vrm_tasks_RequestHandlers WHERE RequestHandlerId = @RequestHandlerId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_AddRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_AddRequest
GO
-- @Resources: an XmlSerializer'd ResourceRequest[] (ArrayOfResourceRequest/ResourceRequest/...).
CREATE PROCEDURE dbo.vrm_tasks_AddRequest
    @RequestID UNIQUEIDENTIFIER,
    @Resources XML
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO dbo.vrm_tasks_Requests (RequestId) VALUES (@RequestID)
    INSERT INTO dbo.vrm_tasks_RequestResources (RequestId, Name, Value, Usage, AllowedUsage, Explicit)
    SELECT @RequestID,
        r.value('(Name)[1]', 'NVARCHAR(450)'),
        r.value('(Value)[1]', 'NVARCHAR(450)'),
        r.value('(Usage)[1]', 'DECIMAL(18, 4)'),
        r.value('(AllowedUsage)[1]', 'DECIMAL(18, 4)'),
        r.value('(Explicit)[1]', 'BIT')
    FROM @Resources.nodes('/ArrayOfResourceRequest/ResourceRequest') AS x(r)
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_RemoveRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RemoveRequest
GO
CREATE PROCEDURE dbo.vrm_tasks_RemoveRequest
    @RequestId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM dbo.vrm_tasks_RequestResources WHERE RequestId = @RequestId
    DELETE FROM dbo.vrm_tasks_Requests WHERE RequestId = @RequestId
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_SatisfyRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_SatisfyRequest
GO
-- Hands the oldest waiting request that the handler can serve to that handler and returns its
-- RequestId; no row when there is none. A resource with an AllowedUsage above 0 is not handed
-- out past that total Usage among the requests already handed out.
CREATE PROCEDURE dbo.vrm_tasks_SatisfyRequest
    @RequestHandlerId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @RequestId UNIQUEIDENTIFIER

    SELECT TOP 1 @RequestId = r.RequestId
    FROM dbo.vrm_tasks_Requests r WITH (UPDLOCK, READPAST)
    WHERE r.RequestHandlerId IS NULL
      AND EXISTS (SELECT 1 FROM dbo.vrm_tasks_RequestHandlers h WHERE h.RequestHandlerId = @RequestHandlerId)
      AND dbo.vrm_tasks_CanHandleRequest(r.RequestId, @RequestHandlerId) = 1
      AND NOT EXISTS (
          SELECT 1 FROM dbo.vrm_tasks_RequestResources rr
          WHERE rr.RequestId = r.RequestId
            AND rr.AllowedUsage > 0
            AND rr.Usage + ISNULL((SELECT SUM(used.Usage)
                                   FROM dbo.vrm_tasks_RequestResources used
                                   JOIN dbo.vrm_tasks_Requests handed ON handed.RequestId = used.RequestId
                                   WHERE handed.RequestHandlerId IS NOT NULL
                                     AND used.Name = rr.Name
                                     AND (used.Value = rr.Value OR (used.Value IS NULL AND rr.Value IS NULL))), 0) > rr.AllowedUsage)
    ORDER BY r.SequenceNumber

    IF @RequestId IS NOT NULL
    BEGIN
        UPDATE dbo.vrm_tasks_Requests SET RequestHandlerId = @RequestHandlerId WHERE RequestId = @RequestId
        SELECT @RequestId AS RequestId
    END
END
GO

IF OBJECT_ID(N'dbo.vrm_tasks_DoRequestResourcesExist', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_DoRequestResourcesExist
GO
CREATE PROCEDURE dbo.vrm_tasks_DoRequestResourcesExist
    @RequestID UNIQUEIDENTIFIER,
    @ResourcesExist BIT = 0 OUTPUT
AS
BEGIN
    SET NOCOUNT ON
    SET @ResourcesExist = CASE WHEN EXISTS (
        SELECT 1 FROM dbo.vrm_tasks_RequestHandlers h
        WHERE dbo.vrm_tasks_CanHandleRequest(@RequestID, h.RequestHandlerId) = 1) THEN 1 ELSE 0 END
END
GO
