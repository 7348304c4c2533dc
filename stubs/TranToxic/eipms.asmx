<%@ WebService Language="C#" Class="EipmsTranToxic" %>
// Stand-in for the eipms TranToxic service: App_Code/TranToxic.cs answers from App_Data/eipms.xml or $EIPMS_DATA.
public class EipmsTranToxic : TranToxic { }
