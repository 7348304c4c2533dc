/*
 * Holds one static connection to tox_99, built from the app setting of that name, and runs SQL
 * text on it, opening it first when it is closed.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace TEST4
{
	/// <summary>
	/// 共用的App資料庫(tox_99)連線
	/// </summary>
	public class Public
	{
		public static SqlConnection cn=new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["tox_99"]);

		//傳回SQL語法的DataReader，連線關閉時先開啟
		public static SqlDataReader DataRd(string sql)
		{
			if(cn.State==ConnectionState.Closed)
				cn.Open();
			SqlCommand cmd=new SqlCommand(sql,cn);
			return cmd.ExecuteReader();
		}
	}
}
