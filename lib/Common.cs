/*
 * Static helpers for lenient integer conversion and for listing, searching and deleting files and
 * folders, with listings returned as a DataTable.
 */
using System;
using System.Data;
using System.IO;

namespace EvreTix.Common
{
    /// <summary>
    /// Chooses between file and folder handling in GetDirectoryInfos and Delete.
    /// </summary>
    public enum FsoMethod { Folder, File }

    public static class DataConverter
    {
        //转为整数，空值或非数字为0
        public static int CLng(object input)
        {
            int result;
            // TryParse accepts surrounding spaces and a sign, so " -7 " gives -7. "12.5",
            // "3000000000" and a DBNull, which prints as empty, all give 0.
            return input != null && int.TryParse(input.ToString(), out result) ? result : 0;
        }
    }

    public static class FileSystemObject
    {
        //列出目录下的文件或文件夹
        public static DataTable GetDirectoryInfos(string dir, FsoMethod method)
        {
            DirectoryInfo di = new DirectoryInfo(dir);
            DataTable dt = new DataTable();
            dt.Columns.Add("name");
            // The cast gives both branches of the conditional the common type FileSystemInfo[].
            foreach (FileSystemInfo fi in method == FsoMethod.File ? (FileSystemInfo[])di.GetFiles() : di.GetDirectories())
            {
                dt.Rows.Add(fi.Name);
            }
            return dt;
        }

        //按"*.jpg|*.png"搜索目录下的文件：文件名，完整路径
        public static DataTable SearchFiles2(string dir, string patterns)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("name");
            dt.Columns.Add("fullname");
            // Each pattern runs its own search, so a file matching two patterns is added twice.
            foreach (string pattern in patterns.Split('|'))
            {
                foreach (FileInfo fi in new DirectoryInfo(dir).GetFiles(pattern))
                {
                    dt.Rows.Add(fi.Name, fi.FullName);
                }
            }
            return dt;
        }

        public static void Delete(string path, FsoMethod method)
        {
            // Folders are removed together with everything inside them.
            if (method == FsoMethod.File)
                File.Delete(path);
            else
                Directory.Delete(path, true);
        }
    }
}
