/*
 * Handles the login postback. It checks the credentials through B_User and alerts on failure. On
 * success it issues a session-only forms cookie holding the UserID and redirects.
 */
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
        //只回到本站的地址
        if (string.IsNullOrEmpty(returnUrl) || !returnUrl.StartsWith("/") || returnUrl.StartsWith("//") || returnUrl.StartsWith("/\\"))
        {
            returnUrl = "~/User/Magazine/AddMagazine.aspx";
        }
        Response.Redirect(returnUrl);
    }
}
