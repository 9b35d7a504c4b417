namespace Mivezo.ProvisInstalNet.WS {
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WS.IWSMail")]
    public interface IWSMail {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSMail/PosliEmailREST", ReplyAction="http://tempuri.org/IWSMail/PosliEmailRESTResponse")]
        void PosliEmailREST(EmailovyPozadavek pozadavek);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSMail/PosliEmailGET", ReplyAction="http://tempuri.org/IWSMail/PosliEmailGETResponse")]
        void PosliEmailGET(string adresat, string predmet, string obsah, string kopie, string odesilatel, string login, string heslo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWSMail/PosliEmail", ReplyAction="http://tempuri.org/IWSMail/PosliEmailResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WS.SpatneParametryChyba), Action="http://tempuri.org/IWSMail/PosliEmailSpatneParametryChybaFault", Name="SpatneParametryChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
        [System.ServiceModel.FaultContractAttribute(typeof(WS.SpatnePrihlasovaciUdajeChyba), Action="http://tempuri.org/IWSMail/PosliEmailSpatnePrihlasovaciUdajeChybaFault", Name="SpatnePrihlasovaciUdajeChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
        [System.ServiceModel.FaultContractAttribute(typeof(WS.EmailNebylOdeslanChyba), Action="http://tempuri.org/IWSMail/PosliEmailEmailNebylOdeslanChybaFault", Name="EmailNebylOdeslanChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
        void PosliEmail(EmailovyPozadavek pozadavek);
    }
}
