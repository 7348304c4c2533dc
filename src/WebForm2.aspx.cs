/*
 * Copies yesterday's inspection and penalty records from the eemsWeb.TranToxic service into local
 * SQL Server tables. When the page loads, the same one-day range goes first to saveAudit1 and then
 * to savePunish1. Each method works row by row: it picks a one-letter region prefix, looks for an
 * existing local record to archive and delete, builds or reuses a serial number, maps the
 * service's codes and flags to local values, and sends one batch of concatenated SQL. Both methods
 * share the cn_APP connection and the dbCmd command, and they use the Public helper for lookups.
 * Audits must be saved before penalties, because each penalty looks up the List_No of its audit.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using TEST4.eemsWeb;


namespace TEST4
{
	/// <summary>
	/// WebForm2 的摘要描述。
	/// </summary>
	public class WebForm2 : System.Web.UI.Page
	{
        /// <summary>
        /// Both save methods write through this connection. It is opened just before each row's
        /// batch and closed in a finally block, so it is never left open between rows. dbCmd is
        /// reused, and its Connection and CommandText are set again before every execution.
        /// </summary>
        SqlConnection cn_APP = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["tox_99"]);
        SqlCommand dbCmd = new SqlCommand();

	
		/// <summary>
		/// Runs on every load of the page with no user input. Each request imports one fixed
		/// window: the day before the server's current date.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            // Start and end are both yesterday at midnight. They are turned into strings here and
            // parsed back with DateTime.Parse in the save methods, so both steps use the server's
            // current culture format.
            string st = System.DateTime.Today.AddDays(-1).ToString();
            string et = System.DateTime.Today.AddDays(-1).ToString();
  
            // Audits must come first: savePunish1 looks up Audit1.List_No by inspection_id, and
            // that lookup can only find audit rows that are already stored.
            saveAudit1(st, et);
            savePunish1(st, et);
            
		}


		#region Web 表單設計工具產生的程式碼
		/// <summary>
		/// InitializeComponent is the only place that attaches Page_Load to the Load event. If this
		/// call is removed, the import never runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此為 ASP.NET Web 表單設計工具所必須的呼叫。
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion



        /// <summary>
        /// Imports the "Toxic" table of the service result into Audit1, plus Audit_NoListData for
        /// rows that are not internally controlled. For each row it builds one SQL batch in this
        /// order: archive and delete any earlier copy (or claim a new Audit_List serial), insert
        /// Audit1, insert the optional detail row. It then runs the batch on cn_APP.
        /// </summary>
        private void saveAudit1(string ST, string ET)
        { 
            string Msg = "";//回應錯誤訊息
            eemsWeb.TranToxic TranToxData = new eemsWeb.TranToxic();
            // The service's message text goes into Msg and is not read afterwards. If the Toxic
            // table is missing from the DataSet, the loop below throws.
            DataSet tt1 = TranToxData.TranDataByDate("YOUR_ACCOUNT_ID", "YOUR_PASSWORD", DateTime.Parse(ST), DateTime.Parse(ET), out Msg);
            string TabName = "Toxic";
            string RList_No = "";

            // Builds a three-digit year string from the current year minus 1911, left-padded with
            // zeros. For example, 2024 gives "113". This uses DateTime.Now, not the imported
            // range.
            string List_Year = (DateTime.Now.Year - 1911).ToString();
            List_Year = "000" + List_Year;
            List_Year = List_Year.Substring(List_Year.Length - 3, 3);

            #region for
            string List_No, Check_type, DEL_SQLStr, SQLString, WhereStr, AddSave, SQLString_Ins, SQLString_EXEC;
            SqlDataReader rd;

            // Each service row is handled on its own and sends its own batch. A failure on one row
            // throws out of the loop, and rows already committed stay in place.
            for (int i = 0; i < tt1.Tables[TabName].Rows.Count; i++)
            {
                // Departments 00, 90–93 and 99 all share the prefix "0". Other codes go through
                // COU, which returns one letter, or "" for an unknown code. This prefix starts
                // every List_No and scopes both the duplicate lookup and the serial counter.
                if (tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "00" 
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "90"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "91"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "92"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "93"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "99")
                { RList_No = "0"; }
                else { RList_No = COU(tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim()); }


                #region 刪除
                AddSave = "";
                // An existing audit is matched by inspection_id together with the first character
                // of List_No. The same inspection under a different prefix is treated as a new
                // record. WhereStr is reused inside the archive INSERT…SELECT below.
                List_No = ""; WhereStr = " Where isnull(A.inspection_id,'')='" + SqlText(tt1.Tables[TabName].Rows[i]["inspection_id"].ToString()) + "'" + "\t And Left(A.List_No,1)='" + RList_No + "'  ";
                SQLString = "Select * From Audit1 A " + WhereStr + " ";
                DEL_SQLStr = ""; Msg = "";
                rd = Public.DataRd(SQLString);
                // Only the first matching row is archived. Its List_No is kept, so a re-imported
                // inspection is inserted again under the same number instead of using up a new
                // serial.
                if (rd.Read())
                {
                    List_No = SqlText(rd["List_No"].ToString().Trim());
                    // Copies the old Audit1 row, and its Audit_NoListData columns through a left
                    // join, into Audit1_m. It adds a fixed deletion note as Del_Name and getdate()
                    // as Del_Date. The copy must come before the deletes that follow in the same
                    // batch.
                    DEL_SQLStr = "\tInsert Into Audit1_m (" +
                         "\t\tList_No, Org_Type, Org_No, Fac_Name, Fac_Addr, Fac_Tel," +
                         "\t\tAudit_Date, Audit_Type, Audit_Other, Audit_Case, Type_Item, " +
                         "\t\tAudit_Item, Sample, Obj_Name, Obj_Amt, Result, Fact_Other, Illegal, " +
                         "\t\tCheck_Fac, File_No, Audit_Name, Keyin_Name, Keyin_Date, Update_Date, " +
                         "\t\tUpdate_Name, C_Way, Check_Sign, ProjectNo, Op_Status, Audit_Status, MarkMen, " +
                         "\t\tOpMen, ReMen, TranMen, PeoMen, Toxic_No, Fact, AuditMember_Name, Fac_no," +
                         "\t\tInspection_condition_id, Inspection_id," +
                         "\t\tDel_Name, Del_Date, " +
                         "\t\tOrg_Name, Org_Tel, Org_Addr, Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday, " +
                         "\t\tN_Name, N_Sex, N_ID, N_Birthday, N_Tel, N_Addr, Org_No1, Org_No2, Org_No3, EEMSIN" +
                         "\t\t)" +
                         "\t\tSelect" +
                         "\t\tA.List_No, A.Org_Type, A.Org_No, A.Fac_Name, A.Fac_Addr, A.Fac_Tel," +
                         "\t\tA.Audit_Date, A.Audit_Type, A.Audit_Other, A.Audit_Case, A.Type_Item, " +
                         "\t\tA.Audit_Item, A.Sample, A.Obj_Name, A.Obj_Amt, A.Result, A.Fact_Other, A.Illegal, " +
                         "\t\tA.Check_Fac, A.File_No, A.Audit_Name, A.Keyin_Name, A.Keyin_Date, A.Update_Date, " +
                         "\t\tA.Update_Name, A.C_Way, A.Check_Sign, A.ProjectNo, A.Op_Status, A.Audit_Status, A.MarkMen, " +
                         "\t\tA.OpMen, A.ReMen, A.TranMen, A.PeoMen, A.Toxic_No, A.Fact, A.AuditMember_Name, A.Fac_no, " +
                         "\t\tA.Inspection_condition_id, A.Inspection_id," +
                         "\t\t'資料重複自動刪除',getdate()," +
                         "\t\tB.Org_Name, B.Org_Tel, B.Org_Addr, B.Boss_Name, B.Boss_Sex, B.Boss_ID, B.Boss_Birthday, " +
                         "\t\tB.N_Name, B.N_Sex, B.N_ID, B.N_Birthday, B.N_Tel, B.N_Addr, B.Org_No1, B.Org_No2, B.Org_No3, A.EEMSIN" +
                         "\t\tFrom Audit1 A" +
                         "\t\tLeft Join Audit_NoListData B on A.List_No=B.List_No" + "\t" + WhereStr;

                    // Both deletes use the List_No that was read. Audit_NoListData is cleared too,
                    // so the detail insert later in the batch does not leave two detail rows for
                    // one audit.
                    DEL_SQLStr += "\tdelete Audit1" +
                        "\tWhere List_No='" + List_No + "'" +
                        "\t";
                    DEL_SQLStr += "\tdelete Audit_NoListData" +
                        "\tWhere List_No='" + List_No + "'" +
                        "\t";
                    // AddSave is executed only inside the department-99 check below. For a 99 row,
                    // the lookup runs but nothing is archived, deleted or inserted.
                    AddSave = DEL_SQLStr;
                }
                rd.Close();
                Public.cn.Close();
                #endregion

                // Department 99 rows are skipped for writing. Every other row gets a full Audit1
                // insert.
                if (tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() != "99")
                {
                    string N_SQLStr = "", List_Num, Max_Num, Illegal = "", State0701 = "", Sex, State010, NewState010, LastState010,
                        CaseTime0, Keyin_Date = "", Update_Date = "", State1400 = "", Audit_Status = "", Inspection = "", Sample_State = "",
                        State1005 = "", State1103 = "", State0301, State0301Other, State0301Mark, Toxic_No;
                    // An empty List_No means no earlier record was found, so a new serial is taken
                    // from Audit_List for this prefix, year and List_Type '1'.
                    if (List_No == "")
                    {
                        //找出流水號
                        SQLString = "Select  MAX(List_Num) as Max_Num From Audit_list" +
                        "\t\tWhere List_no='" + RList_No + "' and  " +
                        " List_Year='" + List_Year + "' and List_Type='1'" + "\t";
                        SqlDataReader rd1 = Public.DataRd(SQLString);
                        Max_Num = "";
                        // MAX over no rows gives NULL, which reads back as "". That empty value
                        // chooses the first-serial branch below.
                        if (rd1.Read())
                        { Max_Num = rd1["Max_Num"].ToString().Trim(); }
                        rd1.Close();
                        // Default for a prefix's first record in a year: List_Num "00001" and
                        // List_No suffix "0001".
                        List_Num = "000" + "01";
                        string ListNum_For_Insert = "0001";
                        // Example: the stored max "7" becomes 8, the padded strings are "00008",
                        // List_No becomes prefix + "11" + "113" + "0008", and List_Num becomes
                        // "00008". A non-numeric max makes int.Parse throw.
                        if (Max_Num != null && Max_Num != "")
                        {
                            Max_Num = (int.Parse(Max_Num) + 1).ToString();
                            ListNum_For_Insert = "0000" + Max_Num;
                            List_Num = "0000" + Max_Num;

                            //沒有文號,以流水號為文號
                            List_No = RList_No + "11" + List_Year + ListNum_For_Insert.Substring(ListNum_For_Insert.Length - 4, 4);
                            // List_No carries the last four digits of the serial, and Audit_List
                            // stores the last five.
                            List_Num = List_Num.Substring(List_Num.Length - 5, 5);
                        }
                        else
                        {//沒有文號,以流水號為文號
                            List_No = RList_No + "11" + List_Year + ListNum_For_Insert;
                        }
                        // The Audit_List row claims the serial. It only becomes durable when the
                        // batch runs, so the MAX read and this insert are two separate steps.
                        AddSave = "Insert Audit_List Values('" + RList_No
                            + "','" + List_Year + "','" + List_Num + "','1')";
                    }


                    #region 稽查手段
                    Illegal = ""; State010 = ""; NewState010 = ""; LastState010 = "";
                    // Reads flags state0101 to state0108 and builds a comma list of codes. Flag 3
                    // is moved to the end as "8". Example: flags 1, 3 and 5 give NewState010 "1,5"
                    // and LastState010 "8", which combine to "1,5,8". Flag 3 alone gives just "8".
                    for (int j = 1; j <= 8; j++)
                        if (tt1.Tables[TabName].Rows[i]["state010" + j + ""].ToString().Trim() == "True")
                        {
                            // State010 is cleared first, so flag 3 adds nothing to NewState010.
                            // That is also why no comma is written for j == 3.
                            State010 = "";
                            if (NewState010 != "" && j != 3) NewState010 += ",";
                            switch (j)
                            {
                                case 1:
                                    State010 = "1"; break;
                                case 2:
                                    State010 = "2"; break;
                                case 3:
                                    LastState010 += "8"; break;
                                case 4:
                                    State010 = "3"; break;
                                case 5:
                                    State010 = "4"; break;
                                case 6:
                                    State010 = "5"; break;
                                case 7:
                                    State010 = "6"; break;
                                case 8:
                                    State010 = "7"; break;
                            }
                            NewState010 += State010;
                        }
                    // A comma is added only when both parts are non-empty, so the result never
                    // starts or ends with a comma.
                    if (NewState010 != "" && LastState010 != "") LastState010 = "," + LastState010;
                    State010 = NewState010 + LastState010;     
                    #endregion

                    #region Date
                    // The inspection start time becomes a 3-digit year + MMddHHmm string through
                    // RDate type "2". An empty value stays empty.
                    CaseTime0 = tt1.Tables[TabName].Rows[i]["inspection_datetime_s"].ToString().Trim();
                    if (CaseTime0 != "")
                        CaseTime0 = this.RDate(CaseTime0, "2");
                    #endregion

                    #region 專業代號
                    // Org_Type follows control_id: "1" gives "3", any other non-empty value gives
                    // "1", and an empty value gives "2". This value also chooses which detail
                    // insert is built later.
                    if (tt1.Tables["toxic"].Rows[i]["control_id"].ToString().Trim() == "1") Check_type = "3";
                    else if (tt1.Tables["toxic"].Rows[i]["control_id"].ToString().Trim() != "") Check_type = "1";
                    else Check_type = "2";
                    #endregion

                    #region 發現違法人員
                    // Illegal is "有" for True and "無" for False. Any other value leaves it empty.
                    if (tt1.Tables[TabName].Rows[i]["state0201"].ToString().Trim() == "True") Illegal = "有";
                    else if (tt1.Tables[TabName].Rows[i]["state0201"].ToString().Trim() == "False") Illegal = "無";
                    #endregion
                    #region 查核計畫
                    // Combines the two plan flags into "1", "2", "1,2" or "".
                    if (tt1.Tables[TabName].Rows[i]["state0701"].ToString().Trim() == "True") State0701 = "1";
                    if (tt1.Tables[TabName].Rows[i]["state0702"].ToString().Trim() == "True") { if (State0701 != "") State0701 += ","; State0701 += "2"; }
                    #endregion
                    #region Keyin_Date
                    // Values that are not empty are parsed and reduced to a short date string in
                    // the server culture. The Update_Date block below reads the same
                    // create_datetime column.
                    Keyin_Date = tt1.Tables[TabName].Rows[i]["create_datetime"].ToString().Trim();
                    if (Keyin_Date != "") Keyin_Date = DateTime.Parse(Keyin_Date).ToShortDateString();
                    #endregion
                    
                    #region Update_Date
                    Update_Date = tt1.Tables[TabName].Rows[i]["create_datetime"].ToString().Trim();
                    if (Update_Date != "") Update_Date = DateTime.Parse(Update_Date).ToShortDateString();
                    #endregion
                    #region 檢測方式
                    // Only the first true flag among state1401 to state1404 is kept. Setting j to
                    // 4 ends the loop. If no flag is true, State1400 stays "".
                    for (int j = 1; j <= 4; j++)
                        if (tt1.Tables[TabName].Rows[i]["state140" + j + ""].ToString().Trim() == "True") { State1400 = j.ToString().Trim(); j = 4; }
                    #endregion

                    #region 複查合格
                    // Only "0" means 合格. Any other value, including empty, is stored as 不合格.
                    string Cond_Result = tt1.Tables[TabName].Rows[i]["condition_dopenalty"].ToString().Trim();
                    if (Cond_Result == "0") Cond_Result = "合格";
                    else Cond_Result = "不合格";
                    #endregion

                    #region 查閱
                    // Three flags (state0901, state0902, state1112) are each turned into Y for
                    // "1", N for "0", or "-" otherwise, and joined with ";". Example: "1", "0", ""
                    // gives "Y;N;-".
                    string State0901 = tt1.Tables[TabName].Rows[i]["state0901"].ToString().Trim();
                    if (State0901 == "0") Inspection = "N"; else if (State0901 == "1") Inspection = "Y"; else Inspection = "-";
                    State0901 = tt1.Tables[TabName].Rows[i]["state0902"].ToString().Trim();
                    if (State0901 == "0") Inspection += ";N"; else if (State0901 == "1") Inspection += ";Y"; else Inspection += ";-";
                    State0901 = tt1.Tables[TabName].Rows[i]["state1112"].ToString().Trim();
                    if (State0901 == "0") Inspection += ";N"; else if (State0901 == "1") Inspection += ";Y"; else Inspection += ";-";
                    #endregion

                    #region Check1,Check2: 採樣，複採
                    string Sample0 = "", ReSample0 = "";

                    String[] State0401 = { "", "" };
                    // Builds one code per sample slot j = 1 and 2. A true state0401_j gives "1",
                    // followed by ",k" for each true state040k_j with k from 3 to 6, as in
                    // "1,3,5". Otherwise a true state0402_j gives "2". If neither is true, the
                    // code is "".
                    for (int j = 1; j <= 2; j++)
                    {
                        Sample_State = "";
                        Sample0 = tt1.Tables[TabName].Rows[i]["state0401_" + j + ""].ToString().Trim();
                        ReSample0 = tt1.Tables[TabName].Rows[i]["state0402_" + j + ""].ToString().Trim();
                        if (Sample0 == "True")
                        {
                            Sample_State = "1";
                            for (int k = 3; k <= 6; k++)
                                if (tt1.Tables[TabName].Rows[i]["state040" + k + "_" + j + ""].ToString().Trim() == "True")
                                    Sample_State += "," + k;
                        }
                        else if (ReSample0 == "True") Sample_State = "2";
                        State0401[j - 1] = Sample_State;
                    }
                    #endregion
                    #region 不合格
                    // Both State1005 and State1103 below map "0" to "2" and "1" to "1". Any other
                    // value leaves them empty.
                    if (tt1.Tables[TabName].Rows[i]["state1005"].ToString().Trim() == "0") State1005 = "2";
                    else if (tt1.Tables[TabName].Rows[i]["state1005"].ToString().Trim() == "1") State1005 = "1";
                    #endregion

                    #region 有無複查服務卡
                    if (tt1.Tables[TabName].Rows[i]["state1103"].ToString().Trim() == "0") State1103 = "2";
                    else if (tt1.Tables[TabName].Rows[i]["state1103"].ToString().Trim() == "1") State1103 = "1";
                    #endregion
                    #region 稽查狀態
                    // Service condition codes 1, 7, 3, 4, 10 and 13 become local codes 1 to 6. Any
                    // other code is stored unchanged.
                    Audit_Status = tt1.Tables[TabName].Rows[i]["inspection_condition_id"].ToString().Trim();
                    switch (Audit_Status)
                    {
                        case "1":
                            Audit_Status = "1";//訪查
                            break;
                        case "7":
                            Audit_Status = "2";//稽查
                            break;
                        case "3":
                            Audit_Status = "3";//複查
                            break;
                        case "4":
                            Audit_Status = "4";//查閱紀錄
                            break;
                        case "10":
                            Audit_Status = "5";//會勘
                            break;
                        case "13":
                            Audit_Status = "6";//試車
                            break;
                        default:
                            break;
                    }
                    #endregion

                    //State0301:案件類別
                    State0301 = tt1.Tables[TabName].Rows[i]["inspection_property_id"].ToString().Trim();
                    State0301Other = tt1.Tables[TabName].Rows[i]["inspection_property_other"].ToString().Trim();
                    State0301Mark = tt1.Tables[TabName].Rows[i]["case_id"].ToString().Trim();
                    // Type_Item lists the positions of the true public01 to public03 flags, for
                    // example "1,3". It is "" when none are true.
                    String Type_Item = ""; String[] PublicItem = {"", "", "" }; 
                    for (int j = 1; j <= 3; j++)
                    {
                        PublicItem[j - 1] = tt1.Tables[TabName].Rows[i]["public0" + j + ""].ToString().Trim();
                        if (Type_Item != "" && PublicItem[j - 1] == "True") Type_Item += "," + j; else if (PublicItem[j - 1] == "True") Type_Item = j.ToString().Trim();
                    }

                    #region 列管檔號

                    // Turns the chemical name in state03 into its toxic_no through ToxNO. If no
                    // name matches, Toxic_No becomes "".
                    Toxic_No  = tt1.Tables[TabName].Rows[i]["state03"].ToString().Trim();
                    if (Toxic_No.Trim()!="")  Toxic_No  = ToxNO(Toxic_No  );
                    #endregion

                    #region 有公共項目時改為98
                    // When any public flag holds something other than "False", the case type is
                    // forced to "98". This takes precedence over inspection_property_id.
                    if (PublicItem[0] != "False" || PublicItem[1] != "False" || PublicItem[2] != "False")
                        State0301 = "98";
                    #endregion
                    #region 類別次分類 CheckType
                    // Known codes become fixed case-type labels. For "98" the label depends on
                    // whether the inspection condition is "19".
                    switch (State0301)
                    {
                        case "1":
                            State0301 = "陳情案件";
                            break;
                        case "2":
                            State0301 = "專案";
                            break;
                        case "5":
                            State0301 = "會勘";
                            break;
                        case "6":
                            State0301 = "限期改善屆滿查驗";
                            break;
                        case "12":
                            State0301 = "申請案件";
                            break;
                        case "14":
                            State0301 = "交辦案件";
                            break;
                        case "22":
                            State0301 = "例行稽查";
                            break;
                        case "98":
                            #region 稽查條件非19時為維謢公共安全方案,否則為維公複查案
                            if (tt1.Tables[TabName].Rows[i]["inspection_condition_id"].ToString().Trim() != "19")
                                State0301 = "維謢公共安全方案";
                            else
                                State0301 = "維公複查案";
                            #endregion
                            break;
                        case "99":
                            State0301 = "其他";
                            break;
                        default:
                            // Other codes are stored as the case type "其他". If the service gave no
                            // free-text description, the code's label is placed in State0301Other
                            // instead, with "其他" as the fallback for codes not listed.
                            if (State0301Other == "")
                            {
                                switch (State0301)
                                {
                                    case "3":
                                        State0301Other = "陳情案件或其他陳情案件";
                                        break;
                                    case "4":
                                        State0301Other = "主動稽查";
                                        break;
                                    case "7":
                                        State0301Other = "處分停工查核";
                                        break;
                                    case "8":
                                        State0301Other = "處分歇業查核";
                                        break;
                                    case "9":
                                        State0301Other = "新設(變更)案";
                                        break;
                                    case "10":
                                        State0301Other = "輔導個案";
                                        break;
                                    case "11":
                                        State0301Other = "路邊欄檢";
                                        break;
                                    case "13":
                                        State0301Other = "改善期間複查";
                                        break;
                                    case "15":
                                        State0301Other = "試車(申請復工)";
                                        break;
                                    case "16":
                                        State0301Other = "改善完成稽查";
                                        break;
                                    case "17":
                                        State0301Other = "改善完成複查";
                                        break;
                                    case "18":
                                        State0301Other = "民眾檢舉案件";
                                        break;
                                    case "19":
                                        State0301Other = "目測判煙";
                                        break;
                                    case "20":
                                        State0301Other = "油品採油";
                                        break;
                                    case "21":
                                        State0301Other = "陳情案稽查";
                                        break;
                                    case "23":
                                        State0301Other = "專案";
                                        break;
                                    case "24":
                                        State0301Other = "交辦";
                                        break;
                                    case "25":
                                        State0301Other = "專案性";
                                        break;
                                    case "26":
                                        State0301Other = "陳情案件";
                                        break;
                                    case "27":
                                        State0301Other = "一般性例行";
                                        break;
                                    default:
                                        State0301Other = "其他";
                                        break;
                                }
                            }
                            State0301 = "其他";
                            break;
                    }
                    #endregion

                    #region Ill_Vol
                    // Ill_Vol stays 0 when state0502 is empty. A non-numeric value makes
                    // decimal.Parse throw and stops the import at this row.
                    decimal Ill_Vol = 0;
                    if (tt1.Tables[TabName].Rows[i]["state0502"].ToString().Trim() != "" &&
                        tt1.Tables[TabName].Rows[i]["state0502"] != null)
                        Ill_Vol = decimal.Parse(tt1.Tables[TabName].Rows[i]["state0502"].ToString().Trim());
                    #endregion



                    #region SQLString

                    // The values are matched to the column list only by position. If a column is
                    // added or moved, its value must be added or moved at the same place in the
                    // VALUES list. C_Way, Check_Sign and ProjectNO are always NULL, and EEMSIN is
                    // always '1'.
                    SQLString_Ins = "Insert Audit1(List_No, Org_Type, Org_No, Fac_Name, Fac_Addr, Fac_Tel, Audit_Date, " +
                        "\t\tAudit_Type," +
                        "\t\tAudit_Other," +
                        "\tAudit_Case," +
                        "\t\tType_Item," +
                        "\tAudit_Item, [Sample]," +
                        "\tObj_Name," +
                        "\t\tObj_Amt, " +
                        "\t\tResult," +
                        "\t\t\tFact_Other," +
                        "\t\tIllegal," +
                        "\t\tCheck_Fac," +
                        "\tFile_NO," +
                        "\tAudit_Name, Keyin_Name," +
                        "\t\tKeyin_Date, " +
                        "\t\tUpdate_Date," +
                        "\tUpdate_Name," +
                        "\tC_Way," +
                        "\t\t\tCheck_Sign, ProjectNO," +
                        "\tOp_Status," +
                        "\tAudit_Status," +
                        "\tMarkMen, " +
                        "\t\tOpMen," +
                        "\t\t\tReMen," +
                        "\t\t\tTranMen," +
                        "\t\tPeoMen," +
                        "\t\tToxic_No," +
                        "\tFact," +
                        "\t\tAuditMember_Name," +
                        "\t\t\tInspection_condition_id," +
                        "\t\tInspection_id," +
                        "\tEEMSIN " +
                        ")" +
                        "\t\tValues('" + List_No + "',\t\t\t'" + Check_type + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["control_id"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["name"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["r_address"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["tel"].ToString().Trim()) + "','" + CaseTime0 + "',\t\t\t'" + State0301.Trim() + "',\t\t\t'" + SqlText(State0301Other) + "','" + SqlText(State0301Mark) + "','" + Type_Item + "','" + State010 + "','" + Illegal + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["state0501"].ToString().Trim()) + "',\t\t\t'" + Ill_Vol + "',\t\t\t'" + Cond_Result.Trim() + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["remarks"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["transgress_face"].ToString().Trim()) + "',\t\t\t'" + State0701.Trim() + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["inspection_no"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["inspector1"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["creator_name"].ToString().Trim()) + "','" + Keyin_Date.Trim() + "',\t\t\t'" + Update_Date.Trim() + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["last_creator_name"].ToString().Trim()) + "',\t\t\tNULL,NULL,NULL,'" + State1400 + "','" + SqlText(Audit_Status) + "','" + Inspection + "',\t\t\t'" + State0401[0] + "','" + State0401[1] + "','" + State1005 + "','" + State1103 + "',\t\t\t'" + SqlText(Toxic_No) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["inspection_profile"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["Join_JoinDepWithPerson"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["Inspection_condition_id"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["Inspection_id"].ToString().Trim()) + "',\t\t\t'1'\t)";
              
                    // Org_Type "1" records get no Audit_NoListData row. "3" stores the person
                    // fields, and "2" stores the organization and its deputy.
                    if (Check_type != "1")
                    {
                        switch (Check_type)
                        {
                            case "3":
                                #region Audit_NoListData    
                                // Sex flag True gives "男" and False gives "女". Any other value is
                                // stored as it came.
                                Sex = tt1.Tables[TabName].Rows[i]["sex"].ToString().Trim();
                                if (Sex == "True") Sex = "男";
                                else if (Sex == "False") Sex = "女";

                                CaseTime0 = tt1.Tables[TabName].Rows[i]["birthday"].ToString().Trim();
                                if (CaseTime0 != "")
                                    CaseTime0 = DateTime.Parse(CaseTime0).ToShortDateString();

                                // The person's birthday is written as a short date string in the
                                // server culture. It stays empty when the source is blank.
                                N_SQLStr = N_SQLStr + "Insert Audit_NoListData (List_No, N_Name, N_Sex, N_ID, N_Birthday, N_Tel, N_Addr, EEMSIN)" +
                                    "\t\tValues ('" + List_No.Trim() + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["name"].ToString().Trim()) + "',\t\t\t\t'" + SqlText(Sex.Trim()) + "',\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["idno"].ToString().Trim()) + "',\t\t\t\t'" + CaseTime0.Trim() + "',\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["tel"].ToString().Trim()) + "',\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["r_address"].ToString().Trim()) + "','1'\t)";
                                #endregion
                                break;

                            case "2":
                                #region Audit_NoListData
                                // This branch stores the organization's name, phone and p_address
                                // along with the deputy's name, sex, ID and birthday, all under
                                // the same List_No.
                                Sex = tt1.Tables[TabName].Rows[i]["deputy_sex"].ToString().Trim();
                                if (Sex == "True") Sex = "男"; else if (Sex == "False") Sex = "女";

                                CaseTime0 = tt1.Tables[TabName].Rows[i]["deputy_birthday"].ToString().Trim();
                                if (CaseTime0 != "")
                                    CaseTime0 = DateTime.Parse(CaseTime0).ToShortDateString();

                                N_SQLStr = N_SQLStr + "\tInsert Audit_NoListData (List_No, Org_Name, Org_Tel, Org_Addr,"
                                    + " Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday, EEMSIN)"
                                    + "\t\tValues ('" + List_No.Trim() + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["name"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["tel"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["p_address"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["deputy_name"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(Sex.Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["deputy_idno"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + CaseTime0.Trim() + "'," +
                                    "'1'\t)";
                                #endregion
                                break;
                        }
                    }
                    #endregion

                    // Order matters: archive and delete (or the Audit_List claim), then the Audit1
                    // insert, then the detail insert. All of them are sent as a single command
                    // text.
                    SQLString_EXEC = AddSave + SQLString_Ins + N_SQLStr;
                    // The connection is opened per row and closed in finally even when
                    // ExecuteNonQuery throws. The exception still ends the whole import.
                    cn_APP.Open();
                    try
                    {
                        dbCmd.Connection = cn_APP;
                        dbCmd.CommandText = SQLString_EXEC;
                        dbCmd.ExecuteNonQuery();
                    }
                    finally { cn_APP.Close(); }
                }
            }
            #endregion
        }





        /// <summary>
        /// Imports the "penalty" table into Punish1 and Punish_NoListData in the same row-by-row
        /// pattern as saveAudit1. Differences: duplicates are matched on File_no, serials use
        /// List_Type '2', the law references are parsed from text, and each penalty is linked to
        /// the List_No of its audit.
        /// </summary>
        private void savePunish1(string ST, string ET)
        {
            string Msg = "";//回應錯誤訊息
            eemsWeb.TranToxic TranToxData = new eemsWeb.TranToxic();
            // Makes its own service call for the same range instead of reusing the DataSet fetched
            // by saveAudit1.
            DataSet tt1 = TranToxData.TranDataByDate("YOUR_ACCOUNT_ID", "YOUR_PASSWORD", DateTime.Parse(ST), DateTime.Parse(ET), out Msg);
          
            string TabName = "penalty";

            string List_Year = (DateTime.Now.Year - 1911).ToString();
            List_Year = "000" + List_Year;
            List_Year = List_Year.Substring(List_Year.Length - 3, 3);

            #region for
            string Punish_No, SQLString, WhereStr, SQLString2, SQLString_1, Max_Num,
                 List_Num, IDate, IDeadLineDate, Limit_Date, Keyin_Date, Update_Date, A_D_Date, Check_Type;
            string RList_No;
            for (int i = 0; i < tt1.Tables[TabName].Rows.Count; i++)
            {
                // Prefix rule is the same as for audits: the listed departments share "0", and all
                // others go through COU.
                if (tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "00"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "90"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "91"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "92"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "93"
                    || tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() == "99")
                { RList_No = "0"; }
                else { RList_No = COU(tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim()); }

                #region 刪除
                Punish_No = "";
                // An existing penalty is matched when File_no equals the service penalty_id, the
                // Punish_No prefix matches, and inspection_id is not empty. Penalties without an
                // inspection_id are never archived here.
                WhereStr = "Where isnull(A.File_no,'')='" + SqlText(tt1.Tables[TabName].Rows[i]["penalty_id"].ToString().Trim()) + "' And Left(A.Punish_No,1)='" + RList_No + "' and  isnull(inspection_id,'')<>'' ";
                SQLString = "Select * From Punish1 A " + WhereStr + " ";
                SQLString2 = ""; SQLString_1 = ""; Msg = "";
                SqlDataReader rd = Public.DataRd(SQLString);
                // When a match is found, its Punish_No is kept for the reinsert. The archive and
                // delete statements go into SQLString_1, which is executed only for departments
                // other than 99.
                if (rd.Read())
                {
                    Punish_No = SqlText(rd["Punish_No"].ToString().Trim());
                    // Copies the old Punish1 row, with its Punish_NoListData columns through a
                    // left join, into Punish1_m. It adds the fixed deletion note and getdate() as
                    // the delete stamp.
                    SQLString2 = "\tInsert Into Punish1_m (" +
                        "\t\tPunish_No, List_No, Org_Type, Org_No, Punish_Date, Fact, Ill_Place, " +
                        "\t\tPunish_Money, Improve_Date, Punish_Type, Law1, Law2, Limit_Date, Place, File_No," +
                        "\t\tKeyin_Name, Keyin_Date, Update_Date, Update_Name, A_D_Date, NoList_Notes," +
                        "\t\tPunish_Type_Notes, DocNO, Org_Name, ProjectNo, inspection_id, " +
                        "\t\tDel_Name,Del_Date," +
                        "\t\tOrg_Tel, Org_Addr, Boss_Name, Boss_Sex, Boss_ID, Boss_Birthday, " +
                        "\t\tN_Name, N_Sex, N_Id, N_Birthday, N_Addr, N_Tel, Punish_No1, Punish_No2, Punish_No3" +
                        "\t\t)" +
                        "\t\tSelect A.Punish_No, A.List_No, A.Org_Type, A.Org_No, A.Punish_Date, A.Fact, A.Ill_Place," +
                        "\t\tA.Punish_Money, A.Improve_Date, A.Punish_Type, A.Law1, A.Law2, A.Limit_Date, A.Place, A.File_No," +
                        "\t\tA.Keyin_Name, A.Keyin_Date, A.Update_Date, A.Update_Name, A.A_D_Date, A.NoList_Notes," +
                        "\t\tA.Punish_Type_Notes, A.DocNo, A.Org_Name, A.ProjectNo, A.inspection_id," +
                        "\t\t'資料重複自動刪除', getdate()," +
                        "\t\tB.Org_Tel, B.Org_Addr, B.Boss_Name, B.Boss_Sex, B.Boss_ID, B.Boss_Birthday, " +
                        "\t\tB.N_Name, B.N_Sex, B.N_Id, B.N_Birthday, B.N_Addr, N_Tel, B.Punish_No1, B.Punish_No2, B.Punish_No3" +
                        "\t\tFrom Punish1 A" +
                        "\t\tLeft Join Punish_NoListData B on A.Punish_No=B.Punish_No" +
                        "\t" + WhereStr;


                    // Deletes the old penalty and its detail row. Both deletes come after the
                    // archive copy in the same string.
                    SQLString2 = SQLString2 +
                        "Delete Punish1 Where Punish_No='" + Punish_No + "' ";
                    SQLString2 = SQLString2 +
                        "Delete Punish_NoListData Where Punish_No='" + Punish_No + "' ";
                    SQLString_1 = SQLString2;
                }
                rd.Close();
                #endregion

                if (tt1.Tables[TabName].Rows[i]["department_id"].ToString().Trim() != "99")
                {
                    string N_SQLStr = "", Org_No = "", N_Birthday = "", Sex = "", SQLStr = "", sql = "";
                    string[] Law = { "", "" };
                    // No earlier penalty exists, so a new serial is claimed from Audit_List under
                    // List_Type '2' for this prefix and year.
                    if (Punish_No == "")
                    {
                        SQLString = "Select  MAX(List_Num) as Max_Num From Audit_list" +
                                "\t\tWhere List_no='" + RList_No + "' and " +
                                " List_Year='" + List_Year + "' and List_Type='2'" + "\t";
                        SqlDataReader rd2 = Public.DataRd(SQLString);
                        Max_Num = "";
                        if (rd2.Read())
                        { Max_Num = rd2["Max_Num"].ToString().Trim(); }
                        rd2.Close();
                        List_Num = "000" + "01";
                        // Example: the stored max "41" becomes 42, List_Num becomes "00042", and
                        // Punish_No becomes prefix + "2" + "113" + "00042". With no stored max,
                        // the suffix is "00001".
                        if (Max_Num != null && Max_Num != "")
                        {
                            Max_Num = (int.Parse(Max_Num) + 1).ToString();
                            List_Num = "0000" + Max_Num;
                            List_Num = List_Num.Substring(List_Num.Length - 5, 5);
                            Punish_No = RList_No + "2" + List_Year + List_Num.Substring(List_Num.Length - 5, 5);
                        }
                        else
                        {
                            Punish_No = RList_No + "2" + List_Year + List_Num.Substring(List_Num.Length - 5, 5);
                        }
                        // The Audit_List insert is placed first in the batch at the end of the
                        // row, ahead of the archive and the Punish1 insert.
                        SQLStr = "Insert Audit_List Values('" + RList_No + "','" + List_Year + "','" + List_Num 
                            + "','2')";
                    }

                    // Links the penalty to its audit by inspection_id. If no Audit1 row exists,
                    // AuditListNo stays "" and that empty string is written as List_No.
                    sql = "Select List_No From Audit1 " +
						"\tWhere Inspection_id='" + SqlText(tt1.Tables[TabName].Rows[i]["inspection_id"].ToString().Trim()) + "'" + "\t";
                    SqlDataReader rd1=Public.DataRd(sql);
                    string AuditListNo = "";
                    if (rd1.Read()) AuditListNo = SqlText(rd1["List_No"].ToString().Trim());
                    rd1.Close();

                    #region 日期
                    // Inspection time uses 3-digit year + MMddHHmm, and the improvement deadline
                    // and build date use 3-digit year + MMdd. Keyin and update times use the
                    // Gregorian "yyyy-MM-dd HH:mm:ss" form. Empty inputs give "".
                    IDate = RDate(tt1.Tables[TabName].Rows[i]["inspection_datetime_s"].ToString().Trim(), "2");
                    IDeadLineDate = RDate(tt1.Tables[TabName].Rows[i]["improve_deadline"].ToString().Trim(), "3");
                    // A null string joins as empty in the concatenation, so Limit_Date is written
                    // as ''.
                    Limit_Date = null;
                    

                    Keyin_Date = RDate(tt1.Tables[TabName].Rows[i]["create_datetime"].ToString().Trim(), "4");
                    Update_Date = RDate(tt1.Tables[TabName].Rows[i]["last_create_datetime"].ToString().Trim(), "4");
                    A_D_Date = RDate(tt1.Tables[TabName].Rows[i]["penalty_build_date"].ToString().Trim(), "3");
                    #endregion
                    // Same Org_Type rule as for audits. It decides the Org_No literal and which
                    // Punish_NoListData insert is built.
                    if (tt1.Tables[TabName].Rows[i]["control_id"].ToString().Trim() == "1") Check_Type = "3";//公私代收
                    else if (tt1.Tables[TabName].Rows[i]["control_id"].ToString().Trim() != "") Check_Type = "1";//'內控
                    else Check_Type = "2";
                    string LawText, LawNo;
                    string[] LawParts;
                    // Law text is cut at these three unit markers, in this order, to get up to
                    // three numbers per law.
                    string[] LawCond = { "條", "項", "款" };
                    int LawRef;
                    // j = 0 reads the violated-law column into Law[0], and j = 1 reads the
                    // penalty-law column into Law[1].
                    for (int j = 0; j <= 1; j++)
                    {
                        LawNo = "";
                        if (j == 0)
                            LawText = tt1.Tables[TabName].Rows[i]["penalty_transgress_law"].ToString().Trim();
                        else
                            LawText = tt1.Tables[TabName].Rows[i]["penalty_plaw"].ToString().Trim();

                        if (LawText != "")
                        {
                            // Text with no '第' gives an empty LawNo. Otherwise everything before
                            // the first '第' is dropped, and the remaining parts are joined with no
                            // separator.
                            LawParts = LawText.Split('第');
                            if (LawParts.Length > 1)
                            {
                                LawText = string.Join("", LawParts, 1, LawParts.Length - 1);
                                // Example: "某法第12條第3項" gives "12條3項". 條 gives "12", 項 gives "3",
                                // and 款 is not found, so LawNo is "12;3;". Every missing marker
                                // still leaves its ";" slot, so the result always has two
                                // separators.
                                for (int k = 0; k <= 2; k++)
                                {
                                    LawRef = LawText.IndexOf(LawCond[k]);
                                    if (LawRef > -1)
                                    {
                                        LawNo += LawText.Substring(0, LawRef);
                                        LawText = LawText.Remove(0, LawRef + 1);
                                        
                                    }
                                    if (k != 2) LawNo += ";"; 
                                }
                            }
                        }
                        Law[j] = LawNo;
                    }

                    Org_No = "";
                    // An empty control_id is written as an unquoted SQL null. Any other value is
                    // quoted and escaped. This is why Org_No is placed into the statement without
                    // surrounding quotes.
                    if (tt1.Tables[TabName].Rows[i]["control_id"].ToString().Trim() == "") Org_No = "null"; else Org_No = "'"+SqlText(tt1.Tables[TabName].Rows[i]["control_id"].ToString().Trim())+"'";
                    // Values are matched to the columns by position. Punish_Type is always '11',
                    // Place and NoList_Notes are NULL, penalty_id fills both File_No and
                    // penalty_id, and EEMSIN is '1'.
                    SQLString = "\tInsert Punish1(Punish_No, List_No, Org_Type, Org_No, Punish_Date, " +
                    "\t\tFact, Ill_Place, Punish_Money, Improve_Date, Punish_Type, Law1, Law2, Limit_Date, Place,  " +
                    "\t\tFile_No, Keyin_Name, Keyin_Date, Update_date, Update_Name, NoList_Notes , Punish_Type_Notes, " +
                    "\t\tA_D_Date, DocNo ,inspection_id, penalty_id, EEMSIN) \t\tValues('" + Punish_No + "','" + AuditListNo + "','" + Check_Type + "',\t\t\t" + Org_No + ",'" + IDate + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["transgress_state"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["transgress_place"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["penalty_money"].ToString().Trim()) + "',\t\t\t'" + IDeadLineDate + "','11',\t\t\t'" + SqlText(Law[0]) + "','" + SqlText(Law[1]) + "',\t\t\t'" + Limit_Date + "',NULL,\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["penalty_id"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["creator_name"].ToString().Trim()) + "',\t\t\t'" + Keyin_Date + "','" + Update_Date + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["last_creator_name"].ToString().Trim()) + "',NULL,\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["gist_add"].ToString().Trim()) + "',\t\t\t'" + A_D_Date + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["document_no"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["inspection_id"].ToString().Trim()) + "',\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["penalty_id"].ToString().Trim()) + "',\t\t\t'1')";

                    #region Punish_NoListData
                    // Org_Type "1" penalties get no detail row. "3" stores person data, and "2"
                    // stores the organization and its deputy. Both forms also store Org_Type in
                    // the detail row.
                    if (Check_Type != "1")
                    {
                        switch (Check_Type)
                        {
                            case "3":
                                #region Punish_NoListData
                                Sex = tt1.Tables[TabName].Rows[i]["sex"].ToString().Trim();
                                if (Sex == "True") Sex = "男"; else if (Sex == "False") Sex = "女";

                                // The birthday is written as a short date string in the server
                                // culture through RDate type "1".
                                N_Birthday = RDate(tt1.Tables[TabName].Rows[i]["birthday"].ToString().Trim(), "1");

                                N_SQLStr = N_SQLStr
                                    + "Insert Punish_NoListData (Punish_No, Org_Type, N_Name, N_Sex, N_ID, N_Birthday, N_Tel, N_Addr)"
                                    + "\t\tValues ('" + Punish_No + "','"
                                    + Check_Type + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["name"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(Sex.Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["idno"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + N_Birthday.Trim() + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["tel"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["r_address"].ToString().Trim()) + "'" +
                                "\t)";
                                #endregion
                                break;
                            case "2":
                                #region   Punish_NoListData
                                Sex = tt1.Tables[TabName].Rows[i]["deputy_sex"].ToString().Trim();
                                if (Sex == "True") Sex = "男"; else if (Sex == "False") Sex = "女";

                                N_Birthday = RDate(tt1.Tables[TabName].Rows[i]["deputy_birthday"].ToString().Trim(), "1");

                                // Organization name, phone, p_address and the deputy's details are
                                // stored against the Punish_No. No EEMSIN column is set here.
                                N_SQLStr = N_SQLStr
                                    + "Insert Punish_NoListData (Punish_No, Org_Type, Org_Name, Org_Tel, Org_Addr,"
                                    + "\t\tBoss_Name, Boss_Sex, Boss_ID, Boss_Birthday)"
                                    + "\t\tValues ('" + Punish_No + "','" + Check_Type + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["name"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["tel"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["p_address"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["deputy_name"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(Sex.Trim()) + "',"
                                    + "\t\t\t\t'" + SqlText(tt1.Tables[TabName].Rows[i]["deputy_idno"].ToString().Trim()) + "',"
                                    + "\t\t\t\t'" + N_Birthday.Trim() + "'" +
                                "\t)";
                                #endregion
                                break;
                        }
                    }
                    #endregion

                    // Batch order: claim the serial, archive and delete the old penalty, insert
                    // Punish1, then insert the detail row. Only one of the first two parts is
                    // non-empty for a given row.
                    SQLStr = SQLStr + SQLString_1 + SQLString + N_SQLStr;
                    // Opened per row and closed in finally. An exception from the batch still
                    // stops the remaining penalties.
                    cn_APP.Open();
                    try
                    {
                        dbCmd.Connection = cn_APP;
                        dbCmd.CommandText = SQLStr;
                        dbCmd.ExecuteNonQuery();
                    }
                    finally { cn_APP.Close(); }
                }
            }
            #endregion
        }
        #region


        
    

  
    /// <summary>
    /// Formats a date string in one of four ways. Types "2" and "3" use a 3-digit year (year minus
    /// 1911), and every part is zero-padded. Example for 2024-03-05 14:07:09: type "2" gives
    /// "11303051407", type "3" gives "1130305", type "4" gives "2024-03-05 14:07:09", and type "1"
    /// gives the culture's short date. Empty input or an unknown type returns "". Text that cannot
    /// be parsed throws.
    /// </summary>
    private string RDate(string D, string type)
    {
        string ReturnStr = "";
        if (D != "")
        {
            
            string y = "", m = "", d = "", h = "", mm = "", s = "";
            // Padding to three digits keeps the width fixed. Year 99 becomes "099".
            y = "00" + (DateTime.Parse(D).Year - 1911).ToString();
            y = y.Substring(y.Length - 3, 3);
            m = "00" + DateTime.Parse(D).Month.ToString();
            m = m.Substring(m.Length - 2, 2);
            d = "00" + DateTime.Parse(D).Day.ToString();
            d = d.Substring(d.Length - 2, 2);

            h = "00" + DateTime.Parse(D).Hour.ToString();
            h = h.Substring(h.Length - 2, 2);
            mm = "00" + DateTime.Parse(D).Minute.ToString();
            mm = mm.Substring(mm.Length - 2, 2);
            s = "00" + DateTime.Parse(D).Second.ToString();
            s = s.Substring(s.Length - 2, 2);

            switch (type)
            {
                case "1":
                    ReturnStr = DateTime.Parse(D).ToShortDateString();
                    break;
                case "2":
                    ReturnStr = y.Trim() + m.Trim() + d.Trim() + h.Trim()+mm.Trim();
                    break;
                case "3":
                    ReturnStr = y.Trim() + m.Trim() + d.Trim() ;
                    break;
                case "4":
                    ReturnStr = DateTime.Parse(D).Year + "-" + m + "-" + d + " " + h + ":" + mm + ":" + s;
                    break;
            }
        }
        return ReturnStr;
    }  
        #endregion

    #region SQL字串
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal. For example, O'Neil
    /// becomes O''Neil. Null gives "".
    /// </summary>
    private string SqlText(string value)
    {
        if (value == null) return "";
        return value.Replace("'", "''");
    }
    #endregion

    #region 銷毀編號
        /// <summary>
        /// Looks up toxic_no in c_toxic by exact cname. Returns the first match, or "" when the
        /// name is blank or not found.
        /// </summary>
        private string ToxNO(string ToxCname)
    {
        //銷毀編號
        if (ToxCname.Trim() != "")
        {
            string SQLStr = "\tSelect toxic_no From c_toxic Where cname = '" + SqlText(ToxCname) + "'\t";
            SqlDataReader rd = Public.DataRd(SQLStr);
            if (rd.Read())
                ToxCname = rd["toxic_no"].ToString();
            else
                ToxCname = "";
            rd.Close();
            Public.cn.Close();
        }
        else
            ToxCname = "";
        return ToxCname;
    }

    #endregion
    #region 轄管縣市
    /// <summary>
    /// Maps a two-digit department code from "01" to "25" to the one-letter prefix used in List_No
    /// and Punish_No. The input is trimmed first, and any other code gives "". For example, "05"
    /// gives "B".
    /// </summary>
    private string COU(string city)
    {
        string d_id = "";
        switch (city.Trim())
        {
            case "01":
                d_id = "A";
                break;
            case "02":
                d_id = "E";
                break;
            case "03":
                d_id = "C";
                break;
            case "04":
                d_id = "O";
                break;
            case "05":
                d_id = "B";
                break;
            case "06":
                d_id = "I";
                break;
            case "07":
                d_id = "D";
                break;
            case "08":
                d_id = "F";
                break;
            case "09":
                d_id = "G";
                break;
            case "10":
                d_id = "H";
                break;
            case "11":
                d_id = "J";
                break;
            case "12":
                d_id = "K";
                break;
            case "13":
                d_id = "L";
                break;
            case "14":
                d_id = "N";
                break;
            case "15":
                d_id = "M";
                break;
            case "16":
                d_id = "P";
                break;
            case "17":
                d_id = "Q";
                break;
            case "18":
                d_id = "R";
                break;
            case "19":
                d_id = "S";
                break;
            case "20":
                d_id = "T";
                break;
            case "21":
                d_id = "V";
                break;
            case "22":
                d_id = "U";
                break;
            case "23":
                d_id = "X";
                break;
            case "24":
                d_id = "W";
                break;
            case "25":
                d_id = "Z";
                break;
            default:
                d_id = "";
                break;
        }
        return d_id;
    }
    #endregion

	}
}
