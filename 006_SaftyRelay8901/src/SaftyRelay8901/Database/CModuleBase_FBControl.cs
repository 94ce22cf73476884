using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace SaftyRelay8901.Database
{
    /// <summary>
    /// Base of the function block modules, with what the gate and delay blocks share
    /// </summary>
    public class CModuleBase_FBControl : CModuleBase
    {
        public CModuleBase_FBControl()
        {
        }

        /// <summary>
        /// Boolean pins that start false, for PinInitData
        /// </summary>
        protected static List<CPinInit> BoolPins(int count, string title = "")
        {
            return Enumerable.Range(0, count).Select(i => new CPinInit() { title = title, cValue = new CValue() { objValue = false, type = CValue.eValueType.eBoolean } }).ToList();
        }

        /// <summary>
        /// Names a block after its type name and gives it boolean pins
        /// </summary>
        protected void GateInit(string typeName, byte typeCode, int numOfInputs)
        {
            m_TypeName = typeName;
            m_DisplayName = FindResource("Mod_DisplayName_" + typeName) as string;
            m_IcoName = FindResource("IcoplayName_" + GetType().Name) as string;
            m_TypeCode = typeCode;
            m_TopTitlevalue = typeName;
            m_BottomTitlevalue = null;
            PinInitData(BoolPins(numOfInputs), BoolPins(1));
        }

        /// <summary>
        /// A delay block: one boolean input and output, the time in seconds as its parameter
        /// </summary>
        protected void DelayInit(string typeName, byte typeCode)
        {
            GateInit(typeName, typeCode, 1);
            ParameterInitData(new List<Parameter>
            {
                new Parameter() { explain = Application.Current.FindResource("FBParam_Time") as string, unit = "s", initValue = "4.0", FuncCheckIfLegal = CheckTimeValue },
            });
        }

        /// <summary>
        /// A legal time is a plain decimal number from 0.1 to 65.5 (the relay keeps milliseconds in 16 bits)
        /// </summary>
        public bool CheckTimeValue(string strNewText, ref string strTrim)
        {
            if (!Regex.IsMatch(strNewText, "^([0-9]{1,}[.][0-9]*)$") && !Regex.IsMatch(strNewText, "^[0-9]{1,}$"))
            {
                return false;
            }
            double value = Convert.ToDouble(strNewText);
            if (value < 0.1 || value > 65.5)
            {
                return false;
            }
            strTrim = value.ToString("0.0");
            return true;
        }

        protected int DelayMs()
        {
            return Convert.ToInt32(Convert.ToDouble((m_Param as CModuleFunctionBlockControl.CParam_FB).m_ParameterValueLsit[0]) * 1000);
        }

        protected bool Input(int index)
        {
            return Convert.ToBoolean(m_ListInput[index].GetValue().objValue);
        }

        /// <summary>
        /// Warns when the pin's source is a sensor of another kind, and errs when it is no sensor
        /// </summary>
        protected void CheckSourceSensor(ref List<CCheckRes> listCheckRes, int indexPin, Type[] typesWanted, string strKey)
        {
            CModuleBase cLine = m_ListInput[indexPin].GetModuleConnected();
            CModuleBase cSource = cLine == null ? null : cLine.m_ListInput[0].GetModuleConnected();
            if (cSource != null && !typesWanted.Contains(cSource.GetType()))
            {
                CCheckRes checkRes = new CCheckRes();
                checkRes.res = cSource is CModuleBase_Sensor ? CCheckRes.EnumComplierRes.eWarning : CCheckRes.EnumComplierRes.eError;
                checkRes.strConsole = FindResource(strKey) as string;
                listCheckRes.Add(checkRes);
            }
        }
    }

    /// <summary>
    /// Base of the comment modules
    /// </summary>
    public class CModuleBase_Comment : CModuleBase
    {
        public CModuleBase_Comment()
        {
        }
    }
}
