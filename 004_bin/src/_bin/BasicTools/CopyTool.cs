/*
 * Deep-copies objects through a Newtonsoft.Json round trip, so only what the serializer writes
 * survives the copy.
 */
using Newtonsoft.Json;

namespace LocalTool.Tools
{
    /// <summary>
    /// 对象复制工具
    /// </summary>
    public static class CopyTool
    {
        /// <summary>
        /// 深复制: 返回与 source 运行时类型相同的新实例
        /// </summary>
        public static T DeepCopy<T>(T source)
        {
            if (source == null)
            {
                return default(T);
            }
            // Using source.GetType() instead of T keeps a derived object's runtime type when T is
            // a base type.
            return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(source), source.GetType());
        }
    }
}
