/*
 * Defines the concrete comment module that can be placed on the canvas. Its constructor fills in
 * the module's type data and display resources, sets up two pin lists, and gives the block a fresh
 * comment parameter with default text "comment".
 */
using Newtonsoft.Json;
using SaftyRelay8903.WorkviewOperation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SaftyRelay8903.UndoRedo;
using LocalTool.Tools;
using System.Xml.Serialization;

namespace SaftyRelay8903.Database
{
    public class CMod_Comment : CModuleComment
    {
        public CMod_Comment()
        {
            m_TypeName = "CMod_Comment";
            m_DisplayName = FindResource("Mod_DisplayName_Comment") as string;            
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            // The type code is a fixed value for this module kind.
            m_TypeCode = 222;
            m_BottomTitlevalue = null;
            // Two pin lists are passed, and each holds one Boolean pin that starts as false.
            PinInitData(new List<CPinInit>
            {
                new CPinInit
                {
                    cValue = new CValue{ objValue = false,type = CValue.eValueType.eBoolean }
                }
            }, new List<CPinInit>
            {
                new CPinInit
                {
                    cValue = new CValue{ objValue = false,type = CValue.eValueType.eBoolean }
                }
            });

            // The parameter object must exist before m_strContent is assigned, because that setter
            // silently does nothing while m_Param is null.
            m_Param = new CParam_Comment();
            m_strContent = "comment";
        }

        /// <summary>
        /// 界面初始化接口
        /// </summary>
        public override void UIInit()
        {
            // This resets the text to "comment" and overwrites whatever the block held before.
            m_strContent = "comment";
        }
    }
}
