<%@ WebService Language="C#" Class="AdvancedPaymentAuthorization" %>
