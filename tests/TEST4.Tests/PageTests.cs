/*
 * Checks each button of WebForm1.aspx, and the import that WebForm2.aspx runs when opened, end to
 * end through the shared Site fixture. A test first replaces the eems or eipms records with
 * Site.Eems or Site.Eipms, then clicks buttons, then reads the tox_99 file with Site.Rows. One
 * Site serves the whole class, so rows written to tox_99 stay for later tests. Each test therefore
 * uses its own record ids and department codes, so that a serial asserted as 0001 is not already
 * taken by another test.
 */
using System.Globalization;
using System.Net;

public class PageTests(Site site) : IClassFixture<Site>
{
    static readonly DateTime Today = DateTime.Today;
    /// <summary>
    /// Republic of China year, the Gregorian year minus 1911, padded to three digits: 2026 gives
    /// 115. The site writes it into list and punishment numbers.
    /// </summary>
    static readonly string Year = (DateTime.Now.Year - 1911).ToString("000");

    /// <summary>
    /// Month/day/year without leading zeros, as the date boxes are posted: 4 March 2026 gives
    /// 3/4/2026.
    /// </summary>
    static string D(DateTime day) => day.ToString("M/d/yyyy", CultureInfo.InvariantCulture);

    static (string, string)[] Range(DateTime from, DateTime to) => [("TextBox2", D(from)), ("TextBox3", D(to))];

    /// <summary>
    /// Fails unless the query gives exactly one row, then returns that row's first column as text.
    /// </summary>
    string One(string sql, params (string, object)[] args) => Assert.Single(site.Rows(sql, args))[0];

    // ---- one test a job (shared/JOBS.md) ----

    [Fact]
    public async Task Job1_Button4_ShowsTheChosenEemsTableInTheDateRange()
    {
        // J1-OUT lies 40 days back, outside the 10-day range, and J1-PEN sits in the penalty
        // table, so the Toxic view must leave both out.
        site.Eems(Site.Toxic("J1-IN", "01", Today.AddDays(-2)), Site.Toxic("J1-OUT", "01", Today.AddDays(-40)),
            Site.Penalty("J1-PEN", "J1-X", "01", Today.AddDays(-2)));
        string page = await site.Click("Button4", [("DropDownList2", "penalty"), .. Range(Today.AddDays(-10), Today)]);
        // Label1 names the table that DropDownList2 chose.
        Assert.Equal("penalty", Site.Label(page));
        Assert.Contains("J1-PEN", Site.Grid(page));
        page = await site.Click("Button4", [("DropDownList2", "Toxic"), .. Range(Today.AddDays(-10), Today)]);
        Assert.Equal("Toxic", Site.Label(page));
        Assert.Contains("J1-IN", Site.Grid(page));
        Assert.DoesNotContain("J1-OUT", Site.Grid(page));
        Assert.DoesNotContain("J1-PEN", Site.Grid(page));
    }

    [Fact]
    public async Task Job2_Button5_ListsTheColumnsOfTheChosenEipmsTable()
    {
        // Label1 lists the columns after 明細, each followed by <BR>.
        string label = Site.Label(await site.Click("Button5", ("DropDownList1", "0")));
        Assert.StartsWith("明細<BR>department_id<BR>", label);
        Assert.Contains("<BR>criminate_id<BR>", label);
    }

    [Fact]
    public async Task Job3_Button3_ListsTheColumnsOfASchemaQualifiedTable()
    {
        // The name may carry its dbo schema; the columns then come comma-separated, with a
        // trailing comma.
        string label = Site.Label(await site.Click("Button3", ("TextBox1", "dbo.Audit1")));
        Assert.StartsWith("明細<BR>List_No,Org_Type,", label);
        Assert.EndsWith("Inspection_id,EEMSIN,", label);
    }

