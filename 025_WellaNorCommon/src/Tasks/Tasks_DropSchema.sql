IF OBJECT_ID(N'dbo.vrm_tasks_RequestResources', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_RequestResources
GO
IF OBJECT_ID(N'dbo.vrm_tasks_Requests', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_Requests
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RequestHandlerResources', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_RequestHandlerResources
GO
IF OBJECT_ID(N'dbo.vrm_tasks_RequestHandlers', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_RequestHandlers
GO
IF OBJECT_ID(N'dbo.vrm_tasks_Tasks', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_Tasks
GO
IF OBJECT_ID(N'dbo.vrm_tasks_TaskExecutionAgents', N'U') IS NOT NULL DROP TABLE dbo.vrm_tasks_TaskExecutionAgents
GO
