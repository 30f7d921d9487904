/*
 * Shows one magazine's images twenty per page and lets the owner set a cover, delete an image,
 * delete the whole magazine or go to the upload page. Page_Load reads id on every request. On the
 * first load it binds the current page and, when pi is in the query, stores that file as the cover
 * after an ownership check. On every load it shows the background music name and enables the view
 * button only for an odd image count. Deletes remove files from disk together with the matching
 * project entry in FileName.xml, or remove the whole folder and the database row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using EvreTix.BLL;
using System.Xml;
using EvreTix.Model;
using System.IO;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvreTix.SQLDAL;
using EvreTix.WebBLL;
using EvreTix.BLL.User;
using EvreTix.Model.User;

public partial class User_Magazine_MagazContent : System.Web.UI.Page
{

    B_User ull = new B_User();
    M_UserInfo uinfo = new M_UserInfo();
    B_UserMagazine umaga = new B_UserMagazine();
    M_Usermagazine maga = new M_Usermagazine();
    public string path = string.Empty;
    public string name = "";
    public string url = string.Empty;
    public string type = string.Empty;
    public string picpath = string.Empty;
    public string Num = string.Empty;
    /// <summary>
    /// Read from the request on every load and used by every handler and helper below.
    /// </summary>
    public int id;
    public int userid;
    protected void Page_Load(object sender, EventArgs e)
    {
        id = Convert.ToInt32(Request["id"]);
        if (!IsPostBack)
        {
            userid = ull.GetLogin().UserID;
            BindMaga();
            if (Request.QueryString["pi"] != null)
            {
                string pi = Request.QueryString["pi"];
                // The cover change runs only on a GET carrying pi, after the page has already been
                // bound.
                maga = umaga.GetSelectById(id);
                if (maga.UserID != userid)
                {
                    Response.Write("<script>alert('无权操作该杂志！');</script>");
                    return;
                }
                // Only the file name of pi is kept and appended to Url, e.g.
                // pi=ClientBin/Magazine/7/Spring/a.jpg stores ClientBin/Magazine/7/Spring/a.jpg.
                maga.MagPic = maga.Url + "/" + Path.GetFileName(pi);
                umaga.GetUpdata(maga);
                Response.Write("<script>alert('设置成功！');</script>");
            }

        }
        DataTable dat = umaga.Sel(id);
        // An empty MusicUrl shows the no-music text; otherwise the name is HTML-encoded into the
        // label.
        if (dat.Rows[0]["MusicUrl"].ToString() == "")
        {
            L_Name.Text = "无背景音乐";
        }
        else
        {
            string musname = dat.Rows[0]["MusicUrl"].ToString();
            L_Name.Text = "当前背景音乐：" + HttpUtility.HtmlEncode(musname);
        }
        string paths = dat.Rows[0]["Url"].ToString();
        paths = Request.PhysicalApplicationPath + paths;
        DataTable dt = FileSystemObject.SearchFiles2(paths, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
        // Even counts, zero included, render a disabled button. Odd counts get an onclick that
        // opens the viewer; the name is JavaScript-encoded for the string literal and then
        // attribute-encoded for the onclick attribute.
        if (dt.Rows.Count % 2 == 0)
        {
            ViewLab.InnerHtml = " <input type='button' name='View_btn' value='浏览杂志' id='View_btn' class='btn btn-primary' disabled='true' />";
        }
        else
        {
            ViewLab.InnerHtml = " <input type='button' name='View_btn' value='浏览杂志' id='View_btn' class='btn btn-primary' onclick=\"window.open('/SlPage.aspx?Content=UserID="
                + dat.Rows[0]["UserID"].ToString() + "|MagazineName=" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(dat.Rows[0]["MagName"].ToString())) + "&id=" + dat.Rows[0]["ID"].ToString()
                + "&Num=" + dt.Rows.Count + "')\" />";
        }
    }
    protected void BindMaga()
    {
        #region 绑定数据
        DataTable dapicp = umaga.Sel(id);
        name = dapicp.Rows[0]["MagName"].ToString();
        url = dapicp.Rows[0]["Url"].ToString();
        string paths = dapicp.Rows[0]["Url"].ToString();
        paths = Request.PhysicalApplicationPath + paths;
        type = "jpg|gif|bmp|png";
        DataTable dt = FileSystemObject.SearchFiles2(paths, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
        int i;
        // The page number comes from the posted DropDownList1 value when present, else from
        // CurrentPage in the query. A missing value converts to 0, and a non-numeric one throws.
        if (Request.Form["DropDownList1"] != null)
        {
            i = Convert.ToInt32(Request.Form["DropDownList1"]);
        }
        else
        {
            i = Convert.ToInt32(Request.QueryString["CurrentPage"]);
        }
        if (i <= 0)//判断当前页在合理范围内
        {
            i = 1;
        }
        // PagedDataSource pages the file table in memory. CurrentPageIndex is zero-based, so page
        // 1 is index 0.
        PagedDataSource PDS = new PagedDataSource();
        PDS.DataSource = dt.DefaultView;
        PDS.AllowPaging = true;
        PDS.PageSize = 20;
        PDS.CurrentPageIndex = i - 1;
        DL_ShowMaga.DataSource = PDS;
        DL_ShowMaga.DataBind();
        // Num is the number of rows on the current page; Allnum is the total across all pages.
        Num = PDS.Count.ToString();
        Allnum.Text = PDS.DataSourceCount.ToString();//图片总数
        int sumpage, uppage, downpage, endpage;

        sumpage = PDS.PageCount;//页面总数

        uppage = i - 1;//上一页  i为传来的CurrentPage值

        downpage = i + 1;//下一页

        endpage = sumpage;//尾页

        // For example, 45 images make 3 pages. On page 3 the next link points at 3 and is
        // disabled; on page 1 the previous link points at 0 and is disabled.
        if (sumpage <= i)
        {
            downpage = sumpage;
            Downpage.Enabled = false;
        }
        else
        {
            Downpage.Enabled = true;
        }
        if (uppage <= 0)
        {
            uppage = 0;
            Uppage.Enabled = false;
        }
        else
        {
            Uppage.Enabled = true;
        }

        /*******菜单按钮********/

        Toppage.Text = "<a href=?CurrentPage=" + 0 + "&id=" + id + ">首页</a>";
        Uppage.Text = "<a href=?Currentpage=" + uppage.ToString() + "&id=" + id + ">上一页</a>";
        Downpage.Text = "<a href=?Currentpage=" + downpage.ToString() + "&id=" + id + ">下一页</a>";
        Endpage.Text = "<a href=?Currentpage=" + endpage.ToString() + "&id=" + id + ">尾页</a>";
        Nowpage.Text = i.ToString();
        Sumpage.Text = sumpage.ToString();
        PageSize.Text = PDS.PageSize.ToString();
        // Items are added on every bind, and BindMaga runs only on the first load.
        for (int a = 1; a <= sumpage; a++)
        {
            DropDownList1.Items.Add(a.ToString());
        }
        #endregion
    }
    protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
    {
        Response.Redirect("MagazContent.aspx?Currentpage=" + DropDownList1.Text + "&id=" + id);
    }
    /// <summary>
    /// Builds a site-rooted URL for a file in the magazine folder and queries the row on each call,
    /// e.g. a.jpg becomes /ClientBin/Magazine/7/Spring/a.jpg.
    /// </summary>
    public string GetPic(string path)
    {
        DataTable gettable = umaga.Sel(id);
        path = "/" + gettable.Rows[0]["Url"].ToString() + "/" + path;
        return path;
    }
    protected void delet_Click(object sender, EventArgs e)
    {
        //删除杂志就是删除杂志文件夹（就可以了）
        DataTable dapicp = umaga.Sel(id);
        // The same owner check as the other handlers: a stored UserID different from the logged-in
        // user only writes an alert.
        if (DataConverter.CLng(dapicp.Rows[0]["UserID"]) != ull.GetLogin().UserID)
        {
            Response.Write("<script>alert('无权操作该杂志！');</script>");
            return;
        }
        url = dapicp.Rows[0]["Url"].ToString();
        string rut = Request.PhysicalApplicationPath + url;
        // Only the files directly inside the folder are deleted first, because Directory.Delete
        // without recursion throws on a folder that is not empty. The row is removed only after
        // the folder is gone.
        string[] filename = Directory.GetFiles(rut);
        foreach (string filess in filename)
        {
            File.Delete(filess);
        }
        Directory.Delete(rut);
        umaga.Del("ID=" + id);

        Response.Write("<script>alert('删除成功！');location.href='AddMagazine.aspx';</script>");
    }

    protected void BT_Upload_Click(object sender, EventArgs e)
    {
        Response.Redirect("UpPic.aspx?id=" + id);
    }

    /// <summary>
    /// 首页预览效果
    /// </summary>
    protected string ShowDivStr(string pa)
    {
        // Turns a physical path into an application-relative path with forward slashes and places
        // it URL-encoded in the cover link. Page_Load later keeps only its file name.
        picpath = pa;
        pa = pa.Replace(this.Request.PhysicalApplicationPath, "");
        pa = pa.Replace("\\", "/");
        string str = "<div class=menuitems><a href=MagazContent.aspx?id=" + id + "&pi=" + HttpUtility.UrlEncode(pa) + " >设为封面</a></div>";
        return str;
    }

    protected void DL_ShowMaga_ItemCommand(object sender, DataListCommandEventArgs e)
    {
        // For Del, the file deleted is Url plus this argument. The XML name is the argument with
        // every / removed, e.g. /a.jpg gives a.jpg.
        string picpath = e.CommandArgument.ToString().Replace("\\", "/");
        DataTable gettable = umaga.Sel(id);
        if (DataConverter.CLng(gettable.Rows[0]["UserID"]) != ull.GetLogin().UserID)
        {
            Response.Write("<script>alert('无权操作该杂志！');</script>");
            return;
        }
        url = gettable.Rows[0]["Url"].ToString();
        if (e.CommandName == "Del")
        {
            FileSystemObject.Delete(Request.PhysicalApplicationPath + url + picpath, FsoMethod.File);
            DelToXML(picpath.Replace("/", ""));
            // Redirecting reloads the page so the list and counts reflect the deletion.
            Response.Redirect("/User/Magazine/MagazContent.aspx?id=" + Request["id"]);
        }
    }
    //删除该节点。
    protected void DelToXML(string picname)
    {
        id = Convert.ToInt32(Request["id"]);
        DataTable dapicp = umaga.Sel(id);
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        string fileloc = Request.PhysicalApplicationPath + dapicp.Rows[0]["Url"] + "\\FileName.xml";
        xmldoc.Load(fileloc);
        XmlNode rot = xmldoc.DocumentElement;
        XmlNodeList nl = xmldoc.GetElementsByTagName("project");
        for (int i = 0; i < nl.Count; i++)
        {
            if (nl.Item(i).Attributes.GetNamedItem("name").Value == picname)   //注意：这里是节点的属性名称，如果相等
            {
                rot.RemoveChild(nl.Item(i));
            }
        }
        xmldoc.Save(fileloc);  //保存修改之后的XML文件
    }
}
