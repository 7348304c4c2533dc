/*
 * Pulls inspection, penalty and criminal-case records from two TranToxic web services (eemsWeb and
 * eipmsWeb) for a date range, then either shows them in DataGrid1 or Label1, or turns each record
 * into a SQL batch. The save handlers read TextBox2 and TextBox3, fill blank dates with a default
 * start or today, and pass the strings to saveAudit1, savePunish1 or saveCriminate. Each of those
 * escapes a row with EscapeRow, looks up any existing record through Public.DataRd, and builds a
 * batch. The batch archives and deletes the old record, allocates a new list number from
 * Audit_list when none exists, and inserts the converted row. saveAudit1 and savePunish1 run each
 * batch on the shared cn_APP connection through the shared dbCmd, one batch per row, while
 * saveCriminate only displays its batches. RDate, COU and ToxNO are the shared converters for
 * dates, department letters and toxic codes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using TEST4.eemsWeb;
using TEST4.eipmsWeb;

namespace TEST4
{
	/// <summary>
	/// Summary description for WebForm1.
	/// </summary>
	public class WebForm1 : System.Web.UI.Page
	{
		/// <summary>
		/// Designer-bound controls: TextBox2 and TextBox3 supply the start and end dates read by
		/// most handlers, DropDownList2 supplies a table name, DropDownList1 supplies a table
		/// index, and Label1 receives all text output.
		/// </summary>
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Button Button4;
		protected System.Web.UI.WebControls.Button Button5;
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected System.Web.UI.WebControls.Button Button6;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Button Button7;
		protected System.Web.UI.WebControls.DropDownList DropDownList1;
		protected System.Web.UI.WebControls.TextBox TextBox2;
		protected System.Web.UI.WebControls.Button Button8;
		protected System.Web.UI.WebControls.TextBox TextBox3;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.Button Button9;
		protected System.Web.UI.WebControls.DropDownList DropDownList2;
		protected System.Web.UI.WebControls.Button Button10;
		protected System.Web.UI.WebControls.Button Button11;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.TextBox TextBox4;
		protected System.Web.UI.WebControls.Button Button12;

		/// <summary>
		/// Written only by xmlData, through an HtmlTextWriter wrapped around it; as an instance
		/// field it lives for a single request.
		/// </summary>
		StringWriter sw = new StringWriter();
		/// <summary>
		/// Connection built from the "tox_99" app setting; saveAudit1 and savePunish1 open it just
		/// before each batch and close it in a finally block.
		/// </summary>
		SqlConnection cn_APP=new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["tox_99"]);
		/// <summary>
		/// Reused for every batch; Connection and CommandText are reassigned before each
		/// ExecuteNonQuery, so no text carries over from the previous row.
		/// </summary>
		SqlCommand dbCmd=new SqlCommand();

		/// <summary>
		/// Does nothing; all work starts from the button click handlers wired in
		/// InitializeComponent.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此處放置使用者程式碼以初始化網頁
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Click and Load handlers are attached
		/// before the page raises its Init and Load events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此為 ASP.NET Web Form 設計器所需的呼叫。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 此為設計工具支援所必須的方法 - 請勿使用程式碼編輯器
		/// 修改這個方法的內容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button3.Click += new System.EventHandler(this.Button3_Click);
			this.Button4.Click += new System.EventHandler(this.Button4_Click);
			this.Button5.Click += new System.EventHandler(this.Button5_Click);
			this.Button6.Click += new System.EventHandler(this.Button6_Click);
			this.Button7.Click += new System.EventHandler(this.Button7_Click);
			this.Button8.Click += new System.EventHandler(this.Button8_Click);
			this.Button9.Click += new System.EventHandler(this.Button9_Click);
			this.Button10.Click += new System.EventHandler(this.Button10_Click);
			this.Button11.Click += new System.EventHandler(this.Button11_Click);
			this.Button12.Click += new System.EventHandler(this.Button12_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Reads two whole tables into one DataSet and serializes it as XML into sw; the tables are
		/// named "ID" and "CCC_Code" inside the DataSet.
		/// </summary>
		private void xmlData()
		{
			SqlConnection cn= new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["tox_99"]);
			SqlDataAdapter ad;
			DataSet ds = new DataSet();

			HtmlTextWriter w=new HtmlTextWriter(sw);


			// "Where 1=1" is always true, so every row is selected.
			string sqlRel="Select * From uncontrol_toxic Where 1=1 ";
			ad = new SqlDataAdapter(sqlRel, cn);
			// SqlDataAdapter.Fill opens a closed connection itself and closes it again afterwards,
			// which is why cn is never opened explicitly.
			ad.Fill(ds, "ID");

			sqlRel="Select * From CCC_Code Where 1=1 ";
			ad = new SqlDataAdapter(sqlRel, cn);
			ad.Fill(ds, "CCC_Code");

			ds.WriteXml(w);
		}

		//將字串欄位中的單引號轉義，以便組成SQL語法
		private void EscapeRow(DataRow row)
		{
			// Doubles every single quote in the row's writable string columns, so that O'Neil
			// becomes O''Neil and stays inside a quoted SQL literal when concatenated later. The
			// row is changed in place, so every later read of the row sees escaped text.
			// saveAudit1, savePunish1 and saveCriminate call it first in each loop iteration,
			// before any value is concatenated.
			foreach(DataColumn col in row.Table.Columns)
			{
				// ReadOnly columns cannot be assigned, and a DBNull value fails the "is string"
				// test, so nulls stay null.
				if(col.DataType==typeof(string) && !col.ReadOnly && row[col] is string)
					row[col]=((string)row[col]).Replace("'","''");
			}
		}

		/// <summary>
		/// Shows one table of the eemsWeb result for the typed date range in DataGrid1, with its
		/// name in Label1.
		/// </summary>
		private void Button4_Click(object sender, System.EventArgs e)
		{	
			string EEMSStrMsg="";
			eemsWeb.TranToxic ws=new eemsWeb.TranToxic();
			string DataST = this.TextBox2.Text.ToString();		//查詢日期起始
			string DataET = this.TextBox3.Text.ToString();		//查詢日期終止
			// Both dates blank gives 9/1/2007 to today; only the start given gives an end of
			// today; only the end given gives a start of 9/1/2007. DateTime.Parse reads these
			// strings with the server's current culture, so the month/day order follows that
			// culture.
			if(DataST=="" && DataET=="") 
			{
				DataST="9/1/2007";
				DataET=DateTime.Today.ToString();
			}
			else if(DataST!="" && DataET=="") 
				DataET=DateTime.Today.ToString();
			else if(DataST=="")
				DataST="9/1/2007";

			DataSet ds= ws.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse(DataST),DateTime.Parse(DataET),out EEMSStrMsg);
				// DropDownList2's value must name a table in the returned DataSet; an unknown name
				// makes Tables[Name] null, and the next lines throw NullReferenceException.
				string Name=this.DropDownList2.SelectedValue.ToString().Trim();
				this.DataGrid1.DataSource =ds.Tables[Name];                 
				this.Label1.Text=ds.Tables[Name].TableName;
				this.DataGrid1.DataBind();

		}

		//eipms
		private void Button5_Click(object sender, System.EventArgs e)
		{
			// Lists the column names of one eipmsWeb table, from 8/1/2007 to today, in Label1.
			string EStrMsg="";
			eipmsWeb.TranToxic ws2=new eipmsWeb.TranToxic();	
			DataSet ds= ws2.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse("8/1/2007"),DateTime.Today,out EStrMsg);
			this.Label1.Text="明細<BR>" ;
			// DropDownList1's value must parse as an integer, and it is used as a table position,
			// not a name; a non-number or an out-of-range index throws.
			int depid =int.Parse(this.DropDownList1.SelectedValue);
			// Each column name is HTML-encoded and followed by a <BR>.
			for (int i=0 ;i<ds.Tables[depid].Columns.Count ;i++)
				this.Label1.Text +=Server.HtmlEncode(ds.Tables[depid].Columns[i].ToString()) + "<BR>";

		}

		/// <summary>
		/// Lists the column names of any table named in TextBox1, separated by commas.
		/// </summary>
		private void Button3_Click(object sender, System.EventArgs e)
		{
			SqlConnection cn= new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["tox_99"]);
			SqlDataAdapter ad;
			DataSet ds= new DataSet();
			// Each dot-separated part is bracket-quoted with any "]" doubled, so "dbo.my]t"
			// becomes "[dbo].[my]]t]".
			string[] TableParts=this.TextBox1.Text.Trim().Split('.');
			for (int k=0;k<TableParts.Length;k++)
				TableParts[k]="["+TableParts[k].Replace("]","]]")+"]";
			string sqlRel="Select * From "+string.Join(".",TableParts) +" Where 1=1 ";
			ad = new SqlDataAdapter(sqlRel, cn);
			ad.Fill(ds, "ID");
			Label1.Text="明細<BR>" ;
			// Tables[0] is the "ID" table just filled; a nonexistent table name makes Fill throw
			// before this point.
			for (int i=0 ;i<ds.Tables[0].Columns.Count ;i++)
				this.Label1.Text +=Server.HtmlEncode(ds.Tables[0].Columns[i].ToString()) + ",";
			ds.Dispose();
			ad.Dispose();
		}

		/// <summary>
		/// Same defaulting as the other date handlers, except the inputs are trimmed and a blank
		/// start or end becomes today.
		/// </summary>
		private void Button6_Click(object sender, System.EventArgs e)
		{
			string DataST_1 = this.TextBox2.Text.ToString().Trim();		//查詢日期起始
			string DataET_1 = this.TextBox3.Text.ToString().Trim();		//查詢日期終止
			if(DataST_1=="" && DataET_1=="") {
				DataST_1=DateTime.Today.ToString();
				DataET_1=DateTime.Today.ToString();
			}
			else if(DataST_1!="" && DataET_1=="")
				DataET_1=DateTime.Today.ToString();
			else if(DataST_1=="")
				DataST_1=DateTime.Today.ToString();
			saveAudit1(DataST_1,DataET_1);
		}

		//將EEMS的Toxic資料整批傳入Audit1中
		private void saveAudit1(string ST,string ET)
		{
			#region 讀取 局隆指令資料
			// For each row of the Toxic table it escapes the row, derives the department letter,
			// and finds an Audit1 record with the same inspection_id and letter. When one exists,
			// it prepares an archive into Audit1_m plus deletes. Rows of department 99 stop there.
			// For all other rows it allocates a new list number if no record exists, converts the
			// EEMS fields to Audit1 codes, and adds Audit1 and Audit_NoListData inserts. It then
			// executes that row's batch with one ExecuteNonQuery.
			string EStrMsg="";
			eemsWeb.TranToxic ws2=new eemsWeb.TranToxic();
			DataSet ds= ws2.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse(ST),DateTime.Parse(ET),out EStrMsg);
			// The service's DataSet must contain a table with this name; otherwise Tables[table]
			// is null and the loop below throws.
			string table="Toxic";	//eemsTable
			string sqlRel="";
			#endregion

			#region 日期格式轉換
			Label1.Text="";
			// The three-digit year used in list numbers: 2024 gives 113, "000113", then "113"; a
			// two-digit result such as 99 becomes "099".
			int ATYear =DateTime.Now.Year-1911;
			string CYear =("000"+ATYear.ToString());
				CYear=CYear.Substring(CYear.Length-3,3);				//年度
			#endregion

			// One batch is built and executed per row, so each row stands alone.
			for(int E=0;E<ds.Tables[table].Rows.Count;E++)
			{
				#region 建置變數
				EscapeRow(ds.Tables[table].Rows[E]);
				string department_id_1=ds.Tables[table].Rows[E]["department_id"].ToString().Trim();													//分局別id
				string sqlCtrListNo=""							//查詢稽查秉文號Code	
						,str_CtrList="";
				// City stays "0" for departments 00, 90–93 and 99; COU turns "01"–"25" into a
				// letter and any other code into "", which then leads the list number.
				string City="0";								//分局對照碼
					if(department_id_1!="00" && department_id_1!="90" && department_id_1!="91" && department_id_1!="92" &&
					   department_id_1!="93" && department_id_1!="99"   
					  )  
					City=COU(department_id_1);					//當為各轄區時，取得對照碼

				//判斷App是否存有資料，有的話(同一的稽查記錄表筆號)調出該筆號(注意:筆號是2位城市,5碼數字格式)
				//先放在AddSave Variable，等資料新增至Audit1_m後，再用SQL來刪除Audit1及Audit_NoListData的資料
				string List_NoAudit1="";	
				// Shared by the lookup below and by the archive insert, so both act on the same
				// rows; the tab only separates SQL tokens.
				string strSQLAudit1=" Where isnull(A.inspection_id,'')='"+ds.Tables[table].Rows[E]["inspection_id"].ToString() +"'\t"+
									" And Left(A.List_No,1)='"+City+"'  ";
				string sqlAudit1=" Select * From Audit1 A "+strSQLAudit1+" ";
				string EStrD="";
				string AddSave="";
				// The reader is closed first and Public.cn afterwards, before any other query is
				// built.
				SqlDataReader dr=Public.DataRd(sqlAudit1);
					// The first match supplies the List_No. The archive insert copies every row
					// matching strSQLAudit1, while the deletes target only this List_No.
					if(dr.Read())
					{
						// A nonempty List_NoAudit1 skips the number allocation below, so the
						// replacement Audit1 row keeps the same List_No.
						List_NoAudit1=dr["List_No"].ToString().Trim();
						// Copies the Audit1 row, joined with its Audit_NoListData detail, into
						// Audit1_m, with a fixed deletion text as Del_Name and getdate() as
						// Del_Date. The column list and the select list must keep the same count
						// and order.
						EStrD="\tInsert Into Audit1_m ("+
							//從Audit1搬至Audit1_m
							"\t\t"+
							"List_No, Org_Type, Org_No, Fac_Name, Fac_Addr, Fac_Tel,"+
							"\t\t"+
							"Audit_Date, Audit_Type, Audit_Other, Audit_Case, Type_Item, "+
							"\t\t"+
							"Audit_Item, Sample, Obj_Name, Obj_Amt, Result, Fact_Other, Illegal, "+
							"\t\t"+
							"Check_Fac, File_No, Audit_Name, Keyin_Name, Keyin_Date, Update_Date, "+
							"\t\t"+
							"Update_Name, C_Way, Check_Sign, ProjectNo, Op_Status, Audit_Status, MarkMen, "+
							"\t\t"+
							"OpMen, ReMen, TranMen, PeoMen, Toxic_No, Fact, AuditMember_Name, Fac_no,"+
							"\t\t"+
							"Inspection_condition_id, Inspection_id,"	+
							//後面接資料刪除來源紀錄
							"\t\t"+
							"Del_Name, Del_Date, "+
							//從Audit_NoListData搬至Audit1_m
							"\t\t"+
							"Org_Name, Org_Tel, Org_Addr, Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday, "+
							"\t\t"+
							"N_Name, N_Sex, N_ID, N_Birthday, N_Tel, N_Addr, Org_No1, Org_No2, Org_No3, EEMSIN"+
							"\t\t"+
							")"+
							"\t\t"+
							"Select"+
							"\t\t"+
							"A.List_No, A.Org_Type, A.Org_No, A.Fac_Name, A.Fac_Addr, A.Fac_Tel,"+
							"\t\t"+
							"A.Audit_Date, A.Audit_Type, A.Audit_Other, A.Audit_Case, A.Type_Item, "+
							"\t\t"+
							"A.Audit_Item, A.Sample, A.Obj_Name, A.Obj_Amt, A.Result, A.Fact_Other, A.Illegal, "+
							"\t\t"+
							"A.Check_Fac, A.File_No, A.Audit_Name, A.Keyin_Name, A.Keyin_Date, A.Update_Date, "+
							"\t\t"+
							"A.Update_Name, A.C_Way, A.Check_Sign, A.ProjectNo, A.Op_Status, A.Audit_Status, A.MarkMen, "+
							"\t\t"+
							"A.OpMen, A.ReMen, A.TranMen, A.PeoMen, A.Toxic_No, A.Fact, A.AuditMember_Name, A.Fac_no, "+
							"\t\t"+
							"A.Inspection_condition_id, A.Inspection_id,"+
							"\t\t"+
							"'資料重複自動刪除',getdate(),"+
							"\t\t"+
							"B.Org_Name, B.Org_Tel, B.Org_Addr, B.Boss_Name, B.Boss_Sex, B.Boss_ID, B.Boss_Birthday, "+
							"\t\t"+
							"B.N_Name, B.N_Sex, B.N_ID, B.N_Birthday, B.N_Tel, B.N_Addr, B.Org_No1, B.Org_No2, B.Org_No3, A.EEMSIN"+
							"\t\t"+
							"From Audit1 A"+
							"\t\t"+
							"Left Join Audit_NoListData B on A.List_No=B.List_No"+
							"\t"+strSQLAudit1;
						//刪除語法
						EStrD =EStrD+
							"\t"+
							"delete Audit1"+
							"\tWhere List_No='"+List_NoAudit1+"'"+
							"\t";
						// Both deletes follow the archive insert in the batch, because the insert
						// reads the rows they remove.
						EStrD =EStrD+
							"\t"+
							"delete Audit_NoListData"+
							"\tWhere List_No='"+List_NoAudit1+"'"+
							"\t";
						// AddSave carries either this archive-and-delete text or, for a new
						// record, the Audit_List insert; never both.
						AddSave=EStrD;
					}
					dr.Close();
					Public.cn.Close();
				#endregion

				//非99分局時，進行板頭號產生及新Audit1並回填至稽查記錄表筆號
				if(department_id_1!="99") 
				{ 
					// Department 99 rows were only looked up above; no statements run for them.
					string sqlAuditList_Num="";						//板頭號Addnew Value
					string sqlAuditList_No;		//板頭號相關Variables					
					//判斷稽查秉內相同年度，相同type是否存有資料。注意:年度以eems為主且為3碼格式
					if(List_NoAudit1=="")
					{
						// Highest number already used for this letter, year and type '1'. With no
						// rows, MAX yields NULL, DBNull.ToString() gives "", and numbering starts
						// at 1.
						sqlCtrListNo="Select  MAX(List_Num) as Max_Num From Audit_list"+
						"\t\t"+						
						"Where List_no='"+City+"' "+
						"and  List_Year='"+CYear+"' "+
						"and List_Type='1'"+
						"\t";
						SqlDataReader drListNo=Public.DataRd(sqlCtrListNo);
						str_CtrList="";
						if(drListNo.Read())
							str_CtrList=drListNo["Max_Num"].ToString().Trim();
						drListNo.Close();
						sqlAuditList_Num="00001";
						sqlAuditList_No="0001";
						if(str_CtrList!=null && str_CtrList!="")
						{
							// Max_Num "00041" gives P=42, "000042", List_No
							// letter+"11"+year+"0042" (e.g. "A111130042"), and List_Num "00042".
							// Past 9999 only the last four digits reach List_No.
							int P=int.Parse(str_CtrList)+1;
							sqlAuditList_No="0000"+P.ToString();
							sqlAuditList_Num="0000"+P.ToString();
							List_NoAudit1=City+"11"+CYear+sqlAuditList_No.Substring(sqlAuditList_No.Length-4,4);
							sqlAuditList_Num=sqlAuditList_Num.Substring(sqlAuditList_Num.Length-5,5);
						}
						else
							List_NoAudit1=City+"11"+CYear+sqlAuditList_No;
					
						// Reserves the number just chosen; Values has no column list, so
						// Audit_List's column order must be letter, year, number, type.
						AddSave="Insert Audit_List Values('"+City+"','"+CYear+		//新建表頭號
							"','"+sqlAuditList_Num+"','1')";
					}
								
					#region 資料格式轉換
					//稽查手段
					string State010=""
						,LastState010=""
						,ANewState010="";			
					// Reads state0101 to state0108. Flags 1, 2 and 4–8 map to 1, 2 and 3–7, and
					// flag 3 is kept aside as "8". With flags 1, 3 and 5 set, ANewState010 is
					// "1,4", LastState010 is "8", and State010 ends up "1,4,8".
					for (int inx=1;inx<9;inx++)		//稽查方式
					{
						if(ds.Tables[table].Rows[E]["state010"+inx+""].ToString().Trim() == "True")
						{
							State010="";
							// No comma is added for flag 3, because it contributes nothing to
							// ANewState010.
							if(ANewState010!="" && inx!=3) ANewState010=ANewState010+",";
							switch(inx)
							{
								case 1:
									State010="1";
									break;
								case 2:
									State010="2";
									break;
								case 3:		//八大行業
									LastState010=LastState010+"8";
									break;	
								case 4:
									State010="3";
									break;
								case 5:
									State010="4";
									break;
								case 6:
									State010="5";
									break;
								case 7:
									State010="6";
									break;
								case 8:
									State010="7";
									break;
							}
							ANewState010=ANewState010+State010;
						}
					}
					// A lone flag 3 gives just "8"; otherwise the "8" follows after a comma.
					if(ANewState010!="" && LastState010!="") LastState010=","+LastState010;
					State010=ANewState010+LastState010;//將八大行業的數字，接在後面
					
					//稽查日期
					string ANewDate=ds.Tables[table].Rows[E]["inspection_datetime_s"].ToString().Trim();
					// RDate type "2" gives year (minus 1911, three digits), month, day, hour and
					// minute as one digit string.
					if(ANewDate!="") 
						ANewDate = RDate(ANewDate,"2");

					//檢測放棄情形
					string Check_Sign="";
					// control_id "1" gives "3", any other nonempty value gives "1", and empty
					// gives "2". The same value picks the Audit_NoListData branch below and is
					// stored in Org_Type.
					if(ds.Tables[table].Rows[E]["control_id"].ToString().Trim() == "1") Check_Sign="3";
					else if(ds.Tables[table].Rows[E]["control_id"].ToString().Trim() != "")
						Check_Sign="1";
					else Check_Sign="2";

					//發現違法人員
					string AnewIllegal="";		//人員
					// Only the exact strings "True" and "False" are mapped; DBNull gives "" and
					// leaves Illegal blank.
					if(ds.Tables[table].Rows[E]["state0201"].ToString().Trim() == "True")
						AnewIllegal="有";
					else if(ds.Tables[table].Rows[E]["state0201"].ToString().Trim()=="False")
						AnewIllegal="無";

					//查核計畫
					string AnewState0701="";		
					// Gives "1", "2", "1,2" or "", depending on state0701 and state0702.
					if(ds.Tables[table].Rows[E]["state0701"].ToString().Trim() =="True") AnewState0701="1";
					if(ds.Tables[table].Rows[E]["state0702"].ToString().Trim() =="True")
					{
						if(AnewState0701!="") AnewState0701=AnewState0701+",";
						AnewState0701=AnewState0701+"2";
					}

					//keyindate
					string AnewKeyin_Date=ds.Tables[table].Rows[E]["create_datetime"].ToString().Trim();
					if(AnewKeyin_Date!="") 
						AnewKeyin_Date=DateTime.Parse(AnewKeyin_Date).ToShortDateString();

					//updatedate
					string AnewUpdate_Date=ds.Tables[table].Rows[E]["create_datetime"].ToString().Trim();
					if(AnewUpdate_Date!="") 
						AnewUpdate_Date=DateTime.Parse(AnewUpdate_Date).ToShortDateString();

					//檢測方式
					string ANewState1400="";	
					// The first true flag among state1401–state1404 wins; setting inx to 5 ends
					// the loop, so the result is one digit or "".
					for (int inx=1;inx<5;inx++)		//檢測方式
					{
						if(ds.Tables[table].Rows[E]["state140"+inx+""].ToString().Trim() == "True")
						{
							ANewState1400=inx.ToString().Trim();
							inx=5;
						}				
					}
	
					//複查合格
					string A_NewState1600=ds.Tables[table].Rows[E]["condition_dopenalty"].ToString().Trim();
					// Only exactly "0" gives 合格; any other value, empty included, gives 不合格.
					if(A_NewState1600=="0")
						A_NewState1600="合格";
					else
						A_NewState1600="不合格";

					//查閱
					string ANewInspection="";
					// state0901, state0902 and state1112 each become N for "0", Y for "1",
					// otherwise "-", joined by ";", for example "Y;-;N".
					string State090="";
					State090=ds.Tables[table].Rows[E]["state0901"].ToString().Trim();
					if(State090=="0")
						ANewInspection="N";
					else if(State090=="1")
						ANewInspection="Y";
					else
						ANewInspection="-";		
					State090=ds.Tables[table].Rows[E]["state0902"].ToString().Trim();
					if(State090=="0")
						ANewInspection=ANewInspection+";N";
					else if(State090=="1")
						ANewInspection=ANewInspection+";Y";
					else
						ANewInspection=ANewInspection+";-";			
					State090=ds.Tables[table].Rows[E]["state1112"].ToString().Trim();
					if(State090=="0")	
						ANewInspection=ANewInspection+";N";
					else if(State090=="1")	
						ANewInspection=ANewInspection+";Y";
					else	
						ANewInspection=ANewInspection+";-";			
			
					//調閱及檢測
					string ANewDo="";
					string State="",State0402="";
					string[] ANewState0401={"",""};
					// Builds two values, from the _1 and _2 columns. If state0401_i is true, the
					// value is "1" followed by each of 3–6 whose state040n_i is true, for example
					// "1,3,5". Otherwise it is "2" when state0402_i is true, and "" when neither
					// is.
					for (int inx=1;inx<3;inx++)
					{
						ANewDo="";
						State=ds.Tables[table].Rows[E]["state0401_"+inx+""].ToString().Trim();
						State0402=ds.Tables[table].Rows[E]["state0402_"+inx+""].ToString().Trim();
						if(State=="True")
						{
							ANewDo="1";
							for(int cnw=3;cnw<7;cnw++)
							{
								if(ds.Tables[table].Rows[E]["state040"+cnw+"_"+inx+""].ToString().Trim() == "True")
									ANewDo=ANewDo+","+cnw;
							}
						}
						else if(State0402=="True")
							ANewDo="2";
						ANewState0401[inx-1]=ANewDo;
					}

					//不合格
					string ANewState1005="";
					// "0" maps to "2", "1" maps to "1", and anything else to ""; state1103 below
					// follows the same rule.
					if(ds.Tables[table].Rows[E]["state1005"].ToString().Trim()=="0")
						ANewState1005="2";
					else if(ds.Tables[table].Rows[E]["state1005"].ToString().Trim()=="1")
						ANewState1005="1";
				
					//有無複查服務卡
					string ANewState1103="";
					if(ds.Tables[table].Rows[E]["state1103"].ToString().Trim()=="0")
						ANewState1103="2";
					else if(ds.Tables[table].Rows[E]["state1103"].ToString().Trim()=="1")
						ANewState1103="1";
						
					//稽查狀態
					string NewStatus=ds.Tables[table].Rows[E]["inspection_condition_id"].ToString().Trim();
					// Listed condition ids are renumbered 1–6; any other id, such as "19", passes
					// through unchanged into Audit_Status.
					switch(NewStatus) 
					{
					case "1":
						NewStatus="1";		//訪查
						break;
					case "7":
						NewStatus="2";		//稽查
						break;
					case "3":
						NewStatus="3";		//複查
						break;
					case "4":
						NewStatus="4";		//查閱紀錄
						break;
					case "10":
						NewStatus="5";		//會勘
						break;
					case "13":
						NewStatus="6";		//試車
						break;
					default:
						break;
					}
					string Inspection_property_id=ds.Tables[table].Rows[E]["inspection_property_id"].ToString().Trim();
					string Inspection_property_other=ds.Tables[table].Rows[E]["inspection_property_other"].ToString().Trim();
					string case_id=ds.Tables[table].Rows[E]["case_id"].ToString().Trim();
					//應到人
					string strperson="";		//是否有人陪同稽查
					// strperson lists the positions of public01–public03 that are "True", for
					// example "1,3".
					string[] ANewperson={"","",""};		
					for (int inx=0;inx<3;inx++)
					{
						ANewperson[inx]=ds.Tables[table].Rows[E]["public0"+(inx+1)+""].ToString().Trim();
						if(strperson!="" && ANewperson[inx]=="True")
							strperson=strperson+","+(inx+1);
						else if(ANewperson[inx]=="True")
							strperson=(inx+1).ToString().Trim();
					}
					//列管檔號
					string N_Box_Num=ds.Tables[table].Rows[E]["state03"].ToString().Trim();
					// ToxNO returns "" when c_toxic has no matching name.
					if(N_Box_Num.Trim()!="")
						N_Box_Num= ToxNO(N_Box_Num);

					// Any of public01–public03 that is not exactly "False", including DBNull read
					// as "", forces property id "98" and overrides the source value.
					if(ANewperson[0]!="False" || ANewperson[1]!="False" || ANewperson[2]!="False")
						Inspection_property_id="98";

					// Known ids become fixed labels. "98" is split by whether
					// inspection_condition_id is "19". Every other id becomes "其他", and
					// Inspection_property_other is filled from the inner table only when the
					// source left it empty.
					switch (Inspection_property_id)
					{
						case "1":
							Inspection_property_id="陳情案件";
							break;
						case "2":
							Inspection_property_id="專案";
							break;
						case "5":
							Inspection_property_id="會勘";
							break;
						case "6":
							Inspection_property_id="限期改善屆滿查驗";
							break;
						case "12":
							Inspection_property_id="申請案件";
							break;
						case "14":
							Inspection_property_id="交辦案件";
							break;
						case "22":
							Inspection_property_id="例行稽查";
							break;
						case "98":
							//本案是以稽查表中的監控選項為判別欄位
							if(ds.Tables[table].Rows[E]["inspection_condition_id"].ToString().Trim()!="19")
								Inspection_property_id="維謢公共安全方案";
							else
								Inspection_property_id="維公複查案";
							break;
						case "99":
							Inspection_property_id="其他";
							break;
						default:
							if(Inspection_property_other=="")
							{
								switch (Inspection_property_id)
								{
									case "3":
										Inspection_property_other="陳情案件或其他陳情案件";
										break;
									case "4":
										Inspection_property_other="主動稽查";
										break;
									case "7":
										Inspection_property_other="處分停工查核";
										break;
									case "8":
										Inspection_property_other="處分歇業查核";
										break;
									case "9":
										Inspection_property_other="新設(變更)案";
										break;
									case "10":
										Inspection_property_other="輔導個案";
										break;
									case "11":
										Inspection_property_other="路邊欄檢";
										break;
									case "13":
										Inspection_property_other="改善期間複查";
										break;
									case "15":
										Inspection_property_other="試車(申請復工)";
										break;
									case "16":
										Inspection_property_other="改善完成稽查";
										break;
									case "17":
										Inspection_property_other="改善完成複查";
										break;
									case "18":
										Inspection_property_other="民眾檢舉案件";
										break;
									case "19":
										Inspection_property_other="目測判煙";
										break;
									case "20":
										Inspection_property_other="油品採油";
										break;
									case "21":
										Inspection_property_other="陳情案稽查";
										break;
									case "23":
										Inspection_property_other="專案";
										break;
									case "24":
										Inspection_property_other="交辦";
										break;
									case "25":
										Inspection_property_other="專案性";
										break;
									case "26":
										Inspection_property_other="陳情案件";
										break;
									case "27":
										Inspection_property_other="一般性例行";
										break;
									default:
										Inspection_property_other="其他";
										break;
								}
							}
							Inspection_property_id="其他";
							break;
					}
					//處份金額
					double	ANewState0502=0;
					// An empty state0502 gives 0; otherwise it is parsed with the server culture.
					// The number is later written as a quoted string.
					if (ds.Tables[table].Rows[E]["state0502"].ToString().Trim() != "" 
						&& ds.Tables[table].Rows[E]["state0502"]!=null) 
						ANewState0502 = double.Parse(ds.Tables[table].Rows[E]["state0502"].ToString().Trim()) ;
					#endregion

					//新增Audit1語法
					sqlRel="Insert Audit1(List_No, Org_Type, Org_No, Fac_Name, Fac_Addr, Fac_Tel, Audit_Date, "+
						"\t\t"
						+"Audit_Type,\t\t"			//1:eems 2:eipms
						+"Audit_Other,\t"			//1:eems 2:eipms
						+"Audit_Case,\t\t"			//1:eems 2:eipms
						+"Type_Item,\t"				//1:eems 2:eipms
						+"Audit_Item, [Sample],\t"	//1:eems 2:eipms
						+"Obj_Name,\t\t"
						+"Obj_Amt, "+
						"\t\t"
						+"Result,\t\t\t"			//1:eems 2:eipms
						+"Fact_Other,\t\t"
						+"Illegal,\t\t"				//1:eems 2:eipms
						+"Check_Fac,\t"				//1:eems 2:eipms
						+"File_NO,\t"				//1:eems 2:eipms
						+"Audit_Name, "+
							
						"Keyin_Name,\t\t"			//2:eipms
						+
						"Keyin_Date, "+
						"\t\t"
						+"Update_Date,\t"
						+"Update_Name,\t"			//1:eems 2:eipms
						+"C_Way,\t\t\t"
						+"Check_Sign, "+
						"ProjectNO,\t"
						+"Op_Status,\t"
						+"Audit_Status,\t"
						+"MarkMen, "	+
					
						"\t\t"
						+"OpMen,\t\t\t"				//1:eems 2:eipms
						+"ReMen,\t\t\t"				//1:eems 2:eipms
						+"TranMen,\t\t"				//1:eems 2:eipms
						+"PeoMen,\t\t"
						+"Toxic_No,\t"
						+"Fact,\t\t"				//1:eems 2:eipms
						+"AuditMember_Name,\t\t\t"
						+"Inspection_condition_id,\t\t"	//1:eems 2:eipms
						+"Inspection_id,\t"
						+"EEMSIN )"+
						"\t\tValues('"+List_NoAudit1+"','"
						+Check_Sign+"',\t\t\t'"									
						+ds.Tables[table].Rows[E]["control_id"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["name"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["r_address"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["tel"].ToString().Trim()+"','"
						+ANewDate+"',\t\t\t'"										
						+Inspection_property_id.Trim()+"','"
						+Inspection_property_other+"','"
						+case_id+"','"
						+strperson+"','"
						+State010+"','"
						+AnewIllegal+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["state0501"].ToString().Trim()+"',\t\t\t'"
						+ANewState0502+"',\t\t\t'"								//class=text
						+A_NewState1600+"',\t\t\t'"								//class=text
						+ds.Tables[table].Rows[E]["remarks"].ToString().Trim()+"',\t\t\t'"//class=text
						+ds.Tables[table].Rows[E]["transgress_face"].ToString().Trim()+"',\t\t\t'"//class=text
						+AnewState0701+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["inspection_no"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["inspector1"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["creator_name"].ToString().Trim()+"','"
						+AnewKeyin_Date+"',\t\t\t'"									
						+AnewUpdate_Date+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["last_creator_name"].ToString().Trim()+"',"+	
						"\t\t\tNULL,NULL,NULL,'"										
						+ANewState1400+"','"
						+NewStatus+"','"
						+ANewInspection+"',\t\t\t'"
						+ANewState0401[0]+"','"
						+ANewState0401[1]+"','"
						+ANewState1005+"','"
						+ANewState1103+"',\t\t\t'"
						+N_Box_Num+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["inspection_profile"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["Join_JoinDepWithPerson"].ToString().Trim()+"',\t\t\t'"//eems判定
						+ds.Tables[table].Rows[E]["Inspection_condition_id"].ToString().Trim()+"',\t\t\t'"//eems2eipms
						+ds.Tables[table].Rows[E]["Inspection_id"].ToString().Trim()+"',\t\t\t'"//稽查序號
						+ "1"											//eems為1
						+"'\t)";

					// The Audit1 insert above is positional: Org_Type gets Check_Sign, Org_No gets
					// control_id, and the C_Way, Check_Sign and ProjectNO columns get NULL.
					// Op_Status gets the 14xx result and Audit_Status the renumbered condition id.
					// Inspection_condition_id keeps the raw id, and EEMSIN is "1".
					string sqlAudit_NoListData="";
					switch(Check_Sign)		//當場沒有對象(單位/人)
					{
						// Check_Sign "1" adds no detail row; "3" adds person fields and "2" adds
						// organisation and deputy fields.
						case "1":
							break;
						case "3":	
							//(N_Sex)eems編碼與eipms有區別(eems 1男，2女 eipms 男,女)
							string A_Sex=ds.Tables[table].Rows[E]["sex"].ToString().Trim();
							// "True" and "False" become the two fixed texts; any other value, such
							// as "" from DBNull, is stored unchanged.
							if(A_Sex=="True")
								A_Sex="男";
							else if(A_Sex=="False")
								A_Sex="女";
							
							string N_Birthday=ds.Tables[table].Rows[E]["birthday"].ToString().Trim();
							// An empty birthday stays ""; otherwise it is reformatted with the
							// server culture's short date.
							if(N_Birthday!="") 
								N_Birthday=DateTime.Parse(N_Birthday).ToShortDateString();

							// Uses r_address as N_Addr and List_NoAudit1 as the key that links it
							// to the Audit1 row.
							sqlAudit_NoListData=sqlAudit_NoListData+
								"Insert Audit_NoListData (List_No, N_Name, N_Sex, N_ID, N_Birthday, N_Tel, N_Addr, EEMSIN)"+
								"\t\t"+				
								"Values ('"+List_NoAudit1.Trim()+"',\t\t\t'"							
								+ds.Tables[table].Rows[E]["name"].ToString().Trim()+"',\t\t\t\t'"
								+A_Sex+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["idno"].ToString().Trim()+"',\t\t\t\t'"
								+N_Birthday+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["tel"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["r_address"].ToString().Trim()+"','"
								+"1"												//eems為1
								+ "'\t)";
							break;
						case "2":				
							//(N_Sex)eems編碼與eipms有區別(eems 1男，2女 eipms 男,女)
							string A_Sex1=ds.Tables[table].Rows[E]["deputy_sex"].ToString().Trim();
							if(A_Sex1=="True")
								A_Sex1="男";
							else if(A_Sex1=="False")
								A_Sex1="女";
							
							string N_Birthday1=ds.Tables[table].Rows[E]["deputy_birthday"].ToString().Trim();
							if(N_Birthday1!="") 
								N_Birthday1=DateTime.Parse(N_Birthday1).ToShortDateString();

							// Uses p_address for Org_Addr, while the Audit1 row used r_address for
							// Fac_Addr.
							sqlAudit_NoListData=sqlAudit_NoListData+
								"\tInsert Audit_NoListData (List_No, Org_Name, Org_Tel, Org_Addr, Boss_Name, "+
								"Boss_Sex, Boss_ID, Boss_Birthday, EEMSIN)"+
								"\t\t"+				
								"Values ('"+List_NoAudit1.Trim()+"',\t\t\t\t'"							
								+ds.Tables[table].Rows[E]["name"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["tel"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["p_address"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["deputy_name"].ToString().Trim()+"',\t\t\t\t'"
								+A_Sex1+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["deputy_idno"].ToString().Trim()+"',\t\t\t\t'"
								+N_Birthday1+"','"
								+"1"												//eems為1
								+ "'\t)";
							break;
						default:
								break;
					}

					//APP全部Insert資料串連
					str_CtrList=AddSave+sqlRel+sqlAudit_NoListData;
					// Every executed batch is also shown, HTML-encoded, in Label1.
					Label1.Text+=Server.HtmlEncode(str_CtrList)+"<BR><BR>";
					//將資料新增至App DataBase中
					cn_APP.Open();
					// The finally block closes cn_APP even when the batch throws, but the
					// exception still ends the loop; rows already executed are not undone by this
					// method.
					try
					{
						dbCmd.Connection=cn_APP;
						dbCmd.CommandText=str_CtrList;
						dbCmd.ExecuteNonQuery();
					}
					finally { cn_APP.Close(); }
				}
			} //eemsWeb資料筆數
		}//function

		/// <summary>
		/// Looks up c_toxic.toxic_no by cname, using the first match; no match or an empty input
		/// returns "".
		/// </summary>
		private string ToxNO(string ToxCname)				// 對照列管原因代碼與中文
		{
			if(ToxCname.Trim()!="")
			{
				string ToxNo="\tSelect toxic_no From c_toxic Where cname = '"+ToxCname+"'\t";
				// The reader and then Public.cn are closed before returning.
				SqlDataReader dr=Public.DataRd(ToxNo);
				if(dr.Read())
					ToxCname =dr["toxic_no"].ToString();
				else
					ToxCname ="";		
				dr.Close();
				Public.cn.Close();
			}
			else ToxCname="";
			return ToxCname;
		}

		/// <summary>
		/// Same defaulting as Button4 but with a 7/1/2007 start, then hands the strings to
		/// savePunish1.
		/// </summary>
		private void Button7_Click(object sender, System.EventArgs e)
		{
			string DataST_1 = this.TextBox2.Text.ToString();		//查詢日期起始
			string DataET_1 = this.TextBox3.Text.ToString();		//查詢日期終止
			if(DataST_1=="" && DataET_1=="") 
			{
				DataST_1="7/1/2007";
				DataET_1=DateTime.Today.ToString();
			}
			else if(DataST_1!="" && DataET_1=="") 
				DataET_1=DateTime.Today.ToString();
			else if(DataST_1=="")
				DataST_1="7/1/2007";
			savePunish1(DataST_1,DataET_1);
		}

		//將EEMS的Penalty資料整批傳入Punish1中
		private void savePunish1(string ST,string ET)
		{
			#region 讀取 局隆指令資料
			// Works like saveAudit1 but on the penalty table and Punish1. An existing record is
			// matched by File_no equal to penalty_id, the same letter and a nonempty
			// inspection_id. New numbers use list type '2' and five digits. The related Audit1
			// List_No is looked up by inspection_id. Department 99 rows only get the lookup.
			string EStrMsg="";
			eemsWeb.TranToxic ws2=new eemsWeb.TranToxic();
			DataSet ds= ws2.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse(ST),DateTime.Parse(ET),out EStrMsg);
			string table="penalty";	//eemsTable
			string sqlRel="";
			#endregion

			#region Convert Date
			//為建制板頭號所需數值
			Label1.Text="";
			// The same three-digit year as in saveAudit1, for example 2024 gives "113".
			int ATYear =DateTime.Now.Year-1911;
			string CYear =("000"+ATYear.ToString());
					CYear=CYear.Substring(CYear.Length-3,3);

			#endregion
			for(int E=0;E<ds.Tables[table].Rows.Count;E++)
			{
				#region 建置變數
				EscapeRow(ds.Tables[table].Rows[E]);
				string department_id_1=ds.Tables[table].Rows[E]["department_id"].ToString().Trim();											//分局別id
				string sqlPunishListNo=""							//查詢稽查秉文號Code	
					,str_PunList="";
				string City="0";								//分局對照碼

				if(department_id_1!="00" && department_id_1!="90" && department_id_1!="91" && department_id_1!="92" &&
					department_id_1!="93" && department_id_1!="99"   
					)  
				  City=COU(department_id_1);					//當為各轄區時，取得對照碼

				//判斷App是否存有資料，有的話(同一的罰單編號)調出該編號
				//先放在AddSave Variable，等資料新增至Punish1_m後，再用SQL來刪除Punish1及Punish_NoListData的資料
				string List_NoPun1="";	
				// Rows whose inspection_id is empty or NULL never match, so they are always
				// treated as new.
				string strSQLPun1="Where isnull(A.File_no,'')='"+ds.Tables[table].Rows[E]["penalty_id"].ToString().Trim() +"'"+
					" And Left(A.Punish_No,1)='"+City+"'" +
					" and  isnull(inspection_id,'')<>'' ";
				string sqlPun1="Select * From Punish1 A "+strSQLPun1+" ";
				string EStrD="";
				string AddSave="";
				SqlDataReader dr=Public.DataRd(sqlPun1);
				if(dr.Read())
				{
					// Reusing this Punish_No means the replacement Punish1 row keeps its number
					// and no Audit_List number is reserved.
					List_NoPun1=dr["Punish_No"].ToString().Trim();

					//從Punish1搬至Punish1_m
					EStrD="\tInsert Into Punish1_m ("+
						"\t\t"+
						"Punish_No, List_No, Org_Type, Org_No, Punish_Date, Fact, Ill_Place, "+
						"\t\t"+
						"Punish_Money, Improve_Date, Punish_Type, Law1, Law2, Limit_Date, Place, File_No,"+
						"\t\t"+
						"Keyin_Name, Keyin_Date, Update_Date, Update_Name, A_D_Date, NoList_Notes,"+
						"\t\t"+
						"Punish_Type_Notes, DocNO, Org_Name, ProjectNo, inspection_id, "+
						//後面接資料刪除來源紀錄
						"\t\t"+
						"Del_Name,Del_Date,"+
						//從Punish_NoListData搬至Punish1_m
						"\t\t"+
						"Org_Tel, Org_Addr, Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday, "+
						"\t\t"+
						"N_Name, N_Sex, N_Id, N_Birthday, N_Addr, N_Tel, Punish_No1, Punish_No2, Punish_No3"+
						"\t\t"+
						")"+
						"\t\t"+
						"Select A.Punish_No, A.List_No, A.Org_Type, A.Org_No, A.Punish_Date, A.Fact, A.Ill_Place,"+
						"\t\t"+
						"A.Punish_Money, A.Improve_Date, A.Punish_Type, A.Law1, A.Law2, A.Limit_Date, A.Place, A.File_No,"+
						"\t\t"+
						"A.Keyin_Name, A.Keyin_Date, A.Update_Date, A.Update_Name, A.A_D_Date, A.NoList_Notes,"+
						"\t\t"+
						"A.Punish_Type_Notes, A.DocNo, A.Org_Name, A.ProjectNo, A.inspection_id,"+
						"\t\t"+
						"'資料重複自動刪除', getdate(),"+
						"\t\t"+
						"B.Org_Tel, B.Org_Addr, B.Boss_Name, B.Boss_Sex, B.Boss_ID, B.Boss_Birthday, "+
						"\t\t"+
						"B.N_Name, B.N_Sex, B.N_Id, B.N_Birthday, B.N_Addr, N_Tel, B.Punish_No1, B.Punish_No2, B.Punish_No3"+
						"\t\t"+
						"From Punish1 A"+
						"\t\t"+
						"Left Join Punish_NoListData B on A.Punish_No=B.Punish_No"+
						"\t"+	strSQLPun1;
					//刪除語法
					EStrD =EStrD+"Delete Punish1 Where Punish_No='"+List_NoPun1+"' ";
					// The delete statements come after the Punish1_m insert, because that insert
					// reads the rows they remove.
					EStrD =EStrD+"Delete Punish_NoListData Where Punish_No='"+List_NoPun1+"' ";
					AddSave=EStrD;
				}
				dr.Close();
				#endregion
				//非99分局時，進行板頭號產生及新Punish1
				if(department_id_1!="99")
				{
					string sqlPunish_NoListData="";
					//判斷稽查秉內相同年度，相同type是否存有資料。注意:年度以eems為主且為3碼格式
					if(List_NoPun1=="")
					{

						// Type '2' numbers are counted separately from the type '1' inspection
						// numbers, within the same letter and year.
						sqlPunishListNo="Select  MAX(List_Num) as Max_Num From Audit_list"+
							"\t\t"+						
							"Where List_no='"+City+"' "+
							"and  List_Year='"+CYear+"' "+
							"and List_Type='2'"+
							"\t";
						SqlDataReader drListNo=Public.DataRd(sqlPunishListNo);
						string str_PunishList="";
						if(drListNo.Read())
							str_PunishList=drListNo["Max_Num"].ToString().Trim();
						drListNo.Close();
						string sqlPunListNo="00001";
						if(str_PunishList!=null && str_PunishList!="")
						{
							// Max_Num "00041" gives 42, "00042", and Punish_No
							// letter+"2"+year+"00042" (e.g. "A211300042"); with no rows it gives
							// "00001".
							int P=int.Parse(str_PunishList)+1;
							sqlPunListNo="0000"+P.ToString();
							sqlPunListNo=sqlPunListNo.Substring(sqlPunListNo.Length-5,5);
							List_NoPun1=City+"2"+CYear+sqlPunListNo.Substring(sqlPunListNo.Length-5,5);
						}
						else
							List_NoPun1=City+"2"+CYear+sqlPunListNo.Substring(sqlPunListNo.Length-5,5);
						
						// Positional insert reserving the number, with type '2'.
						AddSave="Insert Audit_List Values('"+City+"','"+CYear+		//新建表頭號
							"','"+sqlPunListNo+"','2')";
					}
					
					//查出稽查秉文號Code
					sqlPunishListNo="Select List_No From Audit1 "+
						"\tWhere Inspection_id='"+ds.Tables[table].Rows[E]["inspection_id"].ToString().Trim()+"'\t";
					// Finds the inspection's List_No in Audit1. Audit1 rows written by saveAudit1
					// carry Inspection_id, so a penalty links only if its inspection is already
					// there; otherwise List_No is stored as "".
					SqlDataReader drPList=Public.DataRd(sqlPunishListNo);
					string AuditListNo="";
					if(drPList.Read())
						AuditListNo=drPList["List_No"].ToString().Trim();
					drPList.Close();

					#region 日期格式轉換
					//稽查日期
					string SPDate=RDate(ds.Tables[table].Rows[E]["inspection_datetime_s"].ToString().Trim(),"2");
					//限改日期
					string LimitExDate=RDate(ds.Tables[table].Rows[E]["improve_deadline"].ToString().Trim(),"3");
					//韌性會辯期限
					string ENewCREDate=null;
					//keyindate
					string KeyinDate=RDate(ds.Tables[table].Rows[E]["create_datetime"].ToString().Trim(),"4");
					//LastTimeDate
					string LastTimeDate=RDate(ds.Tables[table].Rows[E]["last_create_datetime"].ToString().Trim(),"4");
					//Addoptdate
					string AddoptDate=RDate(ds.Tables[table].Rows[E]["penalty_build_date"].ToString().Trim(),"3");
					//檢測放棄情形
					string CheckMonitors="";
					// Same rule as Check_Sign in saveAudit1. The dates above use RDate types 2, 3
					// and 4, and an empty source date gives "". ENewCREDate is null, which string
					// concatenation turns into an empty quoted Limit_Date.
					if(ds.Tables[table].Rows[E]["control_id"].ToString().Trim() == "1") CheckMonitors="3";
					else if(ds.Tables[table].Rows[E]["control_id"].ToString().Trim() != "") 
						CheckMonitors="1";
					else CheckMonitors="2";

					#endregion
					
					#region 法條處理
					//法條處理
					string ENewState0602="";
					string TLaw="";
					int Lawref=0;
					string[] strCheck={"條","項","款"};
					string[] Law={"",""};
					// Reduces each law text to "article;item;clause" numbers, taking
					// penalty_transgress_law first and penalty_plaw second.
					for (int kj=0;kj<2;kj++)		//項目
					{
						TLaw="";
						if(kj==0)
							ENewState0602=ds.Tables[table].Rows[E]["penalty_transgress_law"].ToString().Trim();
						else
							ENewState0602=ds.Tables[table].Rows[E]["penalty_plaw"].ToString().Trim();
						if(ENewState0602!="")
						{
							// Text with no '第' yields "". Otherwise everything before the first
							// '第' is dropped, and the remaining pieces are joined with no
							// separator.
							string[] ArrayLaw=ENewState0602.Split('第');
							if(ArrayLaw.Length>1)
							{
								ENewState0602=string.Join("",ArrayLaw,1,ArrayLaw.Length-1);
								for(int kj2=0;kj2<=2;kj2++)
								{
									// Takes the text before 條, then before 項, then before 款, and
									// removes each marker as it goes. "第5條第2項" becomes "5條2項",
									// then "5;2;". A missing marker contributes nothing, but its
									// separator is still added.
									Lawref=ENewState0602.IndexOf(strCheck[kj2]);
									if(Lawref>-1)
									{
										TLaw=TLaw+ENewState0602.Substring(0,Lawref);
										ENewState0602=ENewState0602.Remove(0,Lawref+1);
									}
									if(kj2!=2) TLaw=TLaw+";";
								}
							}
						}
						Law[kj]=TLaw;
					}
					#endregion

					#region 是否為其他案件
					//是否為其他案件
					string ERemarks2="";
					// Empty control_id is written as an unquoted SQL null into Org_No; otherwise
					// it is a quoted string. In the Punish1 insert that follows, Punish_Type is
					// always '11', Place is NULL, File_No and penalty_id both get penalty_id, and
					// EEMSIN is '1'.
					if(ds.Tables[table].Rows[E]["control_id"].ToString().Trim()=="") ERemarks2="null";
					else ERemarks2="'"+ds.Tables[table].Rows[E]["control_id"].ToString().Trim()+"'";
					#endregion

					//新增Punish1語法
					sqlRel="\tInsert Punish1(Punish_No, List_No, Org_Type, Org_No, Punish_Date, "+
						"\t\t"+
						"Fact, Ill_Place, Punish_Money, Improve_Date, Punish_Type, Law1, Law2, Limit_Date, Place,  "+
						"\t\t"+
						"File_No, Keyin_Name, Keyin_Date, Update_date, Update_Name, NoList_Notes , Punish_Type_Notes, "+
						"\t\t"+
						"A_D_Date, DocNo ,inspection_id, penalty_id, EEMSIN) "+	
						"\t\tValues('"+List_NoPun1+"','"+AuditListNo+"','"
						+CheckMonitors+"',\t\t\t"
						+ERemarks2+",'"
						+SPDate+"',\t\t\t'"

						+ds.Tables[table].Rows[E]["transgress_state"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["transgress_place"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["penalty_money"].ToString().Trim()+"',\t\t\t'"
						+LimitExDate+"','11',\t\t\t'"

						+Law[0]+"','"	
						+Law[1]+"',\t\t\t'"		
						+ENewCREDate+"',NULL,\t\t\t'"

						+ds.Tables[table].Rows[E]["penalty_id"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["creator_name"].ToString().Trim()+"',\t\t\t'"
						+KeyinDate+"','"
						+LastTimeDate+"',\t\t\t'"

						+ds.Tables[table].Rows[E]["last_creator_name"].ToString().Trim()+"',NULL,\t\t\t'"	//NoList_Notes
						+ds.Tables[table].Rows[E]["gist_add"].ToString().Trim()+"',\t\t\t'"
						+AddoptDate+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["document_no"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["inspection_id"].ToString().Trim()+"',\t\t\t'"
						+ds.Tables[table].Rows[E]["penalty_id"].ToString().Trim()+"',\t\t\t'"
						+"1'"+ ")";			//eems為1

					//稽查對象或人
					switch(CheckMonitors)		//當場沒有對象(單位/人)
					{
						// CheckMonitors "1" adds no detail row; "3" adds person fields and "2"
						// adds organisation and deputy fields. Both store CheckMonitors as
						// Org_Type.
						case "1":
							break;
						case "3":
							string A_Sex=ds.Tables[table].Rows[E]["sex"].ToString().Trim();
							if(A_Sex=="True")
								A_Sex="男";
							else if(A_Sex=="False")
								A_Sex="女";
							string N_Birthday=ds.Tables[table].Rows[E]["birthday"].ToString().Trim();
							if(N_Birthday!="") 
								N_Birthday=DateTime.Parse(N_Birthday).ToShortDateString();
							// Unlike the Audit_NoListData insert, this one has no EEMSIN column.
							sqlPunish_NoListData=sqlPunish_NoListData+
								"Insert Punish_NoListData (Punish_No, Org_Type, N_Name, "+
								"N_Sex, N_ID, N_Birthday, N_Tel, N_Addr)"+
								"\t\tValues ('"+List_NoPun1+"','"							
								+CheckMonitors+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["name"].ToString().Trim()+"',\t\t\t\t'"
								+A_Sex+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["idno"].ToString().Trim()+"',\t\t\t\t'"
								+N_Birthday+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["tel"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["r_address"].ToString().Trim()+
								"'\t)";
							break;
						case "2":
							string B_Sex=ds.Tables[table].Rows[E]["deputy_sex"].ToString().Trim();
							if(B_Sex=="True")
								B_Sex="男";
							else if(B_Sex=="False")
								B_Sex="女";
							string NBirthday=ds.Tables[table].Rows[E]["deputy_birthday"].ToString().Trim();
							if(NBirthday!="") 
								NBirthday=DateTime.Parse(NBirthday).ToShortDateString();
							// Uses p_address for Org_Addr and deputy fields for Boss_*; birthdays
							// are reformatted only when nonempty.
							sqlPunish_NoListData=sqlPunish_NoListData+
								"Insert Punish_NoListData (Punish_No, Org_Type, Org_Name, Org_Tel, Org_Addr,"+
								"\t\t"+
								"Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday)"+
								"\t\tValues ('"+List_NoPun1+"','"							
								+CheckMonitors+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["name"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["tel"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["p_address"].ToString().Trim()+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["deputy_name"].ToString().Trim()+"',\t\t\t\t'"
								+B_Sex+"',\t\t\t\t'"
								+ds.Tables[table].Rows[E]["deputy_idno"].ToString().Trim()+"',\t\t\t\t'"
								+NBirthday+
								"'\t)";
							break;
						default:
							break;
					}

					//APP全部Insert資料串連
					str_PunList=AddSave+sqlRel+sqlPunish_NoListData;
					// The batch order is AddSave, then Punish1, then Punish_NoListData; each batch
					// is shown in Label1 before it runs.
					Label1.Text+=Server.HtmlEncode(str_PunList)+"<BR>";
					//將資料新增至App DataBase中
					cn_APP.Open();
					// As in saveAudit1, cn_APP is closed even on failure, and an exception stops
					// the remaining rows.
					try
					{
						dbCmd.Connection=cn_APP;
						dbCmd.CommandText=str_PunList;
						dbCmd.ExecuteNonQuery();
					}
					finally { cn_APP.Close(); }
				}
			}//eemsWeb資料筆數
		}//function

		/// <summary>
		/// Formats a date string five ways and returns "" for empty input or an unknown type. Its
		/// year is the Gregorian year minus 1911, padded to three digits. D is parsed with the
		/// server culture each time a part is needed.
		/// </summary>
		private string RDate(string D, string type)
		{
			string str="";
			if(D!="")
			{
				string Year ="";
				string Month="";
				string Day="";
				string Hour="";
				string Min="";
				string Sec="";
				// "2024/3/5 14:07:09" gives "113", "03", "05", "14", "07" and "09". Type 2 gives
				// "11303051407", type 3 "1130305", and type 4 "2024-03-05 14:07:09".
				Year="00"+(DateTime.Parse(D).Year-1911).ToString();
				Year=Year.Substring(Year.Length-3,3);
				Month="00"+DateTime.Parse(D).Month.ToString();
				Month=Month.Substring(Month.Length-2,2);
				Day="00"+DateTime.Parse(D).Day.ToString();
				Day=Day.Substring(Day.Length-2,2);
				Hour="00"+DateTime.Parse(D).Hour.ToString();
				Hour=Hour.Substring(Hour.Length-2,2);
				Min="00"+DateTime.Parse(D).Minute.ToString();
				Min=Min.Substring(Min.Length-2,2);
				Sec="00"+DateTime.Parse(D).Second.ToString();
				Sec=Sec.Substring(Sec.Length-2,2);
				switch(type)
				{
					case "1":
						str=DateTime.Parse(D).ToShortDateString();
						break;
					case "2":		//系統日期(年月日時分)
						str=Year+Month+Day+Hour+Min;
						break;
					case "3":		//系統日期1110914(年月日)
						str=Year+Month+Day;
						break;
					case "4":		//系統日期2005/11/07 17:28:00
						str=DateTime.Parse(D).Year+"-"+
							Month+"-"+
							Day+" "+
							Hour+":"+
							Min+":"+
							Sec;
						break;
					default:
						break;
				}
			}
			return str;
		}

		/// <summary>
		/// Maps two-digit department codes "01"–"25" to single letters, which are not in
		/// alphabetical order; any other code returns "". The letter becomes the first character of
		/// List_No and Punish_No, and lookups filter on it with Left(...,1), so changing a mapping
		/// stops existing records from matching.
		/// </summary>
		private string COU (string city)
        {
			string row3=""; 
			string str=city.Trim();
			switch(str)
			{
				case "01":
					row3="A";
					break;
				case "02":
					row3="E";
					break;
				case "03":
					row3="C";
					break;
				case "04":
					row3="O";
					break;
				case "05":
					row3="B";
					break;
				case "06":
					row3="I";
					break;
				case "07":
					row3="D";
					break;
				case "08":
					row3="F";
					break;
				case "09":
					row3="G";
					break;
				case "10":
					row3="H";
					break;
				case "11":
					row3="J";
					break;
				case "12":
					row3="K";
					break;
				case "13":
					row3="L";
					break;
				case "14":
					row3="N";
					break;
				case "15":
					row3="M";
					break;
				case "16":
					row3="P";
					break;
				case "17":
					row3="Q";
					break;
				case "18":
					row3="R";
					break;
				case "19":
					row3="S";
					break;
				case "20":
					row3="T";
					break;
				case "21":
					row3="V";
					break;
				case "22":
					row3="U";
					break;
				case "23":
					row3="X";
					break;
				case "24":
					row3="W";
					break;
				case "25":
					row3="Z";
					break;
				default:
					row3="";
					break;
			}
			return 	row3;
		}

		/// <summary>
		/// Clears TextBox1, TextBox2 and Label1; TextBox3 keeps its value.
		/// </summary>
		private void Button8_Click(object sender, System.EventArgs e)
		{
			TextBox1.Text="";
			TextBox2.Text="";
			Label1.Text="";
		}

		private void Button9_Click(object sender, System.EventArgs e)
		{
			// Shows the eemsWeb "Toxic" table for the typed range in DataGrid1, with 7/1/2007 as
			// the default start.
			string EmsStrMsg="";
			eemsWeb.TranToxic ws2=new eemsWeb.TranToxic();	
			string DataST = this.TextBox2.Text.ToString();		//查詢日期起始
			string DataET = this.TextBox3.Text.ToString();		//查詢日期終止
			if(DataST=="" && DataET=="") 
			{
				DataST="7/1/2007";
				DataET=DateTime.Today.ToString();
			}
			else if(DataST!="" && DataET=="") 
				DataET=DateTime.Today.ToString();
			else if(DataST=="")
				DataST="7/1/2007";
			DataSet ds= ws2.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse(DataST),DateTime.Parse(DataET),out EmsStrMsg);
				this.DataGrid1.DataSource =ds.Tables["Toxic"];                 
				this.DataGrid1.DataBind();
		}

		//返回
		private void Button10_Click(object sender, System.EventArgs e)
		{
			// Leaves this page for AP.aspx.
			Response.Redirect("AP.aspx");		
		}

		private void Button11_Click(object sender, System.EventArgs e)
		{
			// Same defaulting as Button7, then hands the strings to saveCriminate.
			string DataST_1 = this.TextBox2.Text.ToString();		//查詢日期起始
			string DataET_1 = this.TextBox3.Text.ToString();		//查詢日期終止
			if(DataST_1=="" && DataET_1=="") 
			{
				DataST_1="7/1/2007";
				DataET_1=DateTime.Today.ToString();
			}
			else if(DataST_1!="" && DataET_1=="") 
				DataET_1=DateTime.Today.ToString();
			else if(DataST_1=="")
				DataST_1="7/1/2007";
			saveCriminate(DataST_1,DataET_1);
			
		}

		//將EIPMS刑事案件處理資料組成Criminate語法並顯示
		private void saveCriminate(string ST,string ET)
		{
			#region 讀取 局隆指令資料
			// Builds, for each eipmsWeb Criminate row, a batch that logs and deletes any existing
			// Criminate record for the same department_id and inserts the new row. The batch is
			// only shown in Label1; nothing here executes it.
			string EStrMsg="";
			eipmsWeb.TranToxic ws2=new eipmsWeb.TranToxic();
			DataSet ds= ws2.TranDataByDate("YOUR_ACCOUNT_ID","YOUR_PASSWORD",DateTime.Parse(ST),DateTime.Parse(ET),out EStrMsg);
			string table="Criminate";	//eemsTable
			#endregion

			#region 建置變數
			Label1.Text="";
			for(int E=0;E<ds.Tables[table].Rows.Count;E++)
			{
				EscapeRow(ds.Tables[table].Rows[E]);

				#region 變數宣告
				// ColName and ColContent are built from this one array, so the bracketed column
				// names and quoted values stay in the same order; a DBNull value becomes ''.
				string[] Colum={"department_id"
									,"inspection_id"
									,"inspection_no"
									,"penalty_id"
									,"criminate_id"
									,"base_id"
									,"base_serial"
									,"car_id"
									,"criminate_no"
									,"criminate_date"
									,"execute_id"
									,"transgress_face"
									,"nopenalty_date"
									,"nopenalty_reason"
									,"creator"
									,"create_datetime"
									,"create_department_id"
									,"create_office_id"
									,"last_creator"
									,"last_create_datetime"
									,"last_create_department_id"
									,"last_create_office_id"
									,"penalty_money"
									,"pollution_id"
									,"pollution_code"
									,"deliver_kind_id"
									,"deliver_date"
									,"deliver_other"
									,"relationship"
									,"relationship_name"
									,"statement_datetime"
									,"statement_bringup"
									,"statement_no"
									,"statement_content"
									,"statement_result_id"
									,"statement_notify_date"
									,"statement_notify_no"
									,"statement_date_1"
									,"statement_date_2"
									,"statement_days"
									,"inspection_build_department_id"
				};
				string ColName="";
				string ColContent=""; 
				for(int i1=0;i1<Colum.Length;i1++)
				{
					if(ColName!="")ColName+=",";
					ColName+="["+Colum[i1]+"]";
					if(ColContent!="")ColContent+=",";
					ColContent+="'"+ds.Tables[table].Rows[E][Colum[i1]].ToString()+"'";
				}
				#endregion

					#region Main Table
					// The existing record is matched on department_id alone, so every Criminate
					// row of that department is logged and removed.
					string sqlCriminate="Select * From Criminate Where "+
										"department_id='"+ds.Tables[table].Rows[E]["department_id"].ToString()+
										"'\t";
						SqlDataReader dr=Public.DataRd(sqlCriminate);
					string EStrD=""; //eems table的每筆刪除對應表
					if(dr.Read())
					{
						// Copies the current rows into Criminate_Log with getdate() as mod_date,
						// and only then deletes them.
						EStrD="Insert Into Criminate_Log ("+
							ColName+
							",mod_date)"+
							"\tselect "+ColName+",getdate() "+
							"\tfrom Criminate Where "+
							"department_id='"+ds.Tables[table].Rows[E]["department_id"].ToString()+"'\t";
						EStrD =EStrD+																//先Insert
									"delete Criminate Where department_id='"+ds.Tables[table].Rows[E]["department_id"].ToString()+"'"+
									"\t";
					}
					dr.Close();	

					// The insert is always appended, whether or not an older record was found.
					EStrD+="\tInsert Criminate ("+ColName+")Values("+ColContent+")";
					


					#endregion




				Label1.Text+=Server.HtmlEncode(EStrD)+"<BR>";
					
			}
			
			#endregion
		}

		private void Button12_Click(object sender, System.EventArgs e)
		{
			// Panel1 is made visible only when the trimmed text equals the fixed code; nothing
			// here hides it again.
			string T=this.TextBox4.Text.Trim();
			if(T=="YOUR_PANEL_CODE")
				this.Panel1.Visible=true;
		}

	}
}
