<%@ WebHandler Language="C#" Class="Stubs.Processors.PusHandler" %>
