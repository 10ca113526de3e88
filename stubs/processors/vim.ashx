<%@ WebHandler Language="C#" Class="Stubs.Processors.VimHandler" %>
