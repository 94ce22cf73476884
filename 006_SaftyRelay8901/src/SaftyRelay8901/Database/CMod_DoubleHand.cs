/*
 * Defines the double-hand sensor module, which starts with one input and one output pin valued
 * true. On self-check it warns unless its output leads on to a double-hand logic module.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_DoubleHand : CModuleSensor
    {
        public CMod_DoubleHand()
        {
            m_TypeName = "DoubleHand";
            m_DisplayName = FindResource("Mod_DisplayName_DoubleHand") as string;
            m_TypeCode = 8;
            m_BottomTitlevalue = null;
            PinInitData(new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = true,type = CValue.eValueType.eBoolean } },
            },
            new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = true,type = CValue.eValueType.eBoolean } },
            });

        }

        /// <summary>
        /// Runs the base checks, then looks two links downstream: for each module fed by an output
        /// pin, it checks the first connection on that module's output of the same index. Finding a
        /// CMod_DoubleHandLogic there returns early; otherwise one localized warning is appended.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
            for (int j = 0; j < m_ListOutput.Count; j++)
            {
                for (int i = 0; i < m_ListOutput[j].m_ListPinConnected.Count(); i++)
                {
                    var obj = m_ListOutput[j].m_ListPinConnected[i].m_Parent;
                    if (obj != null && obj.m_ListOutput[j].m_ListPinConnected[0] != null &&
                        obj.m_ListOutput[j].m_ListPinConnected[0].m_Parent is CMod_DoubleHandLogic)
                    {
                        return;
                    }
                }
            }
            {
                CCheckRes res = new CCheckRes();
                res.res = CCheckRes.EnumComplierRes.eWarning;
                res.strConsole = string.Format(FindResource("DoubleHandNotConnect") as string);
                listCheckRes.Add(res);
            }
        }
    }
}
