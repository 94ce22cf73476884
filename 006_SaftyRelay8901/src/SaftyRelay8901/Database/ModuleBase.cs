/*
 * Holds the shared state and behaviour of a logic module placed on the editor canvas: its input
 * and output pin lists, parameters, position, display titles and mode. PinInitData builds the pins
 * through the overridable NewSubInPin and NewSubOutPin factories. Each pin calls back into
 * CheckIfConnected when it is linked or unlinked, which updates m_bIfAllConnected and, in edit
 * mode, the block colours. The eStatus property moves the module between edit, monitor and
 * simulate modes, and returning to edit recomputes the connection state. SelfCheck follows the
 * same pin links to report unconnected pins and input type conflicts into a list the caller
 * supplies.
 */
using LocalTool;
using LocalTool.BaseINotify;
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace SaftyRelay8901.Database
{
    public partial class CModuleBase : CBaseControl
    {
        public int m_ID;
        private byte _indexCalculate;
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public byte m_IndexCalculate
        {
            get { return _indexCalculate; }
            set
            {
                _indexCalculate = value;
                OnPropertyChanged("m_IndexCalculate");
            }
        }

        /// <summary>
        /// PinInitData replaces both pin lists wholesale. CheckIfConnected, SelfCheck and the
        /// styling code iterate them directly.
        /// </summary>
        public List<CSubOutPin> m_ListOutput = new List<CSubOutPin>();
        public List<CSubInPin> m_ListInput = new List<CSubInPin>();
        public CParam m_Param;
        /// <summary>
        /// Filled by ParameterInitData, which copies the list's item references rather than the
        /// Parameter objects.
        /// </summary>
        public List<Parameter> m_ParameterLsit = new List<Parameter>();
        public byte m_OutputPortNo = 0;
        /// <summary>
        /// Input for PinInitData, with one entry per pin giving the pin's starting value object and
        /// its title.
        /// </summary>
        public class CPinInit
        {
            public CValue cValue;
            public string title;
        }

        /// <summary>
        /// Base type for module parameter sets. Deriving from EventArgs lets an instance be passed
        /// directly as the argument of OnContentDataChanged.
        /// </summary>
        [Serializable]
        public class CParam : EventArgs, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler<EventArgs> OnContentDataChanged;
        /// <summary>
        /// Raises OnContentDataChanged with this module as the sender. With no subscribers it
        /// returns without doing anything.
        /// </summary>
        public void Trigger_OnContenDataChanged(CParam e)
        {
            if (OnContentDataChanged == null)
                return;
            OnContentDataChanged(this, e);
        }
        /// <summary>
        /// The base version returns null, so callers get a string list only from types that
        /// override it.
        /// </summary>
        public virtual List<string> ParamTransToStringArray()
        {
            return null;
        }
        public virtual void ParamTransFromStringArray(List<string> listStrParam)
        {

        }
        public virtual void SetContentParam(CParam cParam)
        {
            m_Param = CopyTool.DeepCopy<CParam>(cParam);
        }
        /// <summary>
        /// PinInitData calls this factory for each input pin, so an override can supply its own pin
        /// type. The base creates a CSubInPin owned by this module at the given index.
        /// </summary>
        public virtual CSubInPin NewSubInPin(int index)
        {
            return new CSubInPin(this, index);
        }

        public virtual CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin(this, index);
        }

        /// <summary>
        /// Rebuilds the pin lists from the descriptions, indexing the pins 0..n-1 in list order.
        /// The input list is cleared in every case, but inputs and outputs are filled only when
        /// both arguments are non-null. If either argument is null, m_ListInput ends up empty and
        /// m_ListOutput keeps its old pins.
        /// </summary>
        public void PinInitData(List<CPinInit> listPinsInput, List<CPinInit> listPinsOutput)
        {
            m_ListInput = new List<CSubInPin>();
            if (listPinsInput != null && listPinsOutput != null)
            {
                for (int i = 0; i < listPinsInput.Count(); i++)
                {
                    CSubInPin cSubInPin = NewSubInPin(i);
                    // The pin holds the same CValue instance as the description, so later changes
                    // made through either one are shared.
                    cSubInPin.m_Value = listPinsInput[i].cValue;
                    cSubInPin.m_title = listPinsInput[i].title;
                    m_ListInput.Add(cSubInPin);
                }
                m_ListOutput = new List<CSubOutPin>();
                for (int i = 0; i < listPinsOutput.Count(); i++)
                {
                    CSubOutPin cSubOutPin = NewSubOutPin(i);
                    cSubOutPin.m_Value = listPinsOutput[i].cValue;
                    cSubOutPin.m_title = listPinsOutput[i].title;
                    m_ListOutput.Add(cSubOutPin);
                }

            }
        }
        /// <summary>
        /// Replaces m_ParameterLsit with a new list holding the same Parameter references.
        /// ParameterLsit must not be null, because foreach over null throws.
        /// </summary>
        public void ParameterInitData(List<Parameter> ParameterLsit)
        {
            m_ParameterLsit = new List<Parameter>();
            foreach (var item in ParameterLsit)
            {
                m_ParameterLsit.Add(item);
            }

        }

        /// <summary>
        /// The base implementation ignores time_ms and does nothing.
        /// </summary>
        public virtual void Function(int time_ms)
        {

        }

        #region VirtualFuncForDelete
        /// <summary>
        /// 关系解除(移除前调用函数，方便做还原处理)
        /// 返回新的模块，主要解决象限转换问题。
        /// </summary>
        public virtual List<CModuleBase> DeleteRelationship()
        {
            // The base returns null rather than a list, so callers must accept null.
            return null;
        }
        /// <summary>
        /// 关系恢复(撤销时调用函数，用来恢复以前的关系)
        /// 返回新的模块，主要解决象限转换问题。
        /// </summary>
        public virtual List<CModuleBase> RecoverRelationship()
        {
            return null;
        }
        #endregion


        #region 位置
        /// <summary>
        /// Snapshot of a saved position, written only by SaveModuleLastPt. Moving the module does
        /// not update it.
        /// </summary>
        public Point m_ModuleLastPt;

        public void SaveModuleLastPt()
        {
            m_ModuleLastPt = new Point(Left, Top);
        }

        public virtual void GetPosition(ref double x, ref double y)
        {
            x = Left;
            y = Top;
        }

        /// <summary>
        /// Left is set before Top, and each setter recalculates the pin positions, so one call
        /// repositions the pins twice.
        /// </summary>
        public virtual void SetPosition(double x, double y)
        {
            Left = x;
            Top = y;
        }

        /// <summary>
        /// Moves the module and reports whether it worked. If assigning Left or Top throws, for
        /// example while the pin positions are recalculated, the old coordinates are written back
        /// through the same setters and false is returned.
        /// </summary>
        public bool Drag(double x, double y)
        {
            double sx = Left;
            double sy = Top;
            try
            {
                Left = x;
                Top = y;
                return true;
            }
            catch
            {
                Left = sx;
                Top = sy;
            }
            return false;
        }
        #endregion

        #region 状态
        public string m_TypeName
        {
            get => typeName;
            set
            {
                typeName = value;
                OnPropertyChanged("m_TypeName");
            }
        }
        public string m_TopTitlevalue
        {
            get => topTitlevalue;
            set
            {
                topTitlevalue = value;
                OnPropertyChanged("topTitlevalue");
            }
        }
        public string m_BottomTitlevalue
        {
            get => bottomTitlevalue;
            set
            {
                bottomTitlevalue = value;
                OnPropertyChanged("bottomTitlevalue");
            }
        }
        public string m_DisplayName
        {
            get => displayName;
            set
            {
                displayName = value;
                OnPropertyChanged("m_DisplayName");
            }
        }
        private string typeName;
        private string topTitlevalue;
        private string bottomTitlevalue;
        private string displayName;

        /// <summary>
        /// The flag is always stored, but the block is recoloured only in edit mode; monitor and
        /// simulate keep their colours. When every pin is connected, blocks other than CModuleLine
        /// turn to color_allConnectedFB with a yellow icon; otherwise they return to color_basicFB
        /// with a white icon.
        /// </summary>
        public bool m_bIfAllConnected
        {
            get => ifAllConnected;
            set
            {
                ifAllConnected = value;
                if (eStatus != EnumStatus.eSta_Edit)
                    return;
                if (value && !(this is CModuleLine))
                {
                    FBBackground = new SolidColorBrush(color_allConnectedFB);
                    FBIcoColor = Brushes.Yellow;
                }
                else
                {
                    FBBackground = new SolidColorBrush(color_basicFB);
                    FBIcoColor = Brushes.White;
                }
                // Freezing makes the brushes read-only. Brushes.Yellow and Brushes.White are
                // already-frozen system brushes, so freezing them changes nothing.
                FBIcoColor.Freeze();
                FBBackground.Freeze();
                OnPropertyChanged("m_bIfAllConnected");
                OnPropertyChanged("FBBackground");
                OnPropertyChanged("FBIcoColor");
            }
        }
        private bool ifAllConnected;





        /// <summary>
        /// Switches FBBackground between the CZLightGreen and CZBlack resources looked up from this
        /// control. Unlike m_bIfAllConnected, it does this in every mode.
        /// </summary>
        public bool m_LinBackground
        {
            get => _bValue;
            set
            {
                _bValue = value;
                if (value == true)
                {
                    FBBackground = this.FindResource("CZLightGreen") as SolidColorBrush;
                }
                else
                {
                    FBBackground = this.FindResource("CZBlack") as SolidColorBrush;
                }
                FBBackground.Freeze();
                OnPropertyChanged("m_LinBackground");
                OnPropertyChanged("FBBackground");
            }
        }
        public byte m_TypeCode;
        private bool _bValue;
        public enum EnumStatus{
            eSta_Edit,
            eSta_Monitor,
            eSta_Simulate,
        }
        /// <summary>
        /// Modules start in edit mode.
        /// </summary>
        protected EnumStatus _eStatus = EnumStatus.eSta_Edit;
        /// <summary>
        /// Every assignment of edit mode, even when the module is already editing, reruns
        /// CheckIfConnected. Because m_bIfAllConnected skips recolouring outside edit mode, this
        /// refreshes the block colours when the module returns to edit.
        /// </summary>
        public virtual EnumStatus eStatus
        {
            get { return _eStatus; }
            set { 
                _eStatus = value;
                if (_eStatus == EnumStatus.eSta_Edit)
                    CheckIfConnected();
                OnPropertyChanged("eStatus");
            }
        }

        /// <summary>
        /// The status is set before IsSelected because the IsSelected setter styles by eStatus.
        /// Here the deselection runs the monitor branch, which only clears the border.
        /// </summary>
        public void StatusMonitorEnter()
        {
            eStatus = EnumStatus.eSta_Monitor;
            IsSelected = false;
            ValueTextVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Setting edit status first makes the deselection below take the edit branch, restoring
        /// the unselected look and hiding the markers of connected pins.
        /// </summary>
        public void StatusMonitorExit()
        {
            eStatus = EnumStatus.eSta_Edit;
            IsSelected = false;
            ValueTextVisibility = Visibility.Hidden;
        }
        /// <summary>
        /// Same sequence as StatusMonitorEnter, but with simulate status.
        /// </summary>
        public void StatusSimulateEnter()
        {
            eStatus = EnumStatus.eSta_Simulate;
            IsSelected = false;
            ValueTextVisibility = Visibility.Visible;
        }
        public void StatusSimulateExit()
        {
            eStatus = EnumStatus.eSta_Edit;
            IsSelected = false;
            ValueTextVisibility = Visibility.Hidden;
        }

        #region 连接
        /// <summary>
        /// Sets each flag to true if at least one pin on that side has IsNetConnected false. For
        /// example, with one connected and one unconnected input and all outputs connected,
        /// bIfInputFloat is true and bIfOutputFloat is false. Empty lists leave both flags false.
        /// </summary>
        protected virtual void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            bIfInputFloat = false;
            bIfOutputFloat = false;
            foreach (var cInput in m_ListInput)
            {
                if (!cInput.IsNetConnected)
                    bIfInputFloat = true;
            }
            foreach (var cOutput in m_ListOutput)
            {
                if (!cOutput.IsNetConnected)
                    bIfOutputFloat = true;
            }
        }
        /// <summary>
        /// A module with no pins counts as fully connected. Pins call this after every link change,
        /// so m_bIfAllConnected is reassigned, and its notifications raised, each time.
        /// </summary>
        protected virtual void CheckIfConnected()
        {
            bool bIfInputFloat = false;
            bool bIfOutputFloat = false;
            CheckIfConnected(ref bIfInputFloat, ref bIfOutputFloat);
            if (bIfInputFloat || bIfOutputFloat)
            {
                m_bIfAllConnected = false;
            }
            else
            {
                m_bIfAllConnected = true;
            }
        }

        #endregion

        #endregion

        #region 数值

        public void Init()
        {
            ValueInit();
            UIInit();
        }

        public virtual void ValueInit()
        {

        }

        public virtual void UIInit()
        {

        }
        #endregion


        #region 自身检查
        /// <summary>
        /// Appends at most one connection error per call, checking for a both-sides, input-only or
        /// output-only failure in that order, and then checks data types at upstream function
        /// blocks. listCheckRes must already exist; results are only added to it.
        /// </summary>
        public virtual void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            bool bIfInputESt = false;
            bool bIfOutputEst = false;
            CCheckRes cCheckRes = new CCheckRes();
            CheckIfConnected(ref bIfInputESt,ref bIfOutputEst);
            // True only when both the inputs and the outputs have a floating pin, because
            // bIfInputESt != false is the same as bIfInputESt.
            if (bIfOutputEst && bIfInputESt != false)
            {
                // The message is the "object" resource text, then the display name, then the
                // failure text from resources.
                cCheckRes.strConsole = string.Format((this.FindResource("object") as string) + m_DisplayName + this.FindResource("InOutConnectFail")?.ToString());
                cCheckRes.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(cCheckRes);
            }
            else if (bIfInputESt)
            {
                cCheckRes.strConsole = string.Format((this.FindResource("object") as string) + m_DisplayName + this.FindResource("InConnectFail")?.ToString());
                cCheckRes.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(cCheckRes);
            }
            else if (bIfOutputEst)
            {
                cCheckRes.strConsole = string.Format((this.FindResource("object") as string) + m_DisplayName + this.FindResource("OutConnectFail")?.ToString());
                cCheckRes.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(cCheckRes);
            }

            // For each linked input, the code looks at the module feeding it. It examines that
            // module only if the module's first input is linked, so the upstream module must have
            // at least one input, and only if the module is a CModuleFunctionBlockControl.
            for (int i = 0; i < m_ListInput.Count; i++)
            {
                CModuleBase moduleBase;
                moduleBase = m_ListInput[i].GetModuleConnected();
                if (moduleBase != null)
                {
                    if (moduleBase.m_ListInput[0].m_cPinConnected != null)
                    {
                        if (moduleBase is CModuleFunctionBlockControl)
                        {
                            for (int j = 0; j < moduleBase.m_ListInput.Count; j++)
                            {
                                CModuleBase.CValue tempValue = new CValue();
                                tempValue = moduleBase.m_ListInput[j].m_Value;
                                if (moduleBase.m_ListInput[j].GetModuleConnected() != null)
                                {
                                    CModuleBase.CValue testValue = new CValue();
                                    // When the source is a CModuleLine, the compared value is the
                                    // first input value of the module feeding that line, two hops
                                    // back. Otherwise it is the source module's first output
                                    // value.
                                    if (moduleBase.m_ListInput[j].GetModuleConnected() is CModuleLine)
                                    {
                                        testValue = moduleBase.m_ListInput[j].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_ListInput[0].m_Value;
                                    }
                                    else
                                    {
                                        testValue = moduleBase.m_ListInput[j].GetModuleConnected().m_ListOutput[0].m_Value;
                                    }
                                    // Only the eValueType is compared, not the value. A mismatch
                                    // reports the upstream block's display name and the pin title
                                    // through the DataTypeConflicts format string.
                                    if (tempValue.type != testValue.type)
                                    {
                                        cCheckRes = new CCheckRes();
                                        cCheckRes.strConsole = string.Format(this.FindResource("DataTypeConflicts") as string, moduleBase.displayName, moduleBase.m_ListInput[j].m_title);
                                        cCheckRes.res = CCheckRes.EnumComplierRes.eError;
                                        listCheckRes.Add(cCheckRes);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
