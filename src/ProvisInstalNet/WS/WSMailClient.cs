namespace Mivezo.ProvisInstalNet.WS {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class WSMailClient : System.ServiceModel.ClientBase<IWSMail>, IWSMail {
        
        public WSMailClient() {
        }
        
        public WSMailClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WSMailClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSMailClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSMailClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void PosliEmailREST(EmailovyPozadavek pozadavek) {
            base.Channel.PosliEmailREST(pozadavek);
        }
        
        public void PosliEmailGET(string adresat, string predmet, string obsah, string kopie, string odesilatel, string login, string heslo) {
            base.Channel.PosliEmailGET(adresat, predmet, obsah, kopie, odesilatel, login, heslo);
        }
        
        public void PosliEmail(EmailovyPozadavek pozadavek) {
            base.Channel.PosliEmail(pozadavek);
        }
    }
}
