namespace EasyLicense.EasyLicenseActivationService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);
}
