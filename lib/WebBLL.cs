/*
 * Web-layer types: an upload holder, and a page base whose currentUser runs a user lookup on each
 * read.
 */
using System;
using EvreTix.BLL;

namespace EvreTix.WebBLL
{
    //上传文件保存，页面只创建它
    public class SaveAsFile
    {
    }
}

namespace EvreTix.WebBLL.Common
{
    public class BasePage : System.Web.UI.Page
    {
        //当前登录用户ID，未登录为0
        protected int currentUser
        {
            get { return new B_User().GetLogin().UserID; }
        }
    }
}
