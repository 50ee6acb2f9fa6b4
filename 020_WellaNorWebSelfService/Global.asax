<%@ Application Language="C#" Inherits="WellaNor.Web.SelfService.WellaNorSelfServiceApplication" %>