    [Fact]
    public async Task Job4_Button6_ImportsToxicRecordsIntoAudit1()
    {
        site.Eems(Site.Toxic("J4", "09", Today.AddDays(-1)));
        string page = await site.Click("Button6", Range(Today.AddDays(-1), Today));
        Assert.Contains("Insert Audit1(List_No", Site.Label(page));
        // Department 09 numbers under G. A list number is the letter, 11, the ROC year and a
        // four-digit serial, and the serial is kept in Audit_List under that letter with List_Type
        // 1.
        Assert.Equal("G11" + Year + "0001", One("select List_No from Audit1 where Inspection_id=$id", ("$id", "J4")));
        Assert.Equal("00001", One("select List_Num from Audit_List where List_No='G' and List_Type='1'"));
    }

    [Fact]
    public async Task Job5_Button7_ImportsPenaltyRecordsIntoPunish1UnderTheirInspection()
    {
        site.Eems(Site.Toxic("J5", "10", Today.AddDays(-1)), Site.Penalty("J5-P", "J5", "10", Today.AddDays(-1)));
        // Button6 runs first so inspection J5 already has its Audit1 row, whose number Punish1
        // then carries in List_No.
        await site.Click("Button6", Range(Today.AddDays(-1), Today));
        string label = Site.Label(await site.Click("Button7", Range(Today.AddDays(-1), Today)));
        Assert.Contains("Insert Punish1(Punish_No", label);
        var row = Assert.Single(site.Rows("select Punish_No, List_No from Punish1 where penalty_id=$id", ("$id", "J5-P")));
        // A punishment number is the letter, 2, the ROC year and a five-digit serial; department
        // 10 gives H.
        Assert.Equal(["H2" + Year + "00001", "H11" + Year + "0001"], row);
    }

    [Fact]
    public async Task Job6_Button8_ClearsTheTableNameTheStartDateAndTheLabel()
    {
        string page = await site.Click("Button3", ("TextBox1", "Audit1"));
        Assert.NotEqual("", Site.Label(page));
        // Posts back the page Button3 produced, so Label1 starts filled. Button8 must empty
        // TextBox1, TextBox2 and the label, yet leave TextBox3 as posted.
        var response = await site.Send(page, "Button8", ("TextBox1", "Audit1"), ("TextBox2", "1/1/2026"), ("TextBox3", "2/1/2026"));
        page = await response.Content.ReadAsStringAsync();
        Assert.Equal(("", "", "", "2/1/2026"), (Site.Box(page, "TextBox1"), Site.Box(page, "TextBox2"), Site.Label(page), Site.Box(page, "TextBox3")));
    }

    [Fact]
    public async Task Job7_Button9_ShowsTheToxicRecordsInTheDateRange()
    {
        site.Eems(Site.Toxic("J7-IN", "01", Today.AddDays(-3)), Site.Toxic("J7-OUT", "01", Today.AddDays(-30)));
        string grid = Site.Grid(await site.Click("Button9", Range(Today.AddDays(-5), Today)));
        Assert.Contains("J7-IN", grid);
        Assert.DoesNotContain("J7-OUT", grid);
    }

    [Fact]
    public async Task Job8_Button10_GoesBackToAP()
    {
        // Send rather than Click, since the answer is a 302, which Read would reject.
        var response = await site.Send(await site.Get("WebForm1.aspx"), "Button10");
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        Assert.EndsWith("/AP.aspx", response.Headers.Location.ToString());
        Assert.Contains("WebForm1.aspx", await site.Get("AP.aspx"));
    }

    [Fact]
    public async Task Job9_Button11_ShowsAnInsertForANewCriminateRecord()
    {
        site.Eipms(Site.Criminate("J9-C", "31", Today.AddDays(-1)));
        string label = Site.Label(await site.Click("Button11"));
        Assert.StartsWith("\tInsert Criminate ([department_id],[inspection_id],", label);
        Assert.Contains(")Values('31','',", label);
        Assert.Contains("'J9-C'", label);
        // Button11 only shows the insert in Label1; the Criminate table stays empty.
        Assert.Empty(site.Rows("select * from Criminate"));
    }

