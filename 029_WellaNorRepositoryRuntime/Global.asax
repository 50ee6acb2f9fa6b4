<%@ Application Language="C#" Inherits="WellaNor.Repository.Runtime.Configuration.RepositoryHttpApplication" %>
