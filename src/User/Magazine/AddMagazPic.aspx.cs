/*
 * Creates a new magazine for the logged-in user or edits an existing one. On the first load it
 * fills the background drop-down from the files under /ClientBin/mediaBG/. When an id is in the
 * request, it also copies that magazine's fields into the form and preselects its background. On
 * submit, an id means the existing row is updated after an ownership check. No id means a new
 * magazine: its name becomes a folder under ClientBin/Magazine/<UserID>/, a row is inserted, and
 * CreateXML writes a FileName.xml with an empty projects root. The chosen background reaches the
 * saved record through bgImg.Src, which the drop-down handler keeps in step with the selection.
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

public partial class User_Magazine_AddMagazPic : System.Web.UI.Page
{
    B_User ull = new B_User();
    /// <summary>
    /// Set from GetLogin at the start of each handler that reads it, because a new page instance is
    /// created for every request.
    /// </summary>
    M_UserInfo uinfo;
    B_UserMagazine umaga = new B_UserMagazine();
    /// <summary>
    /// Filled field by field in butEnter_Click, then passed to either the update or the insert.
    /// </summary>
    M_Usermagazine magaz = new M_Usermagazine();
    SaveAsFile saf = new SaveAsFile();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            uinfo = ull.GetLogin();
            try
            {
                // GetDirectoryInfos returns a table with a name column. Each file becomes an item
                // whose text is the file name and whose value is the site-rooted URL, e.g. a.jpg
                // becomes /ClientBin/mediaBG/a.jpg. That URL form is also what Backgroud stores.
                foreach (DataRow DR in FileSystemObject.GetDirectoryInfos(System.Web.HttpContext.Current.Server.MapPath("/ClientBin/mediaBG/"), FsoMethod.File).Rows)
                {
                    DrpItemIcon.Items.Add(new ListItem(DR["name"].ToString(), "/ClientBin/mediaBG/" + DR["name"].ToString()));
                }
            }
            catch
            {
                // Any failure while listing the folder hides the preview image and shows the tip
                // instead.
                bgTip.Visible = true;
                bgImg.Visible = false;
            }
            string id = Request["id"];
            if (!string.IsNullOrEmpty(id))
            {
                // Edit mode. Fields are copied only on the first GET, so later postbacks keep what
                // the user typed.
                M_Usermagazine mu = umaga.GetSelectById(DataConverter.CLng(id));
                txtCategName.Text = mu.MagName;
                TB_Introduction.Text = mu.Synopsis;
                musicurl.Text = mu.MusicUrl;
                isOpen.SelectedValue = mu.IsOpen.ToString();
                bgImg.Src = mu.Backgroud;
                isRepeat.SelectedValue = mu.IsRepeat.ToString();
                magazineclass.Text = mu.Magclass.ToString();
                // Selects the item whose value equals the stored background URL exactly. If none
                // matches, the list keeps its default selection.
                foreach (ListItem item in DrpItemIcon.Items)
                {
                    if (item.Value == mu.Backgroud)
                    {
                        item.Selected = true;
                    }
                }
            }
            try
            {
                // Makes the preview follow the selected item. SelectedItem is null when the list
                // is empty, which throws and lands in the catch.
                bgImg.Src = DrpItemIcon.SelectedItem.Value;
            }
            catch
            {
                bgTip.Visible = true;
                bgImg.Visible = false;
            }
        }
    }
    protected void butEnter_Click(object sender, EventArgs e)
    {
        uinfo = ull.GetLogin();
        // The name is checked first because the create path also uses it as a folder name.
        if (txtCategName.Text == "")
        {
            Response.Write("<script>alert('杂志名不能为空！');</script>");
            return;
        }
        string id = Request["id"];
        string path = string.Empty;
        // bsp is the physical ClientBin folder with a trailing backslash, e.g. C:\site\ClientBin\.
        // Every magazine folder is built under it.
        string bsp = this.Request.PhysicalApplicationPath + "ClientBin" + "\\";
        string[] DirList = Directory.GetDirectories(bsp);
        int jg1 = Array.IndexOf(DirList, "Magazine");
        // isOpen and isRepeat are read from the raw form by control name and converted with
        // DataConverter.CLng. Backgroud takes whatever bgImg.Src holds at this point.
        magaz.IsOpen = DataConverter.CLng(Request["isOpen"]);
        magaz.Backgroud = bgImg.Src;
        magaz.IsRepeat = DataConverter.CLng(Request["isRepeat"]);
        if (!string.IsNullOrEmpty(id))
        {
            //不是新建,修改数据库即可
            M_Usermagazine mu = umaga.GetSelectById(DataConverter.CLng(id));
            // Only the owner may edit. A different stored UserID writes an alert and changes
            // nothing.
            if (mu.UserID != uinfo.UserID)
            {
                Response.Write("<script>alert('无权操作该杂志！');</script>");
                return;
            }
            // UserID, MagPic and Url are copied from the stored row, so an edit keeps the same
            // folder and cover. CreatTime is reset to now.
            magaz.UserID = mu.UserID;
            magaz.MagName = Request["txtCategName"];
            magaz.MagPic = mu.MagPic;
            magaz.CreatTime = System.DateTime.Now;
            magaz.Synopsis = Request["TB_Introduction"];
            magaz.Url = mu.Url;
            magaz.MusicUrl = Request.Form["musicurl"];
            magaz.ID = DataConverter.CLng(id);
            magaz.IsOpen = DataConverter.CLng(Request["isOpen"]);
            magaz.Magclass = magazineclass.Text;
            // On success it alerts and returns to the list page; a false result writes nothing.
            if (umaga.GetUpdata(magaz))
            {
                Response.Write("<script>alert('修改成功！');location.href='AddMagazine.aspx';</script>");
            }
        }
        else
        {
            //杂志名用作目录名
            if (txtCategName.Text.IndexOfAny(new char[] { '/', '\\' }) >= 0 || txtCategName.Text.Trim('.') == "")
            {
                // Reached when the name contains / or \ or is empty or only dots, since it is
                // appended to a folder path. For example, '..' trims to '' and is refused.
                Response.Write("<script>alert('杂志名不能含有路径！');</script>");
                return;
            }
            // A duplicate is judged by an existing folder on disk under the user's folder, not by
            // the database.
            if (Directory.Exists(bsp + "Magazine" + "\\" + uinfo.UserID + "\\" + txtCategName.Text))
            {
                Response.Write("<script>alert('杂志名已存在！');</script>");
                return;
            }
            magaz.UserID = uinfo.UserID;
            magaz.MagName = txtCategName.Text;
            magaz.MagPic = "";
            magaz.Synopsis = TB_Introduction.Text;
            magaz.CreatTime = System.DateTime.Now;
            magaz.MusicUrl = musicurl.Text;
            magaz.Magclass = magazineclass.Text;
            if (jg1 == -1)
            {
                //以下为带杂志名的目录
                string mga = bsp + "Magazine";
                // Directory.CreateDirectory does not fail when the folder already exists, so the
                // Magazine and user folders can be created again on every new magazine.
                Directory.CreateDirectory(mga);
                string mag1 = mga + "\\" + uinfo.UserID;
                Directory.CreateDirectory(mag1);
                path = mag1 + "\\" + this.txtCategName.Text;
                Directory.CreateDirectory(path);
                // Url is stored relative to the application root with forward slashes. For
                // example, C:\site\ClientBin\Magazine\7\Spring becomes
                // ClientBin/Magazine/7/Spring, and the other pages prepend PhysicalApplicationPath
                // or / to it.
                path = path.Replace(this.Request.PhysicalApplicationPath, "");  // 这里是为写入数据库中的
                path = path.Replace("\\", "/");
                magaz.Url = path;
                // The row is inserted before the XML is written, so a failure in CreateXML leaves
                // both the row and the folder in place.
                umaga.GetInsert(magaz);
                /********创建XML*********/
                CreateXML(Request.PhysicalApplicationPath + path);
                Response.Write("<script>alert('创建成功！');location.href='AddMagazine.aspx';</script>");
            }
            else
            {
                string mag = bsp + "Magazine" + "\\";
                //以下为带杂志名的目录
                string uid = Convert.ToString(uinfo.UserID);
                string[] BigDirList = Directory.GetDirectories(mag);
                int jg2 = Array.IndexOf(BigDirList, uid);
                if (jg2 == -1)
                {
                    path = mag + "\\" + uinfo.UserID;
                    Directory.CreateDirectory(path);
                    string JPath = path + "\\" + this.txtCategName.Text;
                    Directory.CreateDirectory(JPath);
                    JPath = JPath.Replace(this.Request.PhysicalApplicationPath, "");
                    JPath = JPath.Replace("\\", "/");
                    magaz.Url = path;
                    umaga.GetInsert(magaz);
                    /********创建XML*********/
                    CreateXML(path);
                    Response.Write("<script>alert('创建成功！');location.href='AddMagazine.aspx';</script>");
                }
                else
                {
                    path = mag + "\\" + uinfo.UserID + "\\" + this.txtCategName.Text;
                    Directory.CreateDirectory(path);
                    path = path.Replace(this.Request.PhysicalApplicationPath, "");  // 这里是为写入数据库中的
                    path = path.Replace("\\", "/");
                    magaz.Url = path;
                    magaz.MusicUrl = musicurl.Text;
                    umaga.GetInsert(magaz);
                    /********创建XML*********/
                    CreateXML(path);

                    Response.Write("<script>alert('创建成功！');location.href='AddMagazine.aspx';</script>");
                }
            }
        }
    }
    #region 基本操作函数
    /// <summary>
    /// Writes FileName.xml into the given folder with a UTF-8 declaration and an empty projects
    /// root. XmlDocument.Save replaces any existing file. UpPic appends project elements to this
    /// file, and MagazContent removes them.
    /// </summary>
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
        xmldoc.Save(magname + "\\FileName.xml");
    }
    #endregion

    protected void Button1_Click(object sender, EventArgs e)
    {
        Response.Redirect("AddMagazine.aspx");
    }
    protected void DrpItemIcon_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Keeps both the preview and the value later saved by butEnter_Click in step with the
        // chosen background.
        bgImg.Src = DrpItemIcon.SelectedItem.Value;
    }
}
