/*
 * Converts between JSON text and the updater's data types with Newtonsoft.Json. Each
 * ParseJsonString overload replaces obj with the deserialized object only when the caller passes a
 * non-null instance, and returns -1 if deserialization throws, 1 otherwise. The nested reply types
 * mirror the server's check and download answers, whose code field is compared with the two-digit
 * constants declared on them.
 */
using AutoUpdate.Database;
using System;
using System.Collections.Generic;

namespace AutoUpdate.Tools
{
    public class JsonTool
    {
        /// <summary>
        /// 解析AutoUpdateConfig.json
        /// </summary>
        /// <param name="strJson"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int ParseJsonString(string strJson, ref CConfigData obj)
        {

            try
            {
                // A null obj skips parsing entirely yet still returns 1, so callers must pass an
                // existing instance to get a result.
                if (obj != null)
                {
                    obj = new CConfigData();
                    obj = Newtonsoft.Json.JsonConvert.DeserializeObject<CConfigData>(strJson);
                }

            }
            catch (Exception)
            {
                return -1;
            }

            return 1;
        }
        /// <summary>
        /// 生成AutoUpdateConfig.json
        /// </summary>
        /// <param name="strJson"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int GenerateJsonString(ref string strJson, CConfigData obj)
        {
            try
            {
                // Serializes the object's public properties; on failure strJson is set to an empty
                // string and -1 is returned.
                strJson = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
            }
            catch (Exception)
            {
                strJson = "";
                return -1;
            }

            return 1;
        }
        public int ParseJsonString(string strJson, ref CJsonCheck obj)
        {

            try
            {
                // Same non-null requirement as the configuration overload; text that does not
                // deserialize into CJsonCheck returns -1.
                if (obj != null)
                {
                    obj = new CJsonCheck();
                    obj = Newtonsoft.Json.JsonConvert.DeserializeObject<CJsonCheck>(strJson);
                }
            }
            catch (Exception)
            {
                return -1;
            }

            return 1;
        }
        public int ParseJsonString(string strJson, ref CJsonGetVerFileList obj)
        {

            try
            {
                if (obj != null)
                {
                    obj = new CJsonGetVerFileList();
                    obj = Newtonsoft.Json.JsonConvert.DeserializeObject<CJsonGetVerFileList>(strJson);
                }

            }
            catch (Exception)
            {
                return -1;
            }

            return 1;
        }
        /// <summary>
        /// Reply to the version check request; code holds one of the constants below, e.g. "00"
        /// when a newer version needs updating, and result holds a list of releases.
        /// </summary>
        public class CJsonCheck
        {
            public CJsonCheck()
            {
            }
            /// <summary>
            /// 有新版本需要更新
            /// </summary>
            public const string code_VerNeedUpdate = "00";
            /// <summary>
            /// 客户端未注册的软件
            /// </summary>
            public const string code_SoftwareNotExit = "01";
            /// <summary>
            /// 检查的版本不存在
            /// </summary>
            public const string code_VerNotExit = "02";
            /// <summary>
            /// 要更新的附件不存在
            /// </summary>
            public const string code_AttachmentNotExit = "03";
            /// <summary>
            /// 没有更新的版本可以下载
            /// </summary>
            public const string code_VerNoUpdate = "04";

            /// <summary>
            /// 检测的版本可以升级，但启动器版本过低
            /// </summary>
            public const string code_StarterVersionTooLow = "05";
            public string code { get; set; }
            public string message { get; set; }
            /// <summary>
            /// Starts as an empty list, so a reply without a result field still yields a list
            /// rather than null.
            /// </summary>
            public List<CFileDatabase.CSoftwareVersion> result { get; set; } = new List<CFileDatabase.CSoftwareVersion>();
        }
        /// <summary>
        /// Reply to the file list request; codes "01" to "04" mean the same as in CJsonCheck, "00"
        /// means the list was fetched, and result carries one release with its attachments.
        /// </summary>
        public class CJsonGetVerFileList
        {
            public CJsonGetVerFileList()
            {
            }
            /// <summary>
            /// 获取文件列表成功
            /// </summary>
            public const string code_VerGetListSuccess = "00";
            /// <summary>
            /// 客户端未注册的软件
            /// </summary>
            public const string code_SoftwareNotExit = "01";
            /// <summary>
            /// 检查的版本不存在
            /// </summary>
            public const string code_VerNotExit = "02";
            /// <summary>
            /// 要更新的附件不存在
            /// </summary>
            public const string code_AttachmentNotExit = "03";
            /// <summary>
            /// 没有更新的版本可以下载
            /// </summary>
            public const string code_VerNoUpdate = "04";
            public string code { get; set; }
            public string message { get; set; }
            public CFileDatabase.CSoftwareVerFile result { get; set; } = new CFileDatabase.CSoftwareVerFile();
        }
    }

    public class RecentFileStrJson
    {
        public string Name
        {
            get; set;
        }
        public string Version
        {
            get;set;
        }
    }
}
