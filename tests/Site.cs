/*
 * Test client for the running site. Site wraps an HttpClient with its own cookie jar and no
 * automatic redirects, and it replays Web Forms postbacks by scraping each page's hidden state
 * first. It reaches the database directly through psql to seed users and read back IDs. SignedIn
 * chains NewUser, a login postback and an ID lookup, and the magazine helpers build on the
 * resulting UserID.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests;

/// <summary>
/// Location is the raw redirect target, or null when there is none.
/// </summary>
public record Page(HttpStatusCode Status, string Location, string Body);

// A browser on the started site (http://127.0.0.1:8080/): cookies, and forms posted the Web Forms way
public class Site
{
    public static readonly string Src = FindSrc();
    public readonly CookieContainer Cookies = new();
    /// <summary>
    /// Set by SignedIn; Folder and the magazine lookups rely on it.
    /// </summary>
    public int UserID;
    readonly HttpClient client;

    public Site()
    {
        // Redirects are not followed, so tests can assert the status and Location themselves.
        client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false })
        { BaseAddress = new Uri("http://127.0.0.1:8080") };
    }

    static string FindSrc()
    {
        // Walks up from the test binary folder until it finds a folder holding src/Web.config.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "src", "Web.config"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "src");
    }

    public static string Sql(string sql)
    {
        // -t and -A print bare unaligned values, so after trimming a count comes back as plain
        // "2".
        var psi = new ProcessStartInfo("psql", ["-h", "127.0.0.1", "-U", "evretix", "-d", "evretix", "-tAc", sql])
        { RedirectStandardOutput = true };
        psi.Environment["PGPASSWORD"] = "evretix";
        using var p = Process.Start(psi);
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Trim();
    }

    // adds a user as README does; returns its name, password "pw"
    public static string NewUser()
    {
        // "t" plus ten hex digits of a new GUID keeps names unique per run.
        string name = "t" + Guid.NewGuid().ToString("N")[..10];
        Sql($"INSERT INTO Users(UserName, Password) VALUES ('{name}', md5('pw'))");
        return name;
    }

    public static Site SignedIn()
    {
        var site = new Site();
        string name = NewUser();
        site.Post("/user/login.aspx", new() { ["txtUserName"] = name, ["txtPassword"] = "pw", ["btnLogin"] = "登录" });
        // The login cookie is now in the jar. The ID is read from the database because the login
        // page only redirects.
        site.UserID = int.Parse(Sql($"SELECT UserID FROM Users WHERE UserName='{name}'"));
        return site;
    }

    public Page Get(string url) => Send(new HttpRequestMessage(HttpMethod.Get, url));

    // loads the page, then posts its __VIEWSTATE and __EVENTVALIDATION with the fields, as multipart when files are given
    public Page Post(string url, Dictionary<string, string> fields, string eventTarget = null, Dictionary<string, string> files = null)
    {
        // The GET first fetches the hidden fields that the postback must echo. They are written
        // into the caller's dictionary.
        string html = Get(url).Body;
        foreach (string hidden in new[] { "__VIEWSTATE", "__EVENTVALIDATION" })
        {
            var m = Regex.Match(html, $"id=\"{hidden}\" value=\"([^\"]*)\"");
            if (m.Success) fields[hidden] = m.Groups[1].Value;
        }
        if (eventTarget != null) fields["__EVENTTARGET"] = eventTarget;
        HttpContent content = new FormUrlEncodedContent(fields);
        if (files != null)
        {
            var multipart = new MultipartFormDataContent();
            foreach (var f in fields) multipart.Add(new StringContent(f.Value), f.Key);
            // Each file gets the same GIF header bytes whatever its name; the dictionary value is
            // sent as the client file name.
            foreach (var f in files) multipart.Add(new ByteArrayContent("GIF89a"u8.ToArray()), f.Key, f.Value);
            content = multipart;
        }
        return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
    }

    Page Send(HttpRequestMessage request)
    {
        var response = client.Send(request);
        return new Page(response.StatusCode, response.Headers.Location?.OriginalString, response.Content.ReadAsStringAsync().Result);
    }

    // creates a magazine through AddMagazPic.aspx, returns its ID
    public int CreateMagazine(string name)
    {
        var page = Post("/User/Magazine/AddMagazPic.aspx", new() { ["txtCategName"] = name, ["isOpen"] = "1", ["isRepeat"] = "1", ["butEnter"] = "保存" });
        Assert.Contains("创建成功！", page.Body);
        // Quotes are doubled so that names like Tom's stay valid SQL.
        return int.Parse(Sql($"SELECT ID FROM UserMagazine WHERE UserID={UserID} AND MagName='{name.Replace("'", "''")}'"));
    }

    // uploads files (field name → client file name) through UpPic.aspx
    public Page Upload(int id, Dictionary<string, string> files) =>
        Post("/User/Magazine/UpPic.aspx?id=" + id, new() { ["Button1"] = "上传" }, files: files);

    public string Folder(string name) => Path.Combine(Src, "ClientBin", "Magazine", UserID.ToString(), name);
}
