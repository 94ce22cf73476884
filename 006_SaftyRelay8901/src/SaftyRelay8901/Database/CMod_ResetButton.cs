/*
 * Declares two reset-button sensor modules, type codes 9 and 13, each with one boolean input and
 * one output pin starting false. Both read the same display-name resource, so they show the same
 * label and differ only in type name and code.
 */
using System.Collections.Generic;
using System.Windows;

namespace SaftyRelay8901.Database
{
    public class CMod_ResetButton : CModuleSensor
    {
        public CMod_ResetButton()
        {
            m_TypeName = "ResetButton";
            m_DisplayName = FindResource("Mod_DisplayName_ResetButton") as string;
            m_TypeCode = 9;
            m_BottomTitlevalue = null;
            PinInitData(new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            },
            new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            });
        }

        /// <summary>
        /// Adds no checks of its own; the result equals the base self-check.
        /// </summary>
        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
        }
    }

    /// <summary>
    /// Reset module variant stored under type name 8501Reset; its SelfCheck likewise only defers to
    /// the base.
    /// </summary>
    public class CMod_8501Reset : CModuleSensor
    {
        public CMod_8501Reset()
        {
            m_TypeName = "8501Reset";
            m_DisplayName = FindResource("Mod_DisplayName_ResetButton") as string;
            m_TypeCode = 13;
            m_BottomTitlevalue = null;
            PinInitData(new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            },
            new List<CPinInit>()
            {
                new CPinInit(){cValue = new CValue(){ objValue = false,type = CValue.eValueType.eBoolean } },
            });
        }

        public override void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            base.SelfCheck(ref listCheckRes);
        }
    }
}
