<%@ WebService Language="C#" Class="EemsTranToxic" %>
// Stand-in for the eems TranToxic service: App_Code/TranToxic.cs answers from App_Data/eems.xml or $EEMS_DATA.
public class EemsTranToxic : TranToxic { }
