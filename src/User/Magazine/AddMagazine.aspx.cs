/*
 * Lists the logged-in user's magazines in a DataList and opens a viewer for one of them. BindMaga
 * fetches the rows by UserID, recreates any missing magazine folder together with an empty
 * FileName.xml, and counts the images of the first magazine into Num. For each item, GetScan and
 * GetScans count the image files in that magazine's folder and pick a label or status text by
 * whether the count is odd. The Scan command opens /SlPage.aspx with the user, name, id and count.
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

public partial class User_Magazine_AddMagazine : System.Web.UI.Page
{
    B_User ull = new B_User();
    M_UserInfo uinfo = new M_UserInfo();
    B_UserMagazine umaga = new B_UserMagazine();
    M_Usermagazine maga = new M_Usermagazine();
    public string con = "";
    public string userid = string.Empty;
    /// <summary>
    /// Overwritten by every image count taken on this page, so it holds the most recent one.
    /// </summary>
    public string Num = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            uinfo = ull.GetLogin();
            userid = uinfo.UserID.ToString();
            BindMaga();
        }
    }
    #region 基本函数
    //绑定
    protected void BindMaga()
    {
        int user = uinfo.UserID;
        //获取杂志数据列表
        DataTable mag = umaga.Sel("UserID=" + user,"");
        // A null or empty result only sets the message; binding still runs below.
        if (mag == null || mag.Rows.Count < 1)
        {
            con = "你还没有电子杂志";
        }
        else
        {
            //枚举所有杂志，创建杂志文件夹
            for (int i = 0; i < mag.Rows.Count; i++)
            {
                // A magazine whose folder is gone gets a new folder and an empty FileName.xml, so
                // the counts and later uploads find a folder to work with.
                string path = mag.Rows[i]["Url"].ToString();
                path = Request.PhysicalApplicationPath+ path;
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                    CreateXML(path);
                }
            }
            //杂志第一页
            umaga.Sel(user);
           string magname = mag.Rows[0]["Url"].ToString();
             magname = Request.PhysicalApplicationPath + magname;
             // SearchFiles2 takes a |-separated pattern list, and its row count is the number of
             // images in the first magazine's folder.
             DataTable dt = FileSystemObject.SearchFiles2(magname, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
             Num = dt.Rows.Count.ToString();
        }
        DL_MagaPic.DataSource = mag;
        DL_MagaPic.DataBind();
    }
    //获取杂志图片
    public string GetPic(string path)
    {
        // An empty path yields the placeholder image. Otherwise the stored relative path becomes
        // site-rooted, e.g. ClientBin/Magazine/7/Spring/a.jpg becomes
        // /ClientBin/Magazine/7/Spring/a.jpg.
        if (path == "")
        {
            return "/UploadFiles/nopic.gif";
        }
        else
        {
            path = "/" + path;
            return path;
        }
    }
    #endregion
    //功能
    protected void DL_MagaPic_ItemCommand(object sender, DataListCommandEventArgs e)
    {
        // The command argument carries the magazine id. The image count is recomputed for it
        // before the command name is checked.
        int ids = DataConverter.CLng(e.CommandArgument);
        DataTable gettable = umaga.Sel(ids);
        string dataur = gettable.Rows[0]["Url"].ToString();
        dataur = Request.PhysicalApplicationPath + dataur;
        DataTable dt = FileSystemObject.SearchFiles2(dataur, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
        Num = dt.Rows.Count.ToString();
        if (e.CommandName == "Scan")
        {
            userid = ull.GetLogin().UserID.ToString();
            // MagName is JavaScript-string encoded because it sits inside a quoted script literal.
            Response.Write("<script>window.open('/SlPage.aspx?Content=UserID=" + userid + "|MagazineName=" + HttpUtility.JavaScriptStringEncode(gettable.Rows[0]["MagName"].ToString()) + "&id=" + ids + "&Num=" + Num + "');</script>");
        }
    }

    //判断图片浏览
    protected string GetScan(string ids)
    {
        int id = DataConverter.CLng(ids);
        DataTable gettable = umaga.Sel(id);
        string dataur = gettable.Rows[0]["Url"].ToString();
        dataur = Request.PhysicalApplicationPath + dataur;
        DataTable dt = FileSystemObject.SearchFiles2(dataur, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
        Num = dt.Rows.Count.ToString();
        // Zero images give no label. An odd count gives the browse label and an even count gives
        // none, e.g. 3 shows it and 4 hides it. GetScans covers the other cases, so exactly one of
        // the two returns text.
        if (Num == "0")
        {
            return "";
        }
        else
        {
            if (DataConverter.CLng(Num) % 2 != 0)
            {
                return "浏览";
            }
            else
                return "";
        }
    }
    //显示浏览状态
    protected string GetScans(string ids)
    {
        int id = DataConverter.CLng(ids);
        DataTable gettable = umaga.Sel(id);
        string dataur = gettable.Rows[0]["Url"].ToString();
        dataur = Request.PhysicalApplicationPath + dataur;
        DataTable dt = FileSystemObject.SearchFiles2(dataur, "*" + ".jpg|" + "*" + ".png|" + "*" + ".gif|" + "*" + ".bmp");
        Num = dt.Rows.Count.ToString();
        // This is the mirror of GetScan: a message for zero images, nothing for an odd count, and
        // a message for an even count.
        if (Num == "0")
        {
            return "未上传图片";
        }
        else
        {
            if (DataConverter.CLng(Num) % 2 != 0)
            {
                return "";
            }
            else
                return "不能正常浏览";
        }
    }

    //创建杂志XML文件
    protected void CreateXML(string magname)
    {
        // 创建一个新的XMLdocument 
        XmlDocument xmldoc = new XmlDocument();
        XmlNode Node_Define = xmldoc.CreateXmlDeclaration("1.0", "utf-8", null);
        xmldoc.AppendChild(Node_Define);
        // 创建一个根节点
        XmlElement root = xmldoc.CreateElement("", "projects", "");
        XmlText ChildNode = xmldoc.CreateTextNode("");
        root.AppendChild(ChildNode);
        // 将根节点添加到XMLdocument中 
        xmldoc.AppendChild(root);
        // Same layout as in AddMagazPic: a declaration plus an empty projects root, replacing any
        // existing file.
        xmldoc.Save(magname + "\\FileName.xml");
    }
}
