/*
 * Attaches a read-only text remark; the attribute can only be placed on fields, such as enum
 * members.
 */
using System;

namespace LocalTool.Tools
{
    /// <summary>
    /// 枚举字段的备注
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RemarkAttribute : Attribute
    {
        public string Remark { get; }

        public RemarkAttribute(string remark)
        {
            Remark = remark;
        }
    }
}
