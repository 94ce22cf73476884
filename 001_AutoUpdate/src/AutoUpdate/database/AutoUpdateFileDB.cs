/*
 * Shapes of data returned by the update server: CSoftwareVersion describes one available release,
 * and CSoftwareVerFile describes a release's download with its attachment list; the reply types in
 * JsonTool carry them as their result.
 */
using System.Collections.Generic;

namespace AutoUpdate.Database
{
    public class CFileDatabase
    {
        public List<CSoftwareVersion> listSoftwareVersion = new List<CSoftwareVersion>();

        public class CSoftwareVersion
        {
            /// <summary>
            /// Dot-separated numbers such as 1.2.3; the update dialog compares them part by part as
            /// integers.
            /// </summary>
            public string ver { get; set; }
            public string starter_ver { get; set; }
            public int file_count { get; set; }
            public ulong kb_size { get; set; }
            public string bootstrap { get; set; }
            public bool force_update { get; set; }
            /// <summary>
            /// Release notes; the update dialog shows the text of every listed version in turn,
            /// each followed by a line break.
            /// </summary>
            public string content { get; set; }
        }
        public class CSoftwareVerFile
        {
            public string name { get; set; }
            public string version { get; set; }

            public ulong kb_size { get; set; }
            public string bootstrap { get; set; }
            public bool force_update { get; set; }
            public List<CVerFileList> tag_attachment = new List<CVerFileList>();

            public class CVerFileList
            {
                public string name { get; set; }
                public string url { get; set; }
                public string attachment_path { get; set; }
                public string created_at { get; set; }
                public bool IsUpdate { get; set; }
    }
}
    }
}
