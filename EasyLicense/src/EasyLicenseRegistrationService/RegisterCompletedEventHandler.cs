namespace EasyLicense.EasyLicenseRegistrationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void RegisterCompletedEventHandler(object sender, RegisterCompletedEventArgs e);
}
