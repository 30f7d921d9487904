/*
 * Business logic over two tables: B_User resolves a user from credentials or from the
 * forms-authentication name, and B_UserMagazine reads, inserts, updates and deletes magazine rows.
 * Every query goes through SqlHelper, whose @p0, @p1 placeholders are filled in order from the
 * trailing arguments. Integers are read back through DataConverter.CLng, so a missing or
 * non-numeric value becomes 0.
 */
using System;
using System.Data;
using System.Web;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.Model.User;
using EvreTix.SQLDAL;

namespace EvreTix.BLL
{
    public class B_User
    {
        //当前登录用户（Forms票据中存UserID），未登录时UserID为0
        public M_UserInfo GetLogin()
        {
            // An anonymous request has an empty name, which CLng turns into 0; that 0 is then
            // looked up like any other ID.
            return GetUserByUserID(DataConverter.CLng(HttpContext.Current.User.Identity.Name));
        }

        public M_UserInfo GetUserByUserID(int userID)
        {
            return ToUserInfo(SqlHelper.ExecuteTable("SELECT UserID FROM Users WHERE UserID=@p0", userID));
        }

        //用户名密码验证，失败时UserID为0
        public M_UserInfo Login(string userName, string password)
        {
            return ToUserInfo(SqlHelper.ExecuteTable("SELECT UserID FROM Users WHERE UserName=@p0 AND Password=md5(@p1)", userName, password));
        }

        /// <summary>
        /// Only the first row's UserID is copied. An empty table leaves the default 0, so callers
        /// test UserID == 0 for no match.
        /// </summary>
        static M_UserInfo ToUserInfo(DataTable dt)
        {
            M_UserInfo info = new M_UserInfo();
            if (dt.Rows.Count > 0)
            {
                info.UserID = DataConverter.CLng(dt.Rows[0]["UserID"]);
            }
            return info;
        }
    }
}

namespace EvreTix.BLL.User
{
    public class B_UserMagazine
    {
        //where与order为SQL片段
        public DataTable Sel(string where, string order)
        {
            // An empty order omits the ORDER BY clause.
            return SqlHelper.ExecuteTable("SELECT * FROM UserMagazine WHERE " + where + (order == "" ? "" : " ORDER BY " + order));
        }

        public DataTable Sel(int id)
        {
            return SqlHelper.ExecuteTable("SELECT * FROM UserMagazine WHERE ID=@p0", id);
        }

        public M_Usermagazine GetSelectById(int id)
        {
            // Rows[0] requires the ID to exist. CLng maps non-numeric or null columns to 0, while
            // ToString keeps text as stored.
            DataRow dr = Sel(id).Rows[0];
            M_Usermagazine maga = new M_Usermagazine();
            maga.ID = DataConverter.CLng(dr["ID"]);
            maga.UserID = DataConverter.CLng(dr["UserID"]);
            maga.MagName = dr["MagName"].ToString();
            maga.MagPic = dr["MagPic"].ToString();
            maga.Synopsis = dr["Synopsis"].ToString();
            maga.Url = dr["Url"].ToString();
            maga.MusicUrl = dr["MusicUrl"].ToString();
            maga.Backgroud = dr["Backgroud"].ToString();
            maga.Magclass = dr["Magclass"].ToString();
            maga.IsOpen = DataConverter.CLng(dr["IsOpen"]);
            maga.IsRepeat = DataConverter.CLng(dr["IsRepeat"]);
            maga.CreatTime = (DateTime)dr["CreatTime"];
            return maga;
        }

        static object[] Values(M_Usermagazine maga)
        {
            // Positions here are the @pN numbers of both statements. ID comes last as @p11, so the
            // INSERT, which names only @p0 to @p10, leaves it out while the UPDATE keys on it.
            return new object[] { maga.UserID, maga.MagName, maga.MagPic, maga.Synopsis, maga.Url, maga.MusicUrl,
                maga.Backgroud, maga.Magclass, maga.IsOpen, maga.IsRepeat, maga.CreatTime, maga.ID };
        }

        public void GetInsert(M_Usermagazine maga)
        {
            SqlHelper.ExecuteNonQuery("INSERT INTO UserMagazine(UserID,MagName,MagPic,Synopsis,Url,MusicUrl,Backgroud,Magclass,IsOpen,IsRepeat,CreatTime)"
                + " VALUES(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9,@p10)", Values(maga));
        }

        public bool GetUpdata(M_Usermagazine maga)
        {
            // True when at least one row matched the ID; an ID with no row yields false.
            return SqlHelper.ExecuteNonQuery("UPDATE UserMagazine SET UserID=@p0,MagName=@p1,MagPic=@p2,Synopsis=@p3,Url=@p4,MusicUrl=@p5,"
                + "Backgroud=@p6,Magclass=@p7,IsOpen=@p8,IsRepeat=@p9,CreatTime=@p10 WHERE ID=@p11", Values(maga)) > 0;
        }

        public void Del(string where)
        {
            SqlHelper.ExecuteNonQuery("DELETE FROM UserMagazine WHERE " + where);
        }
    }
}
