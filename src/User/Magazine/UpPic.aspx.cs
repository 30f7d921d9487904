/*
 * Accepts up to five image uploads for one magazine. Page_Load reads id on every request. On the
 * first load it sends anonymous users to the login page and reads the magazine name. Button1_Click
 * checks ownership and rejects the whole batch if any chosen file lacks a jpg, png, gif or bmp
 * extension. It then saves each chosen file into the magazine's folder under its own name, appends
 * a project entry for it to FileName.xml, and returns to the content page.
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
using EvreTix.WebBLL;
using EvreTix.BLL.User;
using EvreTix.Model.User;
using EvreTix.WebBLL.Common;

namespace EvreTix.WebSite.User.UserZone.Pic
{
    public partial class UpPic : BasePage
    {
        B_UserMagazine umaga = new B_UserMagazine();
        M_Usermagazine maga = new M_Usermagazine();
        B_User ubll = new B_User();
        /// <summary>
        /// The magazine name; it stays null when the lookup finds no row.
        /// </summary>
        protected string name;
        public int id;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToInt32 yields 0 when id is absent from the request.
            id = Convert.ToInt32(Request["id"]);
            DataTable table = umaga.Sel(id);
            if (!IsPostBack)
            {
                #region
                //判断是否登录
                if (currentUser == 0)
                {

                    // Response.Redirect ends the response, so the code below runs only for a
                    // logged-in user.
                    Page.Response.Redirect("~/user/login.aspx");
                }

                M_UserInfo userinfo = ubll.GetUserByUserID(currentUser);
                #endregion
                if (table.Rows.Count >= 1)
                {
                    name = table.Rows[0]["MagName"].ToString();
                }
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            string jpamag = string.Empty;
            SaveAsFile saf = new SaveAsFile();
            DataTable gettable = umaga.Sel(id);
            // currentUser comes from BasePage. Uploads go only to a magazine whose stored UserID
            // equals it.
            if (DataConverter.CLng(gettable.Rows[0]["UserID"]) != currentUser)
            {
                Response.Write("<script>alert('无权操作该杂志！');</script>");
                return;
            }
            //只保存图片
            foreach (HtmlInputFile up in new HtmlInputFile[] { UpPic1, UpPic2, UpPic3, UpPic4, UpPic5 })
            {
                // The lower-cased extension check runs over all five inputs before anything is
                // saved, so one bad file stops the whole batch. Empty inputs are skipped.
                if (up.Value != "" && Array.IndexOf(new string[] { ".jpg", ".png", ".gif", ".bmp" }, System.IO.Path.GetExtension(up.Value).ToLower()) < 0)
                {
                    Response.Write("<script>alert('只能上传jpg、png、gif、bmp图片！');</script>");
                    return;
                }
            }
            // Url is stored relative to the application root, so the physical root is prefixed to
            // get the target folder.
            jpamag = gettable.Rows[0]["Url"].ToString();  //数据库中指定保存的地址
            jpamag = this.Request.PhysicalApplicationPath + jpamag;
            //以下进行文件保存
            if (UpPic1.Value != "")
            {
                // The client name may carry a Windows path. The text after the last backslash
                // still goes through Path.GetFileName, which drops any forward-slash part, e.g.
                // C:\pics\a.jpg becomes a.jpg.
                string filePath1 = UpPic1.PostedFile.FileName;  //获得该文件的绝对路径名    
                int start1 = filePath1.LastIndexOf("\\");        // 获取文件名的起始位置
                string fileName1 = System.IO.Path.GetFileName(filePath1.Substring(start1 + 1));   //获取文件名
                string path1 = jpamag + "\\" + fileName1;  //文件保存位置
                UpPic1.PostedFile.SaveAs(path1);
                // WriteToXML appends without checking, so uploading the same name again adds a
                // second entry.
                WriteToXML(fileName1);
            }
            if (UpPic2.Value != "")
            {
                string filePath2 = UpPic2.PostedFile.FileName;  //获得该文件的绝对路径名    
                int start2 = filePath2.LastIndexOf("\\");        // 获取文件名的起始位置
                string fileName2 = System.IO.Path.GetFileName(filePath2.Substring(start2 + 1));   //获取文件名
                string path2 = jpamag + "\\" + fileName2;  //文件保存位置
                UpPic2.PostedFile.SaveAs(path2);
                WriteToXML(fileName2);
            }
            if (UpPic3.Value != "")
            {
                string filePath3 = UpPic3.PostedFile.FileName;  //获得该文件的绝对路径名    
                int start3 = filePath3.LastIndexOf("\\");        // 获取文件名的起始位置
                string fileName3 = System.IO.Path.GetFileName(filePath3.Substring(start3 + 1));   //获取文件名
                string path3 = jpamag + "\\" + fileName3;  //文件保存位置
                UpPic3.PostedFile.SaveAs(path3);
                WriteToXML(fileName3);
            }
            if (UpPic4.Value != "")
            {
                string filePath4 = UpPic4.PostedFile.FileName;  //获得该文件的绝对路径名    
                int start4 = filePath4.LastIndexOf("\\");        // 获取文件名的起始位置
                string fileName4 = System.IO.Path.GetFileName(filePath4.Substring(start4 + 1));   //获取文件名
                string path4 = jpamag + "\\" + fileName4;  //文件保存位置
                UpPic4.PostedFile.SaveAs(path4);
                WriteToXML(fileName4);
            }
            if (UpPic5.Value != "")
            {
                string filePath5 = UpPic5.PostedFile.FileName;  //获得该文件的绝对路径名    
                int start5 = filePath5.LastIndexOf("\\");        // 获取文件名的起始位置
                string fileName5 = System.IO.Path.GetFileName(filePath5.Substring(start5 + 1));   //获取文件名
                string path5 = jpamag + "\\" + fileName5;  //文件保存位置
                UpPic5.PostedFile.SaveAs(path5);
                WriteToXML(fileName5);
            }
            // The redirect comes after every chosen file has been saved and recorded.
            Response.Redirect("MagazContent.aspx?id=" + id);
        }
        protected void Button2_Click(object sender, EventArgs e)
        {
            Response.Redirect("MagazContent.aspx?id=" + id);
        }
        /// <summary>
        /// Loads and saves FileName.xml once per picture, appending a project element whose name
        /// attribute holds the file name under the projects root. DelToXML in MagazContent removes
        /// entries by that same attribute. The file must already exist, as written when the
        /// magazine or its folder was created.
        /// </summary>
        protected void WriteToXML(string picname)
        {
            id = Convert.ToInt32(Request["id"]);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            DataTable dapicp = umaga.Sel(id);
            xmldoc.Load(this.Request.PhysicalApplicationPath + dapicp.Rows[0]["Url"] + "\\FileName.xml");
            XmlElement project = xmldoc.CreateElement("", "project", "");
            XmlText ChildNode = xmldoc.CreateTextNode("");
            project.AppendChild(ChildNode);
            project.SetAttribute("name", "", picname);
            xmldoc.DocumentElement.AppendChild(project);
            xmldoc.Save(this.Request.PhysicalApplicationPath + dapicp.Rows[0]["Url"] + "\\FileName.xml");  //保存修改之后的XML文件 
        }

    }
}
