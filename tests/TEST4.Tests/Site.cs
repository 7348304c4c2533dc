// Starts TEST4 with README's start command (start.sh), with a fresh tox_99 file and the tests' own records
// in the TranToxic stand-ins, and drives WebForm1.aspx over HTTP as a browser does.
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// One row for a TranToxic data file: its table name and column values.
/// </summary>
public sealed record Record(string Table, Dictionary<string, object> Values);

public sealed class Site : IDisposable
{
    /// <summary>
    /// Fixed address; the constructor refuses to start when something already answers here.
    /// </summary>
    public const string Base = "http://127.0.0.1:8080/";
    /// <summary>
    /// Typed into TextBox4 with Button12 to show Panel1; Click sends it before Button6 and Button7.
    /// </summary>
    public const string PanelCode = "YOUR_PANEL_CODE";
    /// <summary>
    /// dir is a new temporary folder per fixture that holds tox_99.db and both XML files, and
    /// Dispose deletes it.
    /// </summary>
    readonly string root = AppContext.BaseDirectory, dir = Directory.CreateTempSubdirectory("test4-").FullName;
    readonly Process process;
    /// <summary>
    /// Redirects are not followed, so a test sees the 302 to AP.aspx itself.
    /// </summary>
    public readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) };

    string Db => Path.Combine(dir, "tox_99.db");

    /// <summary>
    /// Walks up from the test output folder to the one holding start.sh, and writes both XML files
    /// before starting it, with the three variables pointing the site at the temporary files. It
    /// then polls every half second for up to four minutes, stopping early if start.sh exits.
    /// </summary>
    public Site()
    {
        while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        if (Answers()) throw new InvalidOperationException("something already serves " + Base + ": stop it first");
        Eems();
        Eipms();
        var start = new ProcessStartInfo("bash", [Path.Combine(root, "start.sh")]);
        start.Environment["TOX99_DB"] = Db;
        start.Environment["EEMS_DATA"] = Path.Combine(dir, "eems.xml");
        start.Environment["EIPMS_DATA"] = Path.Combine(dir, "eipms.xml");
        process = Process.Start(start);
        for (var until = DateTime.Now.AddMinutes(4); !Answers(); Thread.Sleep(500))
            if (process.HasExited || DateTime.Now > until) throw new InvalidOperationException("start.sh did not serve the pages: see run/");
    }

    bool Answers()
    {
        // Only a 200 counts; a refused connection surfaces from Result as an AggregateException.
        try { return Http.GetAsync(Base + "WebForm1.aspx").Result.StatusCode == HttpStatusCode.OK; }
        catch (AggregateException) { return false; }
    }

    /// <summary>
    /// Defaults shared by every record. The created date doubles as the inspection time, and the
    /// pairs in more override these defaults because Make applies them last.
    /// </summary>
    public static Record Toxic(string inspectionId, string department, DateTime created, params (string, object)[] more) =>
        Make("Toxic", more, ("inspection_id", inspectionId), ("department_id", department), ("create_datetime", created),
            ("inspection_datetime_s", created), ("name", "測試工廠"));

    public static Record Penalty(string penaltyId, string inspectionId, string department, DateTime created, params (string, object)[] more) =>
        Make("penalty", more, ("penalty_id", penaltyId), ("inspection_id", inspectionId), ("department_id", department),
            ("create_datetime", created), ("inspection_datetime_s", created), ("name", "測試工廠"));

    public static Record Criminate(string criminateId, string department, DateTime created) =>
        Make("Criminate", [], ("criminate_id", criminateId), ("department_id", department), ("create_datetime", created));

    static Record Make(string table, (string, object)[] more, params (string, object)[] values)
    {
        var record = new Record(table, new());
        // Later pairs win: ("name", "O'Brien 化工") replaces 測試工廠.
        foreach (var (column, value) in values.Concat(more)) record.Values[column] = value;
        return record;
    }

    /// <summary>Replaces the records that the eems stand-in serves.</summary>
    public void Eems(params Record[] records) => Write("eems.xml", records);

    /// <summary>Replaces the records that the eipms stand-in serves.</summary>
    public void Eipms(params Record[] records) => Write("eipms.xml", records);

    void Write(string name, Record[] records)
    {
        var ds = new DataSet();
        // Each call starts again from the template under stubs/TranToxic/App_Data, so records from
        // an earlier call are gone.
        ds.ReadXml(Path.Combine(root, "stubs/TranToxic/App_Data", name), XmlReadMode.ReadSchema);
        foreach (var record in records)
        {
            var row = ds.Tables[record.Table].NewRow();
            foreach (DataColumn column in row.Table.Columns)
                if (column.DataType == typeof(bool)) row[column] = false;
            foreach (var (column, value) in record.Values) row[column] = value;
            row.Table.Rows.Add(row);
        }
        ds.WriteXml(Path.Combine(dir, name), XmlWriteMode.WriteSchema);
    }

    public async Task<string> Get(string path) => await Read(await Http.GetAsync(Base + path));

    /// <summary>Posts a page back as a browser does when a button is clicked, with its hidden fields and boxes.</summary>
    public Task<HttpResponseMessage> Send(string page, string button, params (string, string)[] fields)
    {
        // Collects every hidden field, such as the view state, decoding its HTML entities so it
        // posts back as a browser would; the regex relies on this attribute order.
        var form = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // Boxes and lists are reset first, so anything not passed in fields is posted empty or at
        // its default, whatever the page showed.
        foreach (var box in new[] { "TextBox1", "TextBox2", "TextBox3", "TextBox4" }) form[box] = "";
        form["DropDownList1"] = "0";
        form["DropDownList2"] = "Toxic";
        foreach (var (name, value) in fields) form[name] = value;
        form[button] = button;
        return Http.PostAsync(Base + "WebForm1.aspx", new FormUrlEncodedContent(form));
    }

    /// <summary>Opens WebForm1.aspx and clicks a button; Button6 and Button7 after showing Panel1 with its code.</summary>
    public async Task<string> Click(string button, params (string, string)[] fields)
    {
        string page = await Get("WebForm1.aspx");
        // Button6 and Button7 are rendered only after Button12 is posted with the code, so that
        // page is the one posted back.
        if (button is "Button6" or "Button7") page = await Read(await Send(page, "Button12", ("TextBox4", PanelCode)));
        return await Read(await Send(page, button, fields));
    }

    static async Task<string> Read(HttpResponseMessage response)
    {
        string body = await response.Content.ReadAsStringAsync();
        // Any status but 200 fails the test with the body as the message; tests that expect a
        // redirect or an error call Send directly.
        Assert.True(response.StatusCode == HttpStatusCode.OK, body);
        return body;
    }

    public static string Label(string page) =>
        WebUtility.HtmlDecode(Regex.Match(page, "<span id=\"Label1\">(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);

    public static string Grid(string page) => Regex.Match(page, "<table[^>]*id=\"DataGrid1\".*?</table>", RegexOptions.Singleline).Value;

    /// <summary>
    /// Expects any value attribute before name; a box without one gives an empty string.
    /// </summary>
    public static string Box(string page, string name) =>
        Regex.Match(page, $"<input type=\"text\"(?: value=\"([^\"]*)\")? name=\"{name}\"").Groups[1].Value;

    /// <summary>Rows of the tox_99 file; values go in as parameters.</summary>
    public List<string[]> Rows(string sql, params (string, object)[] args)
    {
        // Opens a fresh connection per call; values come back as text or null, so count(*) reads
        // as "2".
        using var connection = new SqliteConnection("Data Source=" + Db);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        var rows = new List<string[]>();
        while (reader.Read())
            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetString(i)).ToArray());
        return rows;
    }

    public void Dispose()
    {
        // Sends SIGTERM to the bash running start.sh and waits up to 30 seconds. It then clears
        // pooled SQLite connections, which could hold tox_99.db open, before deleting dir.
        Process.Start("kill", ["-TERM", process.Id.ToString()]).WaitForExit();
        process.WaitForExit(30000);
        SqliteConnection.ClearAllPools();
        Directory.Delete(dir, true);
    }
}
