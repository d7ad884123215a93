<%@ WebService Class="EasyLicense.Server.ActivationServer" %>
