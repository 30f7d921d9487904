/*
 * End-to-end tests that drive the running site through Site. They cover login and its redirect
 * rule, creating and editing magazines, and uploading, listing, covering, deleting and paging
 * pictures. Each test signs in a fresh user, so rows and folders never collide between tests.
 * Outcomes are checked in the page HTML, in the database through psql and on disk under the
 * magazine folders. Several postbacks name a DataList control such as DL_ShowMaga$ctl00$LB_Del as
 * the event target, where ctl00 picks the first item.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace EvreTix.Tests;

public class LoginTests
{
    [Fact]
    public void WrongPasswordAlertsAndRightOneSignsIn()
    {
        var site = new Site();
        string name = Site.NewUser();
        var root = new Uri("http://127.0.0.1:8080/");
        var wrong = site.Post("/user/login.aspx", new() { ["txtUserName"] = name, ["txtPassword"] = "bad", ["btnLogin"] = "登录" });
        Assert.Contains("alert('用户名或密码错误！')", wrong.Body);
        // No forms cookie is set after a failed login.
        Assert.Null(site.Cookies.GetCookies(root)[".MONOAUTH"]);

        // The ReturnUrl decodes to an absolute http URL, which the login page rejects, so the
        // redirect goes to the default magazine list.
        var right = site.Post("/user/login.aspx?ReturnUrl=http%3a%2f%2fexample.com%2f", new() { ["txtUserName"] = name, ["txtPassword"] = "pw", ["btnLogin"] = "登录" });
        Assert.Equal(HttpStatusCode.Found, right.Status);
        Assert.Equal("/User/Magazine/AddMagazine.aspx", right.Location);
        Assert.NotNull(site.Cookies.GetCookies(root)[".MONOAUTH"]);
    }
}

public class MagazineTests
{
    [Fact]
    public void CreateRefusesEmptyNameAndStoresTwoMagazines()
    {
        var site = Site.SignedIn();
        var empty = site.Post("/User/Magazine/AddMagazPic.aspx", new() { ["txtCategName"] = "", ["butEnter"] = "保存" });
        Assert.Contains("alert('杂志名不能为空！')", empty.Body);
        // The refusal writes no row.
        Assert.Equal("0", Site.Sql($"SELECT count(*) FROM UserMagazine WHERE UserID={site.UserID}"));

        site.CreateMagazine("春天");
        site.CreateMagazine("夏天的海");
        var slash = site.Post("/User/Magazine/AddMagazPic.aspx", new() { ["txtCategName"] = "春/夏", ["butEnter"] = "保存" });
        Assert.Contains("alert('杂志名不能含有路径！')", slash.Body);
        var again = site.Post("/User/Magazine/AddMagazPic.aspx", new() { ["txtCategName"] = "春天", ["butEnter"] = "保存" });
        Assert.Contains("alert('杂志名已存在！')", again.Body);
        Assert.Equal("2", Site.Sql($"SELECT count(*) FROM UserMagazine WHERE UserID={site.UserID}"));
        // As a path, "春/夏" would have created a 春 folder. Its absence shows the refusal happened
        // before any folder was made.
        Assert.False(Directory.Exists(site.Folder("春")));
        foreach (string name in new[] { "春天", "夏天的海" })
        {
            // Each new magazine folder starts with a FileName.xml holding an empty projects
            // element.
            string xml = File.ReadAllText(Path.Combine(site.Folder(name), "FileName.xml"));
            Assert.Matches(@"<projects>\s*</projects>", xml);
        }
        string list = site.Get("/User/Magazine/AddMagazine.aspx").Body;
        Assert.Contains(">春天</a>", list);
        Assert.Contains(">夏天的海</a>", list);
        // Both magazines lack a cover, so the placeholder image and its label each appear once per
        // magazine.
        Assert.Equal(2, Regex.Matches(list, "/UploadFiles/nopic.gif").Count);
        Assert.Equal(2, Regex.Matches(list, "未上传图片").Count);
    }

    [Fact]
    public void EditShowsStoredValuesAndSavesChanges()
    {
        var site = Site.SignedIn();
        site.Post("/User/Magazine/AddMagazPic.aspx", new()
        {
            ["txtCategName"] = "旅行", ["TB_Introduction"] = "简介", ["musicurl"] = "a.mp3", ["magazineclass"] = "游记",
            ["isOpen"] = "0", ["isRepeat"] = "1", ["butEnter"] = "保存"
        });
        // The user owns only this magazine, so the query yields a single ID.
        int id = int.Parse(Site.Sql($"SELECT ID FROM UserMagazine WHERE UserID={site.UserID}"));
        string url = "/User/Magazine/AddMagazPic.aspx?id=" + id;
        string form = site.Get(url).Body;
        Assert.Contains("value=\"旅行\"", form);
        Assert.Matches(">\\s*简介</textarea>", form);
        Assert.Contains("value=\"a.mp3\"", form);
        Assert.Contains("value=\"游记\"", form);
        Assert.Contains("name=\"isOpen\" value=\"0\" checked=\"checked\"", form);

        var saved = site.Post(url, new()
        {
            ["txtCategName"] = "新旅行", ["TB_Introduction"] = "新简介", ["musicurl"] = "b&c.mp3", ["magazineclass"] = "风景",
            ["isOpen"] = "1", ["isRepeat"] = "0", ["butEnter"] = "保存"
        });
        Assert.Contains("修改成功！", saved.Body);
        Assert.Contains(">新旅行</a>", site.Get("/User/Magazine/AddMagazine.aspx").Body);
        form = site.Get(url).Body;
        // The & in b&c.mp3 must come back HTML-encoded, both in the form and on the content page.
        Assert.Contains("value=\"b&amp;c.mp3\"", form);
        Assert.Contains("当前背景音乐：b&amp;c.mp3<", site.Get("/User/Magazine/MagazContent.aspx?id=" + id).Body);
        Assert.Contains("name=\"isRepeat\" value=\"0\" checked=\"checked\"", form);
    }

    [Fact]
    public void UserWithoutMagazineIsTold()
    {
        // A brand-new user owns no magazine, so the list page shows its empty message.
        Assert.Contains("你还没有电子杂志", Site.SignedIn().Get("/User/Magazine/AddMagazine.aspx").Body);
    }
}

public class PictureTests
{
    /// <summary>
    /// Fetches the picture page for a magazine; query appends paging parameters such as
    /// &amp;Currentpage=2.
    /// </summary>
    static string Content(Site site, int id, string query = "") =>
        site.Get($"/User/Magazine/MagazContent.aspx?id={id}{query}").Body;

    [Fact]
    public void UploadSavesFilesAndListsThem()
    {
        // An anonymous request is redirected straight to the login page, with no ReturnUrl in the
        // Location.
        Assert.Equal("/user/login.aspx", new Site().Get("/User/Magazine/UpPic.aspx?id=1").Location);

        var site = Site.SignedIn();
        int id = site.CreateMagazine("相册");
        // One bad extension refuses the whole upload, so the folder still holds only FileName.xml.
        Assert.Contains("alert('只能上传jpg、png、gif、bmp图片！')", site.Upload(id, new() { ["UpPic1"] = "a.gif", ["UpPic2"] = "notes.txt" }).Body);
        Assert.Single(Directory.GetFiles(site.Folder("相册")));
        // Client paths containing / or \ are reduced to their file names, so c.gif and b.png land
        // directly in the folder.
        var page = site.Upload(id, new() { ["UpPic1"] = "a.gif", ["UpPic2"] = "sub/c.gif", ["UpPic3"] = @"C:\pics\b.png" });
        Assert.Equal("MagazContent.aspx?id=" + id, page.Location.Split('/').Last());
        Assert.True(File.Exists(Path.Combine(site.Folder("相册"), "a.gif")));
        Assert.True(File.Exists(Path.Combine(site.Folder("相册"), "b.png")));
        Assert.True(File.Exists(Path.Combine(site.Folder("相册"), "c.gif")));
        string xml = File.ReadAllText(Path.Combine(site.Folder("相册"), "FileName.xml"));
        Assert.Contains("<project name=\"a.gif\">", xml);
        Assert.Contains("<project name=\"b.png\">", xml);

        string content = Content(site, id);
        Assert.Contains($"/ClientBin/Magazine/{site.UserID}/相册/a.gif", content);
        Assert.Contains($"/ClientBin/Magazine/{site.UserID}/相册/b.png", content);
        // Allnum counts all three pictures.
        Assert.Contains("<span id=\"Allnum\">3</span>", content);
    }

    [Fact]
    public void UploadAfterRenameUsesTheMagazineFolder()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("秋天");
        // Renaming to 深秋 keeps the folder under the first name, and the upload must still find
        // that folder.
        site.Post("/User/Magazine/AddMagazPic.aspx?id=" + id, new() { ["txtCategName"] = "深秋", ["isOpen"] = "1", ["isRepeat"] = "1", ["butEnter"] = "保存" });
        Assert.Equal(HttpStatusCode.Found, site.Upload(id, new() { ["UpPic1"] = "leaf.jpg" }).Status);
        Assert.Contains("<project name=\"leaf.jpg\">", File.ReadAllText(Path.Combine(site.Folder("秋天"), "FileName.xml")));
    }

    [Fact]
    public void SetCoverShowsThePictureInTheList()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("封面");
        site.Upload(id, new() { ["UpPic1"] = "Tom's cover.png" });
        // Picks the set-cover link out of the page. The name Tom's checks that the apostrophe
        // survives the link and is encoded as &#39; in the list's img tag.
        string link = Regex.Match(Content(site, id), "<a href=(MagazContent.aspx[^ ]+) >设为封面").Groups[1].Value;
        Assert.Contains("设置成功！", site.Get("/User/Magazine/" + link).Body);
        Assert.Contains($"<img src='/ClientBin/Magazine/{site.UserID}/封面/Tom&#39;s cover.png'", site.Get("/User/Magazine/AddMagazine.aspx").Body);
    }

    [Fact]
    public void DeletePictureRemovesFileAndXmlNode()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("删图");
        site.Upload(id, new() { ["UpPic1"] = "a.gif", ["UpPic2"] = "b.gif" });
        // Takes the first listed picture's file name, since no listing order is assumed; the
        // postback below deletes the first DataList item.
        string first = Regex.Match(Content(site, id), "<img src='[^']*/([^/']+)'").Groups[1].Value;
        string other = first == "a.gif" ? "b.gif" : "a.gif";
        // Posting with the link as __EVENTTARGET and no other fields deletes that item, after
        // which the page redirects.
        var page = site.Post("/User/Magazine/MagazContent.aspx?id=" + id, new(), "DL_ShowMaga$ctl00$LB_Del");
        Assert.Equal(HttpStatusCode.Found, page.Status);
        Assert.False(File.Exists(Path.Combine(site.Folder("删图"), first)));
        Assert.True(File.Exists(Path.Combine(site.Folder("删图"), other)));
        string xml = File.ReadAllText(Path.Combine(site.Folder("删图"), "FileName.xml"));
        Assert.DoesNotContain($"name=\"{first}\"", xml);
        Assert.Contains($"name=\"{other}\"", xml);
    }

    [Fact]
    public void DeleteMagazineRemovesFolderAndRow()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("旧杂志");
        site.Upload(id, new() { ["UpPic1"] = "a.gif" });
        // The delet button removes the whole magazine: its folder, its row and its list entry.
        var page = site.Post("/User/Magazine/MagazContent.aspx?id=" + id, new() { ["delet"] = "删除杂志" });
        Assert.Contains("删除成功！", page.Body);
        Assert.False(Directory.Exists(site.Folder("旧杂志")));
        Assert.Equal("0", Site.Sql("SELECT count(*) FROM UserMagazine WHERE ID=" + id));
        Assert.DoesNotContain("旧杂志", site.Get("/User/Magazine/AddMagazine.aspx").Body);
    }

    [Fact]
    public void OtherUsersMagazineIsRefused()
    {
        var owner = Site.SignedIn();
        int id = owner.CreateMagazine("私人");
        owner.Upload(id, new() { ["UpPic1"] = "a.gif" });
        var other = Site.SignedIn();
        string url = "/User/Magazine/MagazContent.aspx?id=" + id;
        // A second user attempts five operations on the owner's magazine: edit, upload, set cover,
        // delete picture and delete magazine. Each must be refused with the same alert.
        foreach (var page in new[] {
            other.Post("/User/Magazine/AddMagazPic.aspx?id=" + id, new() { ["txtCategName"] = "改名", ["isOpen"] = "1", ["isRepeat"] = "1", ["butEnter"] = "保存" }),
            other.Upload(id, new() { ["UpPic1"] = "b.gif" }),
            other.Get(url + "&pi=a.gif"),
            other.Post(url, new(), "DL_ShowMaga$ctl00$LB_Del"),
            other.Post(url, new() { ["delet"] = "删除杂志" }) })
            Assert.Contains("alert('无权操作该杂志！')", page.Body);
        // "私人|" means the name is unchanged and MagPic is still empty, so no cover was set.
        Assert.Equal("私人|", Site.Sql("SELECT MagName || '|' || MagPic FROM UserMagazine WHERE ID=" + id));
        // Ordinal order puts "FileName.xml" before "a.gif" because 'F' sorts before 'a'. This
        // shows b.gif never arrived and a.gif was not deleted.
        Assert.Equal(["FileName.xml", "a.gif"], Directory.GetFiles(owner.Folder("私人")).Select(Path.GetFileName).Order(StringComparer.Ordinal));
    }

    [Fact]
    public void ViewerOpensOnlyWithOddPictureCount()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("Tom's 画册");
        site.Upload(id, new() { ["UpPic1"] = "a.gif" });
        string viewer = $"/SlPage.aspx?Content=UserID={site.UserID}|MagazineName=Tom\\u0027s 画册&id={id}&Num=1";
        Assert.Contains("onclick=\"window.open('" + viewer + "')\"", Content(site, id));
        Assert.Contains(">Tom&#39;s 画册</a>", site.Get("/User/Magazine/AddMagazine.aspx").Body);
        // A postback on the first list item's LB_Scan link emits the same window.open call as the
        // content page.
        var scan = site.Post("/User/Magazine/AddMagazine.aspx", new(), "DL_MagaPic$ctl00$LB_Scan");
        Assert.Contains("<script>window.open('" + viewer + "');</script>", scan.Body);

        // A second picture makes the count even, so the viewer button is disabled and the list
        // shows a warning.
        site.Upload(id, new() { ["UpPic1"] = "b.gif" });
        Assert.Contains("disabled='true'", Content(site, id));
        Assert.Contains("不能正常浏览", site.Get("/User/Magazine/AddMagazine.aspx").Body);
    }

    [Fact]
    public void PagingShowsTheRestAndCountsAll()
    {
        var site = Site.SignedIn();
        int id = site.CreateMagazine("多图");
        site.Upload(id, new() { ["UpPic1"] = "p00.gif" });
        // Copies p01 to p22 on disk beside p00, giving 23 pictures without going through
        // UpPic.aspx.
        for (int i = 1; i < 23; i++)
            File.Copy(Path.Combine(site.Folder("多图"), "p00.gif"), Path.Combine(site.Folder("多图"), $"p{i:00}.gif"));

        string first = Content(site, id);
        // At 20 per page, page one shows 20 set-cover links and page two the remaining 23 - 20 =
        // 3, while Allnum reports all 23 on each page.
        Assert.Equal(20, Regex.Matches(first, "设为封面").Count);
        Assert.Contains("<span id=\"Allnum\">23</span>", first);
        Assert.Equal(3, Regex.Matches(Content(site, id, "&Currentpage=2"), "设为封面").Count);

        // Changing DropDownList1 to 2 posts back and redirects to the Currentpage=2 address.
        var jump = site.Post("/User/Magazine/MagazContent.aspx?id=" + id, new() { ["DropDownList1"] = "2" }, "DropDownList1");
        Assert.Equal($"/User/Magazine/MagazContent.aspx?Currentpage=2&id={id}", jump.Location);
        string second = site.Get(jump.Location).Body;
        Assert.Equal(3, Regex.Matches(second, "设为封面").Count);
        Assert.Contains("<span id=\"Allnum\">23</span>", second);
    }
}