    [Fact]
    public async Task Job10_Button12_ShowsPanel1OnlyForItsCode()
    {
        // With a wrong code Panel1 stays hidden, and its buttons are not rendered at all.
        string page = await site.Click("Button12", ("TextBox4", "wrong"));
        Assert.DoesNotContain("id=\"Button6\"", page);
        page = await site.Click("Button12", ("TextBox4", Site.PanelCode));
        Assert.Contains("id=\"Button6\"", page);
        Assert.Contains("id=\"Button7\"", page);
    }

    [Fact]
    public async Task Job11_WebForm2_ImportsYesterdaysRecords()
    {
        // WebForm2 takes only records created yesterday: J11-T, created today, must stay out,
        // while the penalty on J11-Y follows its inspection.
        site.Eems(Site.Toxic("J11-Y", "11", Today.AddDays(-1)), Site.Toxic("J11-T", "11", Today),
            Site.Penalty("J11-P", "J11-Y", "11", Today.AddDays(-1)));
        await site.Get("WebForm2.aspx");
        Assert.Equal("J11" + Year + "0001", One("select List_No from Audit1 where Inspection_id=$id", ("$id", "J11-Y")));
        Assert.Empty(site.Rows("select * from Audit1 where Inspection_id=$id", ("$id", "J11-T")));
        Assert.Equal(["J2" + Year + "00001", "J11" + Year + "0001"],
            Assert.Single(site.Rows("select Punish_No, List_No from Punish1 where penalty_id=$id", ("$id", "J11-P"))));
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public async Task Numbers_FollowAuditListByCityYearAndType()
    {
        // Two inspections in department 05 and one in 24 show that serials count per letter: B
        // takes 0001 and 0002, and W starts again at 0001.
        site.Eems(Site.Toxic("N-1", "05", Today), Site.Toxic("N-2", "05", Today), Site.Toxic("N-3", "24", Today),
            Site.Penalty("N-P1", "N-1", "05", Today), Site.Penalty("N-P2", "N-2", "05", Today));
        // Both boxes are empty, yet records created today are still picked up.
        await site.Click("Button6");
        await site.Click("Button7", Range(Today, Today));
        Assert.Equal(["B11" + Year + "0001", "B11" + Year + "0002", "W11" + Year + "0001"],
            site.Rows("select List_No from Audit1 where Inspection_id like 'N-%' order by Inspection_id").Select(r => r[0]));
        Assert.Equal(["B2" + Year + "00001", "B2" + Year + "00002"],
            site.Rows("select Punish_No from Punish1 where penalty_id like 'N-P%' order by penalty_id").Select(r => r[0]));
        // Audit_List gains one row for each number handed out, keyed by letter, year and type (1
        // for lists, 2 for punishments), so two of each give four rows.
        Assert.Equal(["00001/1", "00001/2", "00002/1", "00002/2"],
            site.Rows("select List_Num || '/' || List_Type from Audit_List where List_No='B' and List_Year=$y order by 1", ("$y", Year)).Select(r => r[0]));
    }

    [Fact]
    public async Task Reimport_MovesTheOldRowsToTheHistoryTablesAndKeepsTheNumber()
    {
        // The same ids are imported twice, the second time with a changed representative name.
        site.Eems(Site.Toxic("R-1", "03", Today, ("deputy_name", "舊代表人")), Site.Penalty("R-P", "R-1", "03", Today, ("deputy_name", "舊代表人")));
        await site.Click("Button6");
        await site.Click("Button7", Range(Today, Today));
        site.Eems(Site.Toxic("R-1", "03", Today, ("deputy_name", "新代表人")), Site.Penalty("R-P", "R-1", "03", Today, ("deputy_name", "新代表人")));
        string label = Site.Label(await site.Click("Button6"));
        // On the second import Button6 first copies the held Audit1 row into Audit1_m.
        Assert.StartsWith("\tInsert Into Audit1_m", label);
        await site.Click("Button7", Range(Today, Today));

        string listNo = "C11" + Year + "0001", punishNo = "C2" + Year + "00001";
        Assert.Equal(listNo, One("select List_No from Audit1 where Inspection_id='R-1'"));
        Assert.Equal("新代表人", One("select Boss_Name from Audit_NoListData where List_No=$n", ("$n", listNo)));
        // The moved rows keep the number and the old name and carry the deletion note, while the
        // NoListData rows hold the new name.
        Assert.Equal([listNo, "資料重複自動刪除", "舊代表人"], Assert.Single(site.Rows("select List_No, Del_Name, Boss_Name from Audit1_m where Inspection_id='R-1'")));
        Assert.Equal(punishNo, One("select Punish_No from Punish1 where penalty_id='R-P'"));
        Assert.Equal("新代表人", One("select Boss_Name from Punish_NoListData where Punish_No=$n", ("$n", punishNo)));
        Assert.Equal([punishNo, "資料重複自動刪除", "舊代表人"], Assert.Single(site.Rows("select Punish_No, Del_Name, Boss_Name from Punish1_m where File_No='R-P'")));
        // Reimporting takes no new numbers: one Audit_List row for the list and one for the
        // punishment.
        Assert.Equal("2", One("select count(*) from Audit_List where List_No='C'"));
    }

    [Fact]
    public async Task Departments_99IsSkippedAndHeadOfficesAreNumberedUnder0()
    {
        // Department 99 is never imported; 90, like 00 below, numbers under 0.
        site.Eems(Site.Toxic("D-99", "99", Today), Site.Toxic("D-90", "90", Today));
        await site.Click("Button6");
        Assert.Empty(site.Rows("select * from Audit1 where Inspection_id='D-99'"));
        Assert.StartsWith("011" + Year, One("select List_No from Audit1 where Inspection_id='D-90'"));

        site.Eems(Site.Toxic("D-00", "00", Today.AddDays(-1)), Site.Toxic("D-99Y", "99", Today.AddDays(-1)));
        // Opening WebForm2 twice imports the same record twice, so D-00 leaves exactly one row in
        // Audit1_m and keeps its number.
        await site.Get("WebForm2.aspx");
        await site.Get("WebForm2.aspx");
        Assert.StartsWith("011" + Year, One("select List_No from Audit1 where Inspection_id='D-00'"));
        Assert.Single(site.Rows("select * from Audit1_m where Inspection_id='D-00'"));
        Assert.Empty(site.Rows("select * from Audit1 where Inspection_id='D-99Y'"));
    }

    [Fact]
    public async Task ControlId_DecidesOrgTypeAndTheNoListDataRow()
    {
        site.Eems(Site.Toxic("K-SET", "12", Today, ("control_id", "E1234")),
            Site.Toxic("K-EMPTY", "12", Today, ("deputy_name", "陳代表"), ("deputy_sex", true), ("deputy_idno", "A123456789")),
            Site.Penalty("K-P", "K-EMPTY", "12", Today, ("deputy_name", "林代表"), ("deputy_sex", false)));
        await site.Click("Button6");
        await site.Click("Button7", Range(Today, Today));
        var set = Assert.Single(site.Rows("select List_No, Org_Type, Org_No from Audit1 where Inspection_id='K-SET'"));
        // A set control_id gives Org_Type 1 and becomes Org_No, and no NoListData row is written.
        Assert.Equal(["1", "E1234"], set[1..]);
        Assert.Empty(site.Rows("select * from Audit_NoListData where List_No=$n", ("$n", set[0])));
        // Without a control_id Org_Type is 2 and the representative goes to NoListData; deputy_sex
        // true gives 男 and false gives 女.
        Assert.Equal(["2", "陳代表", "男", "A123456789"], Assert.Single(site.Rows(
            "select A.Org_Type, B.Boss_Name, B.Boss_Sex, B.Boss_ID from Audit1 A join Audit_NoListData B on A.List_No=B.List_No where A.Inspection_id='K-EMPTY'")));
        Assert.Equal(["2", "林代表", "女"], Assert.Single(site.Rows(
            "select A.Org_Type, B.Boss_Name, B.Boss_Sex from Punish1 A join Punish_NoListData B on A.Punish_No=B.Punish_No where A.penalty_id='K-P'")));
    }

    [Fact]
    public async Task Penalty_SplitsTheLawTextAndWritesRocDates()
    {
        var inspected = new DateTime(2026, 3, 4, 9, 5, 0);
        // 4 March 2026 9:05 must become 11503040905 (ROC year, month, day, hour, minute), and the
        // deadline 31 May 2026 must become 1150531.
        site.Eems(Site.Penalty("L-P", "L-1", "13", Today, ("inspection_datetime_s", inspected), ("improve_deadline", new DateTime(2026, 5, 31)),
            ("penalty_transgress_law", "毒性及關注化學物質管理法第7條1項2款"), ("penalty_plaw", "同法第35條")));
        await site.Click("Button7", Range(Today, Today));
        // Article, paragraph and subparagraph numbers are joined by semicolons and left empty
        // where the text has none: 第7條1項2款 gives 7;1;2, and 同法第35條 gives 35;;.
        Assert.Equal(["7;1;2", "35;;", "11503040905", "1150531"],
            Assert.Single(site.Rows("select Law1, Law2, Punish_Date, Improve_Date from Punish1 where penalty_id='L-P'")));
    }

    [Fact]
    public async Task Imports_ConvertFlagsTimesPersonsAndLawsAlikeInWebForm1AndWebForm2()
    {
        Record[] Records(string id, DateTime day) =>
        [
            Site.Toxic(id, "16", day, ("control_id", "1"), ("sex", true), ("inspection_datetime_s", day.AddHours(9).AddMinutes(5)),
                ("state0103", true), ("state0104", true), ("state0401_1", true), ("public02", true)),
            Site.Penalty(id + "-P", id, "16", day, ("control_id", "1"), ("sex", true),
                ("penalty_transgress_law", "毒性及關注化學物質管理法第7條第1項第2款")),
        ];
        // M-1, made today, goes in through Button6 and Button7; M-2, made yesterday, goes in
        // through WebForm2. Both must come out alike.
        site.Eems([.. Records("M-1", Today), .. Records("M-2", Today.AddDays(-1))]);
        await site.Click("Button6");
        await site.Click("Button7", Range(Today, Today));
        await site.Get("WebForm2.aspx");
        foreach (var (id, day) in new[] { ("M-1", Today), ("M-2", Today.AddDays(-1)) })
        {
            // control_id 1 gives Org_Type 3, and Audit_Date is the ROC date followed by 0905.
            Assert.Equal(["3", $"{day.Year - 1911:000}{day:MMdd}0905", "2", "3,8", "1", "", "測試工廠", "男"], Assert.Single(site.Rows(
                "select A.Org_Type, A.Audit_Date, A.Type_Item, A.Audit_Item, A.OpMen, A.ReMen, B.N_Name, B.N_Sex" +
                " from Audit1 A join Audit_NoListData B on A.List_No=B.List_No where A.Inspection_id=$id", ("$id", id))));
            // The penalty's law text, written with 第 before 項 and 款, still splits to 7;1;2.
            Assert.Equal(["3", "7;1;2", "測試工廠"], Assert.Single(site.Rows(
                "select A.Org_Type, A.Law1, B.N_Name from Punish1 A join Punish_NoListData B on A.Punish_No=B.Punish_No where A.penalty_id=$id",
                ("$id", id + "-P"))));
        }
    }

    [Fact]
    public async Task Names_WithAnApostropheAreImportedIntact()
    {
        site.Eems(Site.Toxic("Q-1", "14", Today.AddDays(-3), ("name", "O'Brien 化工")), Site.Toxic("Q-2", "14", Today.AddDays(-1), ("name", "D'Arcy 工廠")));
        // Q-1 comes in through Button6 with a one-day range three days back; Q-2 comes in through
        // WebForm2 as yesterday's record.
        await site.Click("Button6", Range(Today.AddDays(-3), Today.AddDays(-3)));
        await site.Get("WebForm2.aspx");
        Assert.Equal("O'Brien 化工", One("select Fac_Name from Audit1 where Inspection_id='Q-1'"));
        Assert.Equal("D'Arcy 工廠", One("select Fac_Name from Audit1 where Inspection_id='Q-2'"));
    }

    [Fact]
    public async Task State03_IsLookedUpInCToxic()
    {
        // Site.Rows also writes: this adds the c_toxic row that maps the name to T-077.
        site.Rows("insert into c_toxic (toxic_no, cname) values ($no, $name)", ("$no", "T-077"), ("$name", "氰化鈉"));
        site.Eems(Site.Toxic("X-1", "15", Today, ("state03", "氰化鈉")), Site.Toxic("X-2", "15", Today, ("state03", "不明物質")));
        await site.Click("Button6");
        Assert.Equal("T-077", One("select Toxic_No from Audit1 where Inspection_id='X-1'"));
        // A name missing from c_toxic leaves Toxic_No empty rather than null.
        Assert.Equal("", One("select Toxic_No from Audit1 where Inspection_id='X-2'"));
    }

    [Fact]
    public async Task Criminate_OfADepartmentAlreadyHeldIsLoggedDeletedAndReplaced()
    {
        // Department 41 already has a Criminate row, so Button11 shows a log insert, a delete and
        // the new insert, joined by tabs.
        site.Rows("insert into Criminate (department_id, criminate_id) values ($d, 'OLD')", ("$d", "41"));
        site.Eipms(Site.Criminate("NEW", "41", Today));
        string label = Site.Label(await site.Click("Button11"));
        Assert.StartsWith("Insert Into Criminate_Log ([department_id],", label);
        Assert.Contains(",mod_date)\tselect [department_id],", label);
        Assert.Contains("delete Criminate Where department_id='41'\t\tInsert Criminate ([department_id],", label);
        Assert.Contains(")Values('41','','','','NEW',", label);
        // As in Job9 the SQL is only shown; nothing reaches Criminate_Log.
        Assert.Empty(site.Rows("select * from Criminate_Log"));
    }

    [Fact]
    public async Task DateDefaults_WhenTheBoxesAreEmptyOrOnlyOneIsGiven()
    {
        site.Eems(Site.Toxic("F-OLD", "01", new DateTime(2007, 6, 15)), Site.Toxic("F-2007", "01", new DateTime(2007, 8, 15)),
            Site.Toxic("F-NOW", "01", Today));
        // Button9 with both boxes empty starts somewhere between 15 June and 15 August 2007 and
        // runs to today.
        string grid = Site.Grid(await site.Click("Button9"));
        Assert.Equal((false, true, true), (grid.Contains("F-OLD"), grid.Contains("F-2007"), grid.Contains("F-NOW")));
        // Button4 with empty boxes leaves out both 2007 records but keeps today's.
        grid = Site.Grid(await site.Click("Button4", ("DropDownList2", "Toxic")));
        Assert.Equal((false, false, true), (grid.Contains("F-OLD"), grid.Contains("F-2007"), grid.Contains("F-NOW")));
        grid = Site.Grid(await site.Click("Button9", ("TextBox2", "1/1/2008")));
        Assert.Equal((false, false, true), (grid.Contains("F-OLD"), grid.Contains("F-2007"), grid.Contains("F-NOW")));
        // An end alone, yesterday, keeps the 2007 default start and drops today's record.
        grid = Site.Grid(await site.Click("Button9", ("TextBox3", D(Today.AddDays(-1)))));
        Assert.Equal((false, true, false), (grid.Contains("F-OLD"), grid.Contains("F-2007"), grid.Contains("F-NOW")));
    }

    [Fact]
    public async Task Button3_ListsAPlainTableAndShowsTheErrorOfAnUnknownOne()
    {
        Assert.StartsWith("明細<BR>Punish_No,List_No,", Site.Label(await site.Click("Button3", ("TextBox1", "Punish1"))));
        // Send rather than Click, since an unknown table answers 500. The page carries the
        // database error, with its quotes HTML-encoded.
        var response = await site.Send(await site.Get("WebForm1.aspx"), "Button3", ("TextBox1", "NoSuchTable"));
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("Invalid object name &#39;NoSuchTable&#39;.", await response.Content.ReadAsStringAsync());
    }
}
