<%@ WebHandler Language="C#" Class="Stubs.Processors.FisHandler" %>
