/*
 * Plain data holders for a user, identified only by its ID, and for a magazine row whose
 * properties mirror the UserMagazine columns that B_UserMagazine reads and writes.
 */
using System;

namespace EvreTix.Model
{
    public class M_UserInfo
    {
        public int UserID { get; set; }
    }
}

namespace EvreTix.Model.User
{
    //用户电子杂志
    public class M_Usermagazine
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public string MagName { get; set; }
        public string MagPic { get; set; }
        public string Synopsis { get; set; }
        public string Url { get; set; }
        public string MusicUrl { get; set; }
        public string Backgroud { get; set; }
        public string Magclass { get; set; }
        /// <summary>
        /// Stored as an integer flag and read through CLng.
        /// </summary>
        public int IsOpen { get; set; }
        public int IsRepeat { get; set; }
        public DateTime CreatTime { get; set; }
    }
}
