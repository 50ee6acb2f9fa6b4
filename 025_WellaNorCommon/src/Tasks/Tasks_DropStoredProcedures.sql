IF OBJECT_ID(N'dbo.vrm_tasks_ExpireTaskExecutionAgents', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_ExpireTaskExecutionAgents
GO
IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskExecutionAgentExpiration', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionAgentExpiration
GO
IF OBJECT_ID(N'dbo.vrm_tasks_GetExpiredTasks', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_GetExpiredTasks
GO
IF OBJECT_ID(N'dbo.vrm_tasks_AddTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_AddTask
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RemoveTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RemoveTask
GO
IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskExecutionTimeout', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskExecutionTimeout
GO
IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskStatusUpdateTimeout', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskStatusUpdateTimeout
GO
IF OBJECT_ID(N'dbo.vrm_tasks_UpdateTaskStatus', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UpdateTaskStatus
GO
IF OBJECT_ID(N'dbo.vrm_tasks_GetTask', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_GetTask
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RegisterRequestHandler', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RegisterRequestHandler
GO
IF OBJECT_ID(N'dbo.vrm_tasks_UnregisterRequestHandler', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_UnregisterRequestHandler
GO
IF OBJECT_ID(N'dbo.vrm_tasks_AddRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_AddRequest
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RemoveRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_RemoveRequest
GO
IF OBJECT_ID(N'dbo.vrm_tasks_SatisfyRequest', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_SatisfyRequest
GO
IF OBJECT_ID(N'dbo.vrm_tasks_DoRequestResourcesExist', N'P') IS NOT NULL DROP PROCEDURE dbo.vrm_tasks_DoRequestResourcesExist
GO
IF OBJECT_ID(N'dbo.vrm_tasks_CanHandleRequest', N'FN') IS NOT NULL DROP FUNCTION dbo.vrm_tasks_CanHandleRequest
GO
