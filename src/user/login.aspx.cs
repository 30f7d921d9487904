using System;
using System.Web.Security;
using EvreTix.BLL;
using EvreTix.Model;

public partial class user_login : System.Web.UI.Page
{
    B_User ull = new B_User();
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        M_UserInfo uinfo = ull.Login(txtUserName.Text, txtPassword.Text);
        if (uinfo.UserID == 0)
        {
            Response.Write("<script>alert('用户名或密码错误！');</script>");
            return;
        }
        //票据中存UserID，回到ReturnUrl，否则到我的杂志
        FormsAuthentication.SetAuthCookie(uinfo.UserID.ToString(), false);
        string returnUrl = Request.QueryString["ReturnUrl"];
        Response.Redirect(string.IsNullOrEmpty(returnUrl) ? "~/User/Magazine/AddMagazine.aspx" : returnUrl);
    }
}
