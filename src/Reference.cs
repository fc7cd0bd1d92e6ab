#pragma warning disable 1591

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
public delegate void HelloWorldCompletedEventHandler(object sender, HelloWorldCompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
public delegate void wsCallStoredProcedure01CompletedEventHandler(object sender, wsCallStoredProcedure01CompletedEventArgs e);

[System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
public delegate void wsSP_COMLOGIN_S02CompletedEventHandler(object sender, wsSP_COMLOGIN_S02CompletedEventArgs e);

#pragma warning restore 1591
