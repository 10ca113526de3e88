<%@ WebService Language="C#" Class="Stubs.Processors.CsiService" %>
