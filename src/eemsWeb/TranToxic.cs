/*
 * Calls the remote TranDataByDate SOAP operation, sending a user id, password and date range and
 * getting back a DataSet and a message. The constructor picks the endpoint, and the Begin/End pair
 * splits that same call in two, so End must be given the IAsyncResult that Begin returned.
 */
namespace TEST4.eemsWeb {


  /// <remarks/>
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Web.Services.WebServiceBindingAttribute(Name="TranToxicSoap", Namespace="http://tempuri.org/")]
  public class TranToxic : System.Web.Services.Protocols.SoapHttpClientProtocol {

    /// <remarks/>
    public TranToxic() {
      // A setting keyed by this class's full name overrides the endpoint; a missing key yields
      // null and selects the built-in default below.
      string urlSetting = System.Configuration.ConfigurationSettings.AppSettings["TEST4.eemsWeb.TranToxic"];
      if ((urlSetting != null)) {
        this.Url = urlSetting;
      }
      else {
        this.Url = "http://toxics-gov.example/eipws/trantoxic.asmx";
      }
    }

    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TranDataByDate", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public System.Data.DataSet TranDataByDate(string user_id, string password, System.DateTime dtBegin, System.DateTime dtEnd, out string strMessage) {
      // Blocks for one round trip, and a SOAP fault or transport failure surfaces as an exception.
      object[] results = this.Invoke("TranDataByDate", new object[] {
                  user_id,
                  password,
                  dtBegin,
                  dtEnd});
      // Invoke puts the return value at index 0 and out parameters after it, so index 1 holds the
      // message.
      strMessage = ((string)(results[1]));
      return ((System.Data.DataSet)(results[0]));
    }

    /// <remarks/>
    public System.IAsyncResult BeginTranDataByDate(string user_id, string password, System.DateTime dtBegin, System.DateTime dtEnd, System.AsyncCallback callback, object asyncState) {
      return this.BeginInvoke("TranDataByDate", new object[] {
                  user_id,
                  password,
                  dtBegin,
                  dtEnd}, callback, asyncState);
    }

    /// <remarks/>
    public System.Data.DataSet EndTranDataByDate(System.IAsyncResult asyncResult, out string strMessage) {
      // Waits for the call started by BeginTranDataByDate if it is still running, and rethrows any
      // failure from it.
      object[] results = this.EndInvoke(asyncResult);
      strMessage = ((string)(results[1]));
      return ((System.Data.DataSet)(results[0]));
    }
  }
}
