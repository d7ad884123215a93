<%@ WebService Class="EasyLicense.Server.RegistrationServer" %>
