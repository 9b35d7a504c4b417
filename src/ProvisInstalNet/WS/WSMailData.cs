namespace Mivezo.ProvisInstalNet.WS {
    using System.Runtime.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailovyPozadavek", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class EmailovyPozadavek {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public PrihlasovaciUdaje prihlasovaci_udaje { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Email email { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PrihlasovaciUdaje", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class PrihlasovaciUdaje {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string login { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string heslo { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Email", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class Email {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string odesilatel { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string adresat { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string predmet { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string obsah { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Priloha[] prilohy { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HtmlPohled[] html_pohledy { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Priloha", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class Priloha {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string typ { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] obsah { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HtmlPohled", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class HtmlPohled {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] obsah { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public HtmlPriloha[] prilohy { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="HtmlPriloha", Namespace="http://schemas.datacontract.org/2004/07/WSMail")]
    public partial class HtmlPriloha {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] data { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string content_type { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string content_id { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SpatneParametryChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
    public partial class SpatneParametryChyba {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SpatnePrihlasovaciUdajeChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
    public partial class SpatnePrihlasovaciUdajeChyba {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EmailNebylOdeslanChyba", Namespace="http://schemas.datacontract.org/2004/07/WSMail.Chyby")]
    public partial class EmailNebylOdeslanChyba {
    }
}
