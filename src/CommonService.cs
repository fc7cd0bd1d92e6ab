using System.Diagnostics;
using System.Xml.Serialization;
using System;
using System.Web.Services.Protocols;
using System.ComponentModel;
using System.Web.Services;
using System.Data;

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name = "GeneWebserviceSoap", Namespace = "http://tempuri.org/")]
public class GeneWebservice : System.Web.Services.Protocols.SoapHttpClientProtocol
{

    private System.Threading.SendOrPostCallback HelloWorldOperationCompleted;

    private System.Threading.SendOrPostCallback wsCallStoredProcedure01OperationCompleted;

    private System.Threading.SendOrPostCallback wsSP_COMLOGIN_S02OperationCompleted;

    /// <remarks/>
    public GeneWebservice()
    {
        this.Url = "http://203.0.113.10:50004/GeneWebservice.asmx";
        string serviceUrl = System.Environment.GetEnvironmentVariable("GENE_SERVICE_URL");
        if (!string.IsNullOrEmpty(serviceUrl)) {
            this.Url = serviceUrl;
        }
    }

    /// <remarks/>
    public event HelloWorldCompletedEventHandler HelloWorldCompleted;

    /// <remarks/>
    public event wsCallStoredProcedure01CompletedEventHandler wsCallStoredProcedure01Completed;

    /// <remarks/>
    public event wsSP_COMLOGIN_S02CompletedEventHandler wsSP_COMLOGIN_S02Completed;

    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/HelloWorld", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public string HelloWorld() {
        object[] results = this.Invoke("HelloWorld", new object[0]);
        return ((string)(results[0]));
    }

    /// <remarks/>
    public void HelloWorldAsync() {
        this.HelloWorldAsync(null);
    }

    /// <remarks/>
    public void HelloWorldAsync(object userState) {
        if ((this.HelloWorldOperationCompleted == null)) {
            this.HelloWorldOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHelloWorldOperationCompleted);
        }
        this.InvokeAsync("HelloWorld", new object[0], this.HelloWorldOperationCompleted, userState);
    }

    private void OnHelloWorldOperationCompleted(object arg) {
        if ((this.HelloWorldCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.HelloWorldCompleted(this, new HelloWorldCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/wsCallStoredProcedure01", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public System.Data.DataSet wsCallStoredProcedure01(string fstrSQL) {
        object[] results = this.Invoke("wsCallStoredProcedure01", new object[] {
                    fstrSQL});
        return ((System.Data.DataSet)(results[0]));
    }

    /// <remarks/>
    public void wsCallStoredProcedure01Async(string fstrSQL) {
        this.wsCallStoredProcedure01Async(fstrSQL, null);
    }

    /// <remarks/>
    public void wsCallStoredProcedure01Async(string fstrSQL, object userState) {
        if ((this.wsCallStoredProcedure01OperationCompleted == null)) {
            this.wsCallStoredProcedure01OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsCallStoredProcedure01OperationCompleted);
        }
        this.InvokeAsync("wsCallStoredProcedure01", new object[] {
                    fstrSQL}, this.wsCallStoredProcedure01OperationCompleted, userState);
    }

    private void OnwsCallStoredProcedure01OperationCompleted(object arg) {
        if ((this.wsCallStoredProcedure01Completed != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.wsCallStoredProcedure01Completed(this, new wsCallStoredProcedure01CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/wsSP_COMLOGIN_S02", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public System.Data.DataSet wsSP_COMLOGIN_S02(string strEmpcode, string strEmpPass) {
        object[] results = this.Invoke("wsSP_COMLOGIN_S02", new object[] {
                    strEmpcode,
                    strEmpPass});
        return ((System.Data.DataSet)(results[0]));
    }

    /// <remarks/>
    public void wsSP_COMLOGIN_S02Async(string strEmpcode, string strEmpPass) {
        this.wsSP_COMLOGIN_S02Async(strEmpcode, strEmpPass, null);
    }

    /// <remarks/>
    public void wsSP_COMLOGIN_S02Async(string strEmpcode, string strEmpPass, object userState) {
        if ((this.wsSP_COMLOGIN_S02OperationCompleted == null)) {
            this.wsSP_COMLOGIN_S02OperationCompleted = new System.Threading.SendOrPostCallback(this.OnwsSP_COMLOGIN_S02OperationCompleted);
        }
        this.InvokeAsync("wsSP_COMLOGIN_S02", new object[] {
                    strEmpcode,
                    strEmpPass}, this.wsSP_COMLOGIN_S02OperationCompleted, userState);
    }

    private void OnwsSP_COMLOGIN_S02OperationCompleted(object arg) {
        if ((this.wsSP_COMLOGIN_S02Completed != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.wsSP_COMLOGIN_S02Completed(this, new wsSP_COMLOGIN_S02CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    /// <remarks/>
    public new void CancelAsync(object userState) {
        base.CancelAsync(userState);
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class HelloWorldCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

    private object[] results;

    internal HelloWorldCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }

    /// <remarks/>
    public string Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((string)(this.results[0]));
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class wsCallStoredProcedure01CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

    private object[] results;

    internal wsCallStoredProcedure01CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }

    /// <remarks/>
    public System.Data.DataSet Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((System.Data.DataSet)(this.results[0]));
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class wsSP_COMLOGIN_S02CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {

    private object[] results;

    internal wsSP_COMLOGIN_S02CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
            base(exception, cancelled, userState) {
        this.results = results;
    }

    /// <remarks/>
    public System.Data.DataSet Result {
        get {
            this.RaiseExceptionIfNecessary();
            return ((System.Data.DataSet)(this.results[0]));
        }
    }
}
