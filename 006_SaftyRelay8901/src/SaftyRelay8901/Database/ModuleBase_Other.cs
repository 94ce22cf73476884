/*
 * Declares the parameter description used to edit a module setting and the result record that
 * SelfCheck adds for each problem it finds.
 */
namespace SaftyRelay8901.Database
{
    public partial class CModuleBase
    {
        /// <summary>
        /// 委托：用于功能块设置值，需求方自定义处理需求方接受后的处理函数
        /// </summary>
        /// <param name="strNewText"></param>
        /// <returns></returns>
        public class Parameter
        {
            /// <summary>
            /// A validator takes the entered text, can pass back an adjusted string through
            /// strTrim, and returns whether the text is accepted.
            /// </summary>
            public delegate bool Func_CheckIfLegal(string strNewText, ref string strTrim);
            public string explain;
            public string unit;
            public string initValue;
            public Func_CheckIfLegal FuncCheckIfLegal;
            public string lastValue = "";
        }
        public class CCheckRes
        {

            public enum EnumComplierRes
            {
                eNormal = 0,
                eWarning,
                eError,
                eIgnore//控制块单独使用
            }
            public EnumComplierRes res;
            public string strConsole;

        }
    }
}
