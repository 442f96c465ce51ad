-- The tables that Router.cs maps; a deployment runs this once on its database.
CREATE TABLE [dbo].[Routers] (
    [Id] VARCHAR(50) NOT NULL PRIMARY KEY,
    [ParentId] VARCHAR(50) NULL REFERENCES [dbo].[Routers] ([Id]),
    [Name] NVARCHAR(50) NOT NULL,
    [Sequence] INT NOT NULL,
    [RoutePath] VARCHAR(50) NULL
);

CREATE TABLE [dbo].[RouterModules] (
    [RouterId] VARCHAR(50) NOT NULL REFERENCES [dbo].[Routers] ([Id]) ON DELETE CASCADE,
    [RouterModuleName] VARCHAR(50) NOT NULL,
    PRIMARY KEY ([RouterId], [RouterModuleName])
);

CREATE TABLE [dbo].[JumpableRouters] (
    [RouterId] VARCHAR(50) NOT NULL REFERENCES [dbo].[Routers] ([Id]) ON DELETE CASCADE,
    [RouterModuleName] VARCHAR(50) NOT NULL,
    [TargetRouterId] VARCHAR(50) NOT NULL REFERENCES [dbo].[Routers] ([Id]),
    PRIMARY KEY ([RouterId], [RouterModuleName], [TargetRouterId])
);
