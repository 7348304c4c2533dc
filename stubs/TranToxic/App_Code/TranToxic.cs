// Stand-in for the eems and eipms TranToxic services (eems.asmx, eipms.asmx): answers TranDataByDate from the
// records of a DataSet XML file, App_Data/eems.xml or App_Data/eipms.xml, or the file that the environment
// variable EEMS_DATA or EIPMS_DATA names; the file is re-read on every call.
using System;
using System.Data;
using System.IO;
using System.Web.Services;

[WebService(Namespace="http://tempuri.org/")]
public class TranToxic : WebService
{
	[WebMethod]
	public DataSet TranDataByDate(string user_id, string password, DateTime dtBegin, DateTime dtEnd, out string strMessage)
	{
		string service = Path.GetFileNameWithoutExtension(Context.Request.FilePath);
		string file = Environment.GetEnvironmentVariable(service.ToUpperInvariant() + "_DATA");
		DataSet all = new DataSet();
		all.ReadXml(string.IsNullOrEmpty(file) ? Server.MapPath("App_Data/" + service + ".xml") : file, XmlReadMode.ReadSchema);
		DataSet ds = all.Clone();
		int count = 0;
		foreach (DataTable table in all.Tables)
			foreach (DataRow row in table.Rows)
			{
				if (row.IsNull("create_datetime")) continue;
				DateTime day = ((DateTime)row["create_datetime"]).Date;
				if (day < dtBegin.Date || day > dtEnd.Date) continue;
				ds.Tables[table.TableName].ImportRow(row);
				count++;
			}
		ds.AcceptChanges();
		strMessage = count + " records sent";
		return ds;
	}
}
