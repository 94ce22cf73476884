/*
 * Defines the shared base for blocks on a logic-diagram canvas. Each block owns lists of input and
 * output pins, a parameter list, a parameter object, and bindable position, title and colour
 * properties. Pins link blocks into a graph: an input pin holds one source output pin, an output
 * pin holds a list of inputs, and each link change makes the parent re-check whether all its pins
 * are wired. The block's mode (edit, monitor or simulate) decides how selection and connection
 * status repaint it, so eStatus should be set before IsSelected or the connection flag changes.
 * Moving a block through Left or Top repositions its pins, and a static image dictionary supplies
 * pin graphics.
 */
using CZDragDrop;
using LocalTool.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Controls;
using LocalTool;
using LocalTool.BaseINotify;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Media.Effects;
using System.Windows.Shell;

namespace SaftyRelay8903.Database
{
    /// <summary>
    /// Bindable base for canvas blocks. Derived classes override the virtual hooks: serialization,
    /// pin factories, Function, relationship storage, ValueInit/UIInit, position and SelfCheck.
    /// This class keeps pin wiring, selection styling and position in step.
    /// </summary>
    public class CModuleBase : LocalTool.BaseINotify.CBaseControl
    {

        #region - CModuleBase邻接表关系 -

        /// <summary>
        /// 功能块输出引脚列表(多个引脚可以列出多张表)
        /// </summary>
        public List<CSubOutPin> m_ListOutput = new List<CSubOutPin>();        
        /// <summary>
        /// 功能块输入引脚列表(多个引脚可以列出多张表)
        /// </summary>
        public List<CSubInPin> m_ListInput = new List<CSubInPin>();        
        /// <summary>
        /// 参数列表
        /// </summary>
        public List<Parameter> m_ParameterLsit = new List<Parameter>();

        #endregion

        #region - CModuleBase编辑状态改变颜色用到的值 -

        /// <summary>
        /// Plain gray used for the unwired edit background, unselected borders and unselected
        /// lines.
        /// </summary>
        private Color color_basicFB = (Color)ColorConverter.ConvertFromString("#D4D4D4");
        private Color color_basicLine = (Color)ColorConverter.ConvertFromString("#D4D4D4");
        /// <summary>
        /// The selected colours come from an application resource looked up while the instance is
        /// constructed. Application.Current must resolve that key at that point, because ToString
        /// is called directly on the lookup result before ColorConverter parses it.
        /// </summary>
        private Color color_selectedFB = (Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_Selected_B").ToString());
        private Color color_selectedLine = (Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_Selected_B").ToString());
        /// <summary>
        /// Background used in edit mode once every pin of a non-line block is wired.
        /// </summary>
        private Color color_allConnectedFB = Colors.Yellow;

        /// <summary>
        /// Vertical top-to-bottom gradient put back into FBLinearBackground when a block is
        /// deselected in edit mode. It starts with the same B1/B2 stops as the FBLinearBackground
        /// default.
        /// </summary>
        private LinearGradientBrush brush_basicFB = new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B1").ToString()) ,0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B2").ToString()), 1)
            }
        };

        /// <summary>
        /// Gradient swapped into FBLinearBackground on selection in edit mode. It uses the B3/B4
        /// resources instead of B1/B2.
        /// </summary>
        private LinearGradientBrush brush_selectedFB = new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B3").ToString()),0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B4").ToString()), 1)
            }
        };

        /// <summary>
        /// Zero while idle and 1 while selected, for blocks other than lines and comments. Only
        /// IsSelected writes it, and it raises the change notification there.
        /// </summary>
        public Thickness m_BorderThickness { get; private set; } = new Thickness(0);
        /// <summary>
        /// Setters in this class assign a fresh brush and then freeze it, because a frozen brush
        /// cannot be edited in place afterwards.
        /// </summary>
        public SolidColorBrush FBBackground { get; private set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B2").ToString()));
        public SolidColorBrush LineBackground { get; private set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D4D4D4"));

        public LinearGradientBrush FBLinearBackground { get; private set; } =
        new LinearGradientBrush()
        {
            StartPoint = new System.Windows.Point(0, 0),
            EndPoint = new System.Windows.Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B1").ToString()) ,0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8903_LogicBlock_B2").ToString()), 1)
            }
        };

        /// <summary>
        /// Black until the first selection change in edit, monitor or simulate mode. After that it
        /// holds the selected colour or plain gray.
        /// </summary>
        public SolidColorBrush FBBorder { get; private set; } = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// White normally, and yellow when all pins are wired in edit mode.
        /// </summary>
        public SolidColorBrush FBIcoColor { get; private set; } = Brushes.White;

        #endregion

        public int m_ID;

        /// <summary>
        /// Plain data behind the block; SetContentParam replaces it.
        /// </summary>
        public CParam m_Param;

        public byte m_OutputPortNo;

        public byte m_TypeCode;

        public PointCollection Points;

        public CBezier Bezier = new CBezier();

        #region - CModuleBase计算索引 -

        private byte _indexCalculate = 0;
        /// <summary>
        /// 控制拓扑计算顺序
        /// 默认为0，当前模块输入为其他模块输出时，该索引为所有输入模块的最大索引+1
        /// </summary>
        public byte m_IndexCalculate
        {
            get { return _indexCalculate; }
            set
            {
                _indexCalculate = value;
                this.OnPropertyChanged("m_IndexCalculate");
            }
        }

        #endregion

        #region - GetImage -

        /// <summary>
        /// Shared by all instances and by the pin classes. It stays empty until SetImageDictionary
        /// runs, so GetImage returns null before then.
        /// </summary>
        private static Dictionary<string, DrawingImage> m_DicSvgImageByName = new Dictionary<string, DrawingImage>();

        public static void SetImageDictionary(Dictionary<string, DrawingImage> dicSvgImageByName)
        {
            // Replaces the reference, not the contents, so later changes to the caller's
            // dictionary are visible here.
            m_DicSvgImageByName = dicSvgImageByName;
        }

        public static DrawingImage GetImage(string name)
        {
            DrawingImage image = null;
            // For an unknown name TryGetValue leaves image null, so the method returns null. A
            // null name makes the dictionary throw ArgumentNullException.
            m_DicSvgImageByName.TryGetValue(name, out image);
            return image;
        }

        #endregion

        #region - UCModuleWithName 模块属性数据改变，拓扑内容改变事件 -
        /// <summary>
        /// Module模块在OnApplyTemplate()后，会调用UCModuleWithName的Content.Change()，具体是调用其事件
        /// 因为声明了Content.Change()的事件参数{ get; set; }，所以当模块在OnApplyTemplate()后，可能调用了多次UCModuleWithName的Content.Change()，
        /// 第一次调用Content.Change()时，UCModuleWithName依然为null。
        /// 因此，将模块有关的入参拷贝到 m_Param里，区分控件与参数，
        /// 指标、坐标、什么样对象之类的东西就尽量放到m_Param里，M_Param尽量简单，以便拷贝。
        /// </summary>
        public event EventHandler<EventArgs> OnContentDataChanged;

        /// <summary>
        /// Raises OnContentDataChanged with this block as sender and the given CParam as the event
        /// args. With no subscribers it returns without doing anything.
        /// </summary>
        public void Trigger_OnContenDataChanged(CParam e)
        {
            if (OnContentDataChanged == null)
                return;

            OnContentDataChanged(this, e);
        }

        #endregion

        #region - CModuleBase 功能块数据序列化用到的函数及值 -

        /// <summary>
        /// 获取一组字符串描本CModuleBase与之下所有派生类CModuleBase相关的值，用函数输出
        /// 主要功能用于把数据保存成Json文件
        /// 如果继承自CModuleBase的类有自己特殊的值，那么在该类中重写此方法
        /// </summary>
        /// <returns></returns>
        public virtual List<string> ParamTransToStringArray()
        {
            // The base has nothing to serialize and returns null. Callers must accept a null list
            // from blocks that do not override this.
            return null;
        }
        /// <summary>
        /// 將字符串描述的一組參數，應用於當前功能块
        /// </summary>
        /// <param name="listStrParam"></param>
        public virtual void ParamTransFromStringArray(List<string> listStrParam)
        {   }
        /// <summary>
        /// 将构造的 CParam(M_Param) 里的值改变回控件属性。
        /// </summary>
        /// <param name="cParam"></param>
        public virtual void SetContentParam(CParam cParam)
        {
            // Stores whatever CopyTool.DeepCopy returns for the argument, rather than the argument
            // reference itself.
            this.m_Param = CopyTool.DeepCopy(cParam);
        }

        /// <summary>
        /// 用于加载以下小类
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual CSubInPin NewSubInPin(int index)
        {
            // Virtual factories called by PinInitData. A derived block can return its own pin
            // subclass while the base still fills in value and title.
            return new CSubInPin(this, index);
        }
        public virtual CSubOutPin NewSubOutPin(int index)
        {
            return new CSubOutPin(this, index);
        }

        #endregion

        /// <summary>
        /// Rebuilds the pin lists from the init descriptions in index order, so pin i gets m_index
        /// i. The input list is always cleared first. Pins are created, and the output list
        /// replaced, only when both arguments are non-null; if either is null the block ends with
        /// no inputs and keeps its previous outputs. Each pin's m_Value is the CValue object from
        /// its description, assigned by reference, so pins built from the same CPinInit share one
        /// value.
        /// </summary>
        public void PinInitData(List<CPinInit> listPinsInput, List<CPinInit> listPinsOutput)
        {
            this.m_ListInput = new List<CSubInPin>();

            if (listPinsInput != null && listPinsOutput != null)
            {
                for (int index = 0; index < listPinsInput.Count(); index++)
                {
                    CSubInPin subInPinTemp = NewSubInPin(index);
                    //
                    subInPinTemp.m_Value = listPinsInput[index].cValue;
                    subInPinTemp.m_title = listPinsInput[index].title;
                    //
                    this.m_ListInput.Add(subInPinTemp);
                }

                this.m_ListOutput = new List<CSubOutPin>();

                for (int index = 0; index < listPinsOutput.Count(); index++)
                {
                    CSubOutPin subOutPinTemp = NewSubOutPin(index);
                    //
                    subOutPinTemp.m_Value = listPinsOutput[index].cValue;
                    subOutPinTemp.m_title = listPinsOutput[index].title;
                    //
                    this.m_ListOutput.Add(subOutPinTemp);
                }
            }

        }
        public void ParameterInitData(List<Parameter> ParameterLsit)
        {
            // Copies the entries into a new list. Adding or removing items in the caller's list
            // later does not affect the block, but the Parameter objects themselves are shared.
            m_ParameterLsit = new List<Parameter>();

            foreach (Parameter p in ParameterLsit)
            {
                m_ParameterLsit.Add(p);
            }

        }
        /// <summary>
        /// Hook for derived blocks that receives a time in milliseconds. The base does nothing.
        /// </summary>
        public virtual void Function(int time_ms)
        {   }

        #region - CModuleBase 删除/恢复关系 -

        /// <summary>
        /// 用于删除模块移动时，存储模块与模块之间的连接关系（做回退操作的时候使用）
        /// </summary>
        public virtual List<CModuleBase> DeleteRelationship() { return null; }
        /// <summary>
        /// 用于删除模块移动时，恢复模块与模块之间的连接关系（做回退操作的时候使用）
        /// </summary>
        public virtual List<CModuleBase> RecoverRelationship() { return null; }

        #endregion

        #region - CModuleBase 坐标位置 -

        /// <summary>
        /// 记录当前坐标为最后的坐标位置
        /// </summary>
        public void SaveModuleLastPt()
        {
            // Snapshot of the current Left/Top into m_ModuleLastPt. Call it before a move if the
            // earlier position is needed later.
            m_ModuleLastPt = new Point(Left, Top);
        }

        public virtual void GetPosition(ref double x, ref double y)
        {
            // The base copies Left/Top into the ref arguments; derived blocks may override this to
            // report another point.
            x = Left;
            y = Top;
        }

        public virtual void SetPosition(double x, double y)
        {
            // Assigns Left and then Top. Each setter re-runs SetNetPortPosition, so the pins are
            // recomputed twice.
            Left = x;
            Top = y;
        }

        /// <summary>
        /// 拖动到新坐标，失败时还原原坐标
        /// </summary>
        public bool Drag(double x, double y)
        {
            // Keeps the old coordinates so that any exception from the Left/Top setters, including
            // pin repositioning in SetNetPortPosition, rolls the block back. The rollback goes
            // through the same setters. Example: dragging from (10,20) to (50,60) returns true
            // with Left=50 and Top=60; if setting Top throws, Left returns to 10, Top stays 20,
            // and the call returns false.
            double oldLeft = Left;
            double oldTop = Top;

            try
            {
                Left = x;
                Top = y;
                return true;
            }
            catch
            {
                Left = oldLeft;
                Top = oldTop;
                return false;
            }
        }

        #endregion

        /// <summary>
        /// 主界面的画布的图片
        /// </summary>
        public DrawingImage m_ModuleImage { get; set; }
        /// <summary>
        /// 给类型小幅设置右键菜单时用到的值 -
        /// </summary>
        private string typeName;

        /// <summary>
        /// Each of these string properties raises a change notification on every set, even when the
        /// value is unchanged.
        /// </summary>
        public string m_TypeName
        {
            get { return typeName; }
            set
            {
                typeName = value;
                this.OnPropertyChanged("m_TypeName");
            }
        }

        private string _IcoName;
        /// <summary>
        /// SVG图片名称
        /// </summary>
        public string m_IcoName
        {
            get { return _IcoName; }
            set
            {
                _IcoName = value;
                this.OnPropertyChanged("m_IcoName");
            }
        }

        private string topTitlevalue;
        public string m_TopTitlevalue
        {
            get { return topTitlevalue; }
            set
            {
                topTitlevalue = value;
                this.OnPropertyChanged("m_TopTitlevalue");
            }
        }

        private string bottomTitlevalue;
        public string m_BottomTitlevalue
        {
            get { return bottomTitlevalue; }
            set
            {
                bottomTitlevalue = value;
                this.OnPropertyChanged("m_BottomTitlevalue");
            }
        }

        private string displayName;
        /// <summary>
        /// 界面显示的模块名字(给构造界面的输入框赋值使用)
        /// </summary>
        public string m_DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                this.OnPropertyChanged("m_DisplayName");
            }
        }
        /// <summary>
        /// 所有输入引脚和输出引脚都连接
        /// </summary>
        private bool ifAllConnected;

        /// <summary>
        /// Recomputed by CheckIfConnected. The field always stores the value, but colours and
        /// notifications change only in edit mode. In monitor or simulate mode the new value is
        /// kept silently until the next edit-mode check.
        /// </summary>
        public bool m_bIfAllConnected
        {
            get { return ifAllConnected; }
            set
            {
                ifAllConnected = value;

                switch (this.eStatus)
                {
                    case EnumStatus.eSta_Edit:

                        if (value && !(this is CModuleLine))//这里通过所有引脚的连接状态判断输入引脚和输出引脚是否连接,线是没有引脚的,所以需要过滤掉
                        {
                            // Example: in edit mode, a block whose pins are all wired gets a
                            // yellow background and a yellow icon. A CModuleLine always takes the
                            // gray/white branch.
                            this.FBBackground = new SolidColorBrush(color_allConnectedFB);
                            this.FBIcoColor = Brushes.Yellow;
                        }
                        else
                        {

                            this.FBBackground = new SolidColorBrush(color_basicFB);
                            this.FBIcoColor = Brushes.White;
                        }

                        // Brushes.Yellow and Brushes.White are already frozen, and freezing the
                        // new solid brush makes it unmodifiable. Any later change must therefore
                        // assign a new brush.
                        this.FBIcoColor.Freeze();
                        this.FBBackground.Freeze();

                        OnPropertyChanged("m_bIfAllConnected");
                        OnPropertyChanged("FBBackground");
                        OnPropertyChanged("FBIcoColor");
                        break;
                    default:
                        break;
                }

            }
        }
        /// <summary>
        /// 监视模式下绿色选中线条（该变量为监视模式下用来标记线是否有值的，线的底色必须为灰色，值为true时，线为绿色，表示线上有值，false线为灰色，表示线上无值）
        /// </summary>

        private bool _bValue;
        public bool m_LinBackground
        {
            get { return _bValue; }
            set
            {
                _bValue = value;

                // Works in every eStatus, unlike m_bIfAllConnected. FindResource on this control
                // supplies CZLightGreen for true and CZBlack for false, and it throws if a key
                // cannot be found. The brush is then frozen and both properties are announced.
                if (value)
                {
                    this.FBBackground = this.FindResource("CZLightGreen") as SolidColorBrush;
                }
                else
                {
                    this.FBBackground = this.FindResource("CZBlack") as SolidColorBrush;
                }

                this.FBBackground.Freeze();

                this.OnPropertyChanged("m_LinBackground");
                this.OnPropertyChanged("FBBackground");
            }
        }

        protected EnumStatus _eStatus;
        /// <summary>
        /// 状态
        /// </summary>
        public virtual EnumStatus eStatus
        {
            get { return _eStatus; }
            set
            {
                _eStatus = value;

                // Switching into edit mode re-runs CheckIfConnected so the gray or yellow
                // connection colours come back. The other modes leave colours as they are.
                if (_eStatus == EnumStatus.eSta_Edit)
                {
                    CheckIfConnected();   //编辑模式的时候，要去判断当前模块是否所有的Pin引脚都有连接
                }

                this.OnPropertyChanged("eStatus");
            }
        }

        public virtual void StatusMonitorEnter()
        {
            // Order matters here. eStatus changes before IsSelected is cleared, so the deselection
            // runs the monitor branch of IsSelected and only resets the border. Value text is then
            // shown.
            this.eStatus = EnumStatus.eSta_Monitor;
            this.IsSelected = false;
            ValueTextVisibility = Visibility.Visible;
        }

        public void StatusMonitorExit()
        {
            // Returning to edit mode first re-runs the connection check through eStatus.
            // IsSelected=false then takes the edit branch, restoring the unselected gradient and
            // border and hiding nets on wired pins.
            this.eStatus = EnumStatus.eSta_Edit;
            this.IsSelected = false;
            ValueTextVisibility = Visibility.Hidden;
        }

        public void StatusSimulateEnter()
        {
            // Same sequence as StatusMonitorEnter, but for simulation. Deselection goes through
            // the simulate branch.
            this.eStatus = EnumStatus.eSta_Simulate;
            this.IsSelected = false;
            ValueTextVisibility = Visibility.Visible;
        }

        public void StatusSimulateExit()
        {
            this.eStatus = EnumStatus.eSta_Edit;
            this.IsSelected = false;
            ValueTextVisibility = Visibility.Hidden;
        }
        /// <summary>
        /// 用于编辑模式判断模块是否所有引脚都连线 - 逻辑部分
        /// </summary>
        /// <param name="bIfInputFloat"></param>
        /// <param name="bIfOutputFloat"></param>
        protected virtual void CheckIfConnected(ref bool bIfInputFloat, ref bool bIfOutputFloat)
        {
            // Both flags are reset first, so the result depends only on the current lists. One
            // unconnected pin on a side is enough to set that side's flag. Empty lists leave both
            // flags false, so a block with no pins counts as fully connected. Example: one wired
            // input, one unwired input and one wired output give input-float true and output-float
            // false.
            bIfInputFloat = false;
            bIfOutputFloat = false;

            foreach (CSubInPin cp in m_ListInput)
            {
                if (!cp.IsNetConnected)
                    bIfInputFloat = true;
            }
            foreach (CSubOutPin cp in m_ListOutput)
            {
                if (!cp.IsNetConnected)
                    bIfOutputFloat = true;
            }
        }
        /// <summary>
        /// 用于编辑模式判断模块是否所有引脚都连线 - UI部分
        /// </summary>
        protected virtual void CheckIfConnected()
        {
            // Maps the two flags onto m_bIfAllConnected, which is true only when no input and no
            // output is floating. Its setter then repaints the block in edit mode.
            bool a = false;
            bool b = false;
            CheckIfConnected(ref a, ref b);

            if (a == true || b == true)
                this.m_bIfAllConnected = false;
            else
                this.m_bIfAllConnected = true;
        }

        /// <summary>
        /// 刚创建时初始化图形模块（创建时调用）
        /// 最好创建时和重载U盘数据时都调用这个进行初始化 因为这样UI的数据默认值都有了 （重载也会清除原有数据的）
        /// </summary>
        public void Init()
        {
            // Value defaults are set before UI setup, so UIInit overrides can read them.
            ValueInit();
            UIInit();
        }

        public virtual void ValueInit()
        {   }

        public virtual void UIInit()
        {   }

        #region - CModuleBase 自检内容 -

        /// <summary>
        /// 编辑模式下，点击模块自检时，需要获取自检结果的函数
        /// </summary>
        public virtual void SelfCheck(ref List<CCheckRes> listCheckRes)
        {
            // Adds at most one wiring error for this block and picks the most specific message:
            // both sides floating, inputs only, or outputs only. Each message is joined from the
            // object resource, the display name and a suffix resource. It is then passed to
            // string.Format with no extra arguments.
            bool a = false;
            bool b = false;

            CCheckRes localCheckResult = new CCheckRes();
            //
            this.CheckIfConnected(ref a, ref b);

            // Reached only when both flags are true; the else branches each handle a single
            // floating side.
            if ((b == true) && (a != false))
            {
                localCheckResult.strConsole = string.Format(this.FindResource("object") as string + this.m_DisplayName + this.FindResource("InOutConnectFail")?.ToString());
                localCheckResult.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(localCheckResult);
            }
            else if (a == true)
            {
                localCheckResult.strConsole = string.Format(this.FindResource("object") as string + this.m_DisplayName + this.FindResource("InConnectFail")?.ToString());
                localCheckResult.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(localCheckResult);
            }
            else if (b == true)
            {
                localCheckResult.strConsole = string.Format(this.FindResource("object") as string + this.m_DisplayName + this.FindResource("OutConnectFail")?.ToString());
                localCheckResult.res = CCheckRes.EnumComplierRes.eError;
                listCheckRes.Add(localCheckResult);
            }

            // Second pass, over upstream function blocks. For each of this block's inputs, the
            // feeding module is examined when its own first input is wired. Each of that module's
            // wired inputs is then compared with the type of the value arriving on it.
            for (int i = 0; i < this.m_ListInput.Count; i++)
            {
                CModuleBase cMod = this.m_ListInput[i].GetModuleConnected();

                if (cMod != null && cMod.m_ListInput[0].m_cPinConnected != null)
                {
                    if (cMod is CModuleFunctionBlockControl)//只要是功能块并且输入有值，那么功能块的所有输入类型都必须一致
                    {
                        for (int j = 0; j < cMod.m_ListInput.Count; j++)
                        {
                            CValue value1 = cMod.m_ListInput[j].m_Value;

                            if (cMod.m_ListInput[j].GetModuleConnected() != null)
                            {
                                CValue value2 = new CValue();

                                // If the feeder is a line, the compared value is the first input
                                // of the module that feeds the line's first input. Otherwise it is
                                // the feeder's first output value.
                                if (cMod.m_ListInput[j].GetModuleConnected() is CModuleLine)
                                {
                                    value2 = cMod.m_ListInput[j].GetModuleConnected().m_ListInput[0].GetModuleConnected().m_ListInput[0].m_Value;
                                }
                                else
                                {
                                    value2 = cMod.m_ListInput[j].GetModuleConnected().m_ListOutput[0].m_Value;
                                }

                                // Only the eValueType is compared, not the values. Example: an
                                // eBoolean input fed from an eInt32_t output adds one eError
                                // entry. Its text comes from the DataTypeConflicts format, filled
                                // with that upstream module's display name and the pin title.
                                if (value1.type != value2.type)
                                {
                                    // A new CCheckRes is created for each conflict, so entries
                                    // already added to the list are not overwritten.
                                    localCheckResult = new CCheckRes();
                                    localCheckResult.strConsole = string.Format(this.FindResource("DataTypeConflicts") as string, cMod.displayName, cMod.m_ListInput[j].m_title);
                                    localCheckResult.res = CCheckRes.EnumComplierRes.eError;
                                    listCheckRes.Add(localCheckResult);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 自检结果类型
        /// </summary>
        public class CCheckRes
        {
            /// <summary>
            /// Severity of one self-check entry. The base SelfCheck produces only eError.
            /// </summary>
            public enum EnumComplierRes
            {
                eNormal,
                eWarning,
                eError,
                eIgnore
            };

            /// <summary>
            /// 输出语句
            /// </summary>
            public string strConsole;
            /// <summary>
            /// 自检结果 : 正常，警告，错误，忽略等，具体见枚举定义
            /// </summary>
            public EnumComplierRes res;

        }

        #endregion

        /// <summary>
        /// Doubles as EventArgs, so it can be passed straight to OnContentDataChanged. It also
        /// raises its own property notifications for derived parameter fields.
        /// </summary>
        [Serializable]
        public class CParam : EventArgs, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// 该子类型具有共性的属性放在这里
            /// 不要放控件之类太复杂、StaticResource not defined的东西，IsShapshot时会序列化，STA线程模式会报错
            /// </summary>
            public CParam() { }
        }

        /// <summary>
        /// Holds a pin's runtime value together with its display text. objValue formats according
        /// to type, so type must be set before objValue is assigned.
        /// </summary>
        public class CValue : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #region - CModuleBase 值 -

            private object _objValue;
            /// <summary>
            /// 注意：值传递
            /// </summary>
            public object objValue
            {
                get { return _objValue; }
                set
                {
                    // Example traces: eFloat32_t with 3.14159 gives "3.1"; eBoolean with true
                    // gives "1"; eInt32_t with 7 gives "7"; estring with "False" gives "0";
                    // eUniversal always blanks the text.
                    switch (this.type)
                    {
                        case eValueType.eUniversal:
                            this.ValueText = "";
                            break;
                        case eValueType.eFloat32_t:
                            this.ValueText = Convert.ToDouble(value).ToString("f1");
                            break;
                        case eValueType.eBoolean:
                            this.ValueText = Convert.ToInt32(value).ToString();
                            break;
                        case eValueType.eInt32_t:
                            this.ValueText = Convert.ToInt32(value).ToString();
                            break;
                        case eValueType.estring:
                            if (value.ToString() == "True")
                                this.ValueText = "1";
                            else if (value.ToString() == "False")
                                this.ValueText = "0";
                            else
                                this.ValueText = value.ToString();
                            break;
                    }

                    // The raw object is stored after the text is computed. Only ValueText is
                    // announced, so bindings to objValue itself get no notification.
                    _objValue = value;

                    OnPropertyChanged("ValueText");
                }
            }
            /// <summary>
            /// 值的类型
            /// </summary>
            public enum eValueType
            {
                eUniversal,
                eFloat32_t,
                eBoolean,
                eInt32_t,
                estring
            };
            /// <summary>
            /// 值的类型
            /// </summary>
            public eValueType type = eValueType.eBoolean;

            private String _valueText;
            public String ValueText
            {
                get { return _valueText; }
                set
                {
                    // Text with exactly one dot is cut to at most two decimals: "12.345" becomes
                    // "12.34" and "12.3" stays as it is. Text with no dot, or with several dots,
                    // is stored unchanged. No notification is raised here; objValue raises it
                    // after calling this setter.
                    string[] strAry = value.Split('.');

                    if (strAry.Length == 2)
                    {
                        if (strAry[1].Length > 2)
                        {
                            _valueText = strAry[0] + "." + strAry[1].Substring(0, 2);
                        }
                        else
                        {
                            _valueText = strAry[0] + "." + strAry[1];
                        }
                    }
                    else
                    {
                        _valueText = value;
                    }
                }
            }

            #endregion
        }
        /// <summary>
        /// 编辑模式 —— 单击左键选中控件、双击左键、长按左键
        /// 监视模式 —— 右键点击模块
        /// 仿真模式 —— 双击 —— 弹出悬浮按钮和彩旗
        /// </summary>
        public enum EnumStatus
        {
            /// <summary>
            /// 编辑
            /// </summary>
            eSta_Edit,
            /// <summary>
            /// 监视
            /// </summary>
            eSta_Monitor,
            /// <summary>
            /// 仿真
            /// </summary>
            eSta_Simulate,
        }

        #region - CModuleBase 选中事件 -

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Stores the flag, then restyles the block according to eStatus and the kind of
                // block.
                isSelected = value;

                switch (this.eStatus)
                {
                    // Edit mode selection: a highlighted colour for lines, a visible border for
                    // comments and sensors, or a 1-pixel selected border plus the selected
                    // gradient for other blocks. Every pin's net marker is shown.
                    case EnumStatus.eSta_Edit:

                        if (value)
                        {
                            if (this is CMod_Line)
                            {
                                this.LineBackground = new SolidColorBrush(color_selectedLine);
                            }
                            else if (this is CModuleBase_Comment)
                            {
                                this.borderVisibility = Visibility.Visible;
                            }
                            else if (this is CModuleBase_Sensor)
                            {
                                this.m_BorderThickness = new Thickness(1);
                                this.borderVisibility = Visibility.Visible;
                            }
                            else
                            {
                                this.m_BorderThickness = new Thickness(1);
                                this.FBBorder = new SolidColorBrush(color_selectedFB);
                                this.FBLinearBackground = brush_selectedFB;
                            }

                            foreach (CSubInPin input in m_ListInput)
                            {
                                input.NetVisibility = Visibility.Visible;
                            }

                            foreach (CSubOutPin output in m_ListOutput)
                            {
                                output.NetVisibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (this is CMod_Line)
                            {
                                this.FBBackground = new SolidColorBrush(color_basicLine);
                                this.LineBackground = new SolidColorBrush(color_basicLine);
                            }
                            else if (this is CModuleBase_Comment)
                            {
                                this.borderVisibility = Visibility.Collapsed;
                            }
                            else if (this is CModuleBase_Sensor)
                            {
                                this.borderVisibility = Visibility.Collapsed;
                                this.m_BorderThickness = new Thickness(0);
                            }
                            else
                            {
                                this.m_BorderThickness = new Thickness(0);
                                this.FBBorder = new SolidColorBrush(color_basicFB);
                                this.FBLinearBackground = brush_basicFB;
                            }

                            // On deselection only wired pins hide their net marker. Unwired pins
                            // keep the visibility they had, so an open pin's marker stays shown
                            // after its block is deselected.
                            foreach (CSubInPin input in m_ListInput)
                            {
                                if (input.IsNetConnected)
                                    input.NetVisibility = Visibility.Hidden;
                            }

                            foreach (CSubOutPin output in m_ListOutput)
                            {
                                if (output.IsNetConnected)
                                    output.NetVisibility = Visibility.Hidden;
                            }

                        }

                        break;
                    // Monitor and simulate modes ignore the new value and reset to the unselected
                    // border, so no block looks selected there.
                    case EnumStatus.eSta_Monitor:

                        if (this is CModuleBase_Sensor)
                        {
                            this.borderVisibility = Visibility.Collapsed;
                        }
                        else if (!(this is CMod_Line))
                        {
                            this.m_BorderThickness = new Thickness(0);
                            this.FBBorder = new SolidColorBrush(color_basicFB);
                        }

                        break;
                    case EnumStatus.eSta_Simulate:

                        if (this is CModuleBase_Sensor)
                        {
                            this.borderVisibility = Visibility.Collapsed;
                        }
                        else if (!(this is CMod_Line))
                        {
                            this.m_BorderThickness = new Thickness(0);
                            this.FBBorder = new SolidColorBrush(color_basicFB);
                        }

                        break;
                    default:
                        break;
                }

                // All three brushes are frozen, and every styling property is announced, including
                // ones the chosen branch did not change.
                this.FBBackground.Freeze();
                this.LineBackground.Freeze();
                this.FBBorder.Freeze();

                OnPropertyChanged("m_BorderThickness");
                OnPropertyChanged("borderVisibility");
                OnPropertyChanged("FBLinearBackground");
                OnPropertyChanged("LineBackground");
                OnPropertyChanged("FBBackground");
                OnPropertyChanged("FBBorder");
            }
        }

        /// <summary>
        /// Only IsSelected changes it, and its notification is raised there.
        /// </summary>
        public Visibility borderVisibility { get; private set; }

        #endregion

        private double left;
        /// <summary>
        /// 左边距 (x)
        /// </summary>
        public double Left
        {
            get { return left; }
            set
            {
                // Each move repositions the pins before notifying, so pin coordinates are already
                // current when bindings react to Left or Top.
                left = value;
                SetNetPortPosition();

                this.OnPropertyChanged("Left");
            }
        }

        private double top;
        /// <summary>
        /// 顶边距 (y)
        /// </summary>
        public double Top
        {
            get { return top; }
            set
            {
                top = value;
                SetNetPortPosition();

                this.OnPropertyChanged("Top");
            }
        }

        public System.Windows.Rect GetRect()
        {
            // Uses the control's laid-out ActualWidth and ActualHeight, not the width/height
            // fields that SetNetPortPosition reads. Before layout these sizes are 0.
            return new System.Windows.Rect(Left, Top, this.ActualWidth, this.ActualHeight);
        }

        public RectangleGeometry rectangleGeometry;


        public double height;
        public double width;
        /// <summary>
        /// 内容区距离边界的距离
        /// </summary>
        public double margin;

        /// <summary>
        /// 保存最后的坐标位置方便后续操作使用
        /// </summary>
        public Point m_ModuleLastPt;

        /// <summary>
        /// Pin coordinates are canvas coordinates: the block's Left/Top plus the pin image's offset
        /// inside mainGrid, centred vertically on the image. Executor inputs and sensor outputs use
        /// the height/width fields instead.
        /// </summary>
        public void SetNetPortPosition()
        {
            if (m_ListInput != null)
            {
                for (int i = 0; i < m_ListInput.Count; i++)
                {
                    if (this is CModuleExecutor)
                    {
                        // Every pass of the loop writes pin 0, so an executor block positions only
                        // its first input. Example: with height 60, that pin's Top is Top + 20.
                        m_ListInput[0].Left = this.Left + 6;//执行器引脚前置图片的宽度为14,所以需要计算中间位置
                        m_ListInput[0].Top = this.Top + (this.height - 20) * 0.5;
                    }
                    else
                    {
                        // TranslatePoint gives the image's top-left corner relative to mainGrid.
                        // Example: a block at (100,50) with its image at (0,12) and image height
                        // 16 puts the pin at (100,70).
                        Point p = m_ListInput[i].image.TranslatePoint(new Point(), mainGrid);

                        m_ListInput[i].Left = left + p.X;
                        m_ListInput[i].Top = top + p.Y + m_ListInput[i].image.Height / 2;
                    }
                }
            }

            if (m_ListOutput != null)
            {
                for (int i = 0; i < m_ListOutput.Count; i++)
                {
                    if (this is CModuleBase_Sensor)
                    {
                        // Example: width 90 and height 40 place every output at (Left+80, Top+20),
                        // so all sensor outputs share that point.
                        int sensor_sub = 10;//10为端子图片宽度30的1/3大小
                        double y = height * 0.5;
                        m_ListOutput[i].Left = this.Left + width - sensor_sub;
                        m_ListOutput[i].Top = this.Top + y;
                    }
                    else
                    {
                        Point p = m_ListOutput[i].image.TranslatePoint(new Point(), mainGrid);

                        m_ListOutput[i].Left = left + p.X;
                        m_ListOutput[i].Top = top + p.Y + m_ListOutput[i].image.Height / 2;
                    }
                }
            }
        }

        #region - CModuleBase 模块鼠标事件 -

        public void BaseMouseDown(object sender, MouseButtonEventArgs e)
        {
            //按下时判断是否该控件被选中
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // A left press selects the block first. Then the first input whose net is selected
                // is marked PreConnected and the method returns; otherwise only output 0 is
                // checked.
                this.IsSelected = true;
            }

            foreach (CSubInPin input in m_ListInput)
            {
                if (input.IsNetSelected)
                {
                    input.PreConnected = true;
                    return;
                }
            }

            if (m_ListOutput[0].IsNetSelected)
            {
                m_ListOutput[0].PreConnected = true;
                return;
            }
        }

        public void BaseMouseEnter(object sender, MouseEventArgs e)
        {   }

        public void BaseMouseLeave(object sender, MouseEventArgs e)
        {   }

        public void BaseMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {   }

        public void BaseMouseUp(object sender, MouseButtonEventArgs e)
        {   }

        #endregion

        private System.Windows.Visibility _netImageVisibility;

        /// <summary>
        /// 透明图片可见性
        /// </summary>
        public System.Windows.Visibility NetImageVisibility
        {
            get { return _netImageVisibility; }
            set
            {
                _netImageVisibility = value;
                OnPropertyChanged("NetImageVisibility");
            }
        }

        /// <summary>
        /// Hidden by default. The monitor and simulate enter methods show it, and the exit methods
        /// hide it.
        /// </summary>
        private System.Windows.Visibility _ValueTextVisibility = Visibility.Hidden;
        /// <summary>
        /// 仿真模式下值表格可见性
        /// </summary>
        public System.Windows.Visibility ValueTextVisibility
        {
            get { return _ValueTextVisibility; }
            set
            {
                _ValueTextVisibility = value;
                OnPropertyChanged("ValueTextVisibility");
            }
        }
        /// <summary>
        /// Block-level display text, separate from each pin's CValue.ValueText. Unlike that
        /// property, it stores the text without trimming decimals.
        /// </summary>
        private String _valueText;
        /// <summary>
        /// 值的文本显示（仿真数值显示）
        /// </summary>
        public String ValueText
        {
            get { return _valueText; }
            set
            {
                _valueText = value;
                OnPropertyChanged("ValueText");
            }
        }

        /// <summary>
        /// 编辑模式下画布相关
        /// </summary>
        public Grid mainGrid;

        #region - CModuleBase 功能块包含的引脚 -

        /// <summary>
        /// 输入输出引脚的基类(不建议直接用这个类，而是直接用派生类)
        /// </summary>
        public class CSubPin : LocalTool.BaseINotify.BaseModel
        {

            /// <summary>
            /// Owning block. Connection changes call back into its CheckIfConnected.
            /// </summary>
            public CModuleBase m_Parent;
            /// <summary>
            /// 由父对象赋值后自己的编号（改到父对象了）
            /// </summary>
            public int m_index;

            public string m_title { get; set; }

            private bool isNetConnected;

            /// <summary>
            /// 有没有连线
            /// </summary>
            public bool IsNetConnected {
                get { return isNetConnected; }
                // Plain set with no notification. AddInput/RemoveInput and AddOutput/RemoveOutput
                // keep it in step with the link fields and then refresh the parent.
                set { isNetConnected = value;}
            }

            public CValue m_Value = new CValue();

            /// <summary>
            /// Virtual so subclasses can supply another value; the base returns the stored CValue.
            /// </summary>
            public virtual CValue GetValue(){
                return m_Value;
            }

            private double left;
            public System.Windows.Controls.TextBlock tb_ValueText = new TextBlock();
            public double Left
            {
                get { return left; }
                set
                {
                    left = value;
                    OnPropertyChanged("Left");
                }
            }
            
            private double top;
            public double Top
            {
                get { return top; }
                set
                {
                    top = value;
                    OnPropertyChanged("Top");
                }
            }

            public System.Windows.Controls.Image image = new Image();

            private double width;
            /// <summary>
            /// Width and Height are not announced, unlike Left and Top.
            /// </summary>
            public double Width
            {
                get { return width; }
                set
                {
                    width = value;
                }
            }

            private double height;
            public double Height
            {
                get { return height; }
                set
                {
                    height = value;
                }
            }

            /// <summary>
            /// 编辑模式下网续标识，比如X为0按钮输入时，需要ManHmi模块来绑定控件（增加模块物理地址），不然就无法知道按下按钮，
            /// 那么需要ManHmi模块的Output引脚的Net等于1，需要按钮模块输入引脚的Channel等于0，才可能绑定
            /// </summary>
            public int NetTag { get; set; }

            private bool preConnected;
            /// <summary>
            /// Set by BaseMouseDown when the pin's net is selected at press time. It raises no
            /// change notification.
            /// </summary>
            public bool PreConnected
            {
                get { return preConnected; }
                set
                {
                    preConnected = value;
                }
            }

            private Visibility netVisibility;

            public Visibility NetVisibility
            {
                get { return netVisibility; }
                set
                {
                    netVisibility = value;
                    this.OnPropertyChanged("NetVisibility");
                }
            }

            private System.Windows.Media.ImageSource _netImageSource;
            public System.Windows.Media.ImageSource NetImageSource
            {
                get { return _netImageSource; }
                set
                {
                    _netImageSource = value;
                    this.OnPropertyChanged("NetImageSource");
                }
            }

        }

        /// <summary>
        /// 输入引脚的初始化值
        /// </summary>
        public class CPinInit
        {
            /// <summary>
            /// 引脚数值类
            /// </summary>
            public CValue cValue;
            /// <summary>
            /// 引脚名称/描述
            /// </summary>
            public string title;
        }

        /// <summary>
        /// 输入引脚类
        /// </summary>
        public class CSubInPin : CSubPin
        {
            public CSubOutPin m_cPinConnected; //=null时表示没有连线


            private bool isNetSelected = false;
            /// <summary>
            /// 连线选中
            /// </summary>
            public bool IsNetSelected
            {
                get { return isNetSelected; }
                set
                {
                    // Selecting shows the NetSelected image and a blue shadow; deselecting shows
                    // NetGray with a transparent shadow. The shadow effect is edited in place, so
                    // its property name is announced again for bindings. The images come from the
                    // shared dictionary and are null if it lacks those names.
                    isNetSelected = value;

                    if (value)
                    {
                        NetImageSource = CModuleBase.GetImage("NetSelected");

                        inPortShadow.Color = System.Windows.Media.Color.FromRgb(1, 64, 162);
                    }
                    else
                    {
                        NetImageSource = CModuleBase.GetImage("NetGray");

                        inPortShadow.Color = System.Windows.Media.Colors.Transparent;
                    }

                    OnPropertyChanged("inPortShadow");
                }
            }

            /// <summary>
            /// White shadow until IsNetSelected is first set.
            /// </summary>
            public DropShadowEffect inPortShadow { get; private set; } = new DropShadowEffect()
            {
                Color = System.Windows.Media.Color.FromRgb(255, 255, 255),
                BlurRadius = 10,
                ShadowDepth = 2,
                Direction = 225
            };

            public CSubInPin(CModuleBase parent, int index)
            {
                this.m_Parent = parent;
                this.m_index = index;
            }

            /// <summary>
            /// 输入引脚绑定一个输出引脚
            /// </summary>
            /// <param name="cSubOutPin"></param>
            public int AddInput(CSubOutPin cSubOutPin)
            {
                // An input takes only one source. A second link is refused with a message box and
                // -1, and the first link stays intact. This method does not register the input
                // with the output pin, so callers pair it with AddOutput on the source.
                if (this.m_cPinConnected != null)
                {
                    MessageBox.Show("输入引脚添加失败，该引脚已经被连接");
                    return -1;
                }

                this.m_cPinConnected = cSubOutPin;
                this.IsNetConnected = true;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// 删除输入引脚的绑定连接
            /// </summary>
            public int RemoveInput()
            {
                // Returns 1 even if nothing was connected. The source output's list is not changed
                // here.
                this.m_cPinConnected = null;
                this.IsNetConnected = false;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// 获得输入引脚绑定的模块
            /// </summary>
            public CModuleBase GetModuleConnected()
            {
                // Null means the pin is unwired; otherwise the result is the block that owns the
                // connected output pin.
                if (m_cPinConnected == null)
                {
                    return null;
                }

                return m_cPinConnected.m_Parent;
            }
        }
        /// <summary>
        /// 输出引脚类
        /// </summary>
        public class CSubOutPin : CSubPin
        {
            /// <summary>
            /// 与本输出连接的输入引脚们，一个输出可以连接多个输入
            /// </summary>
            public List<CSubInPin> m_ListPinConnected = new List<CSubInPin>(); //是一个列表，因为一个输出可以连接多个输入

            private bool isNetSelected = false;
            public bool IsNetSelected
            {
                get { return isNetSelected; }
                set
                {
                    // Same styling as the input pin, using the right-facing
                    // NetSelectedRight/NetGrayRight images and the outPortShadow effect.
                    isNetSelected = value;

                    if (value)
                    {
                        NetImageSource = CModuleBase.GetImage("NetSelectedRight");

                        outPortShadow.Color = System.Windows.Media.Color.FromRgb(1, 64, 162);
                    }
                    else
                    {
                        NetImageSource = CModuleBase.GetImage("NetGrayRight");

                        outPortShadow.Color = System.Windows.Media.Colors.Transparent;
                    }

                    OnPropertyChanged("outPortShadow");
                }
            }

            public DropShadowEffect outPortShadow { get; private set; } = new DropShadowEffect()
            {
                Color = System.Windows.Media.Color.FromRgb(255, 255, 255),
                BlurRadius = 10,
                ShadowDepth = 2
            };

            public CSubOutPin(CModuleBase parent, int index)
            {
                this.m_Parent = parent;
                this.m_index = index;
            }
            /// <summary>
            /// 给输出引脚List列表添加一个输入引脚
            /// </summary>
            public int AddOutput(CSubInPin cSubInPinTgt)
            {
                // There is no duplicate check, so adding the same input twice stores two entries.
                // Each call marks the pin connected and refreshes the parent.
                this.m_ListPinConnected.Add(cSubInPinTgt);
                this.IsNetConnected = true;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// 从输出引脚List列表删除一个输入引脚
            /// </summary>
            public int RemoveOutput(CSubInPin cSubInPinTgt)
            {
                // Removes only the first matching entry and returns 1, or returns -1 if the input
                // is absent. The pin stays connected while any target remains. Example: with two
                // targets, removing one keeps IsNetConnected true; removing the second clears it
                // and refreshes the parent.
                for (int i = 0; i < m_ListPinConnected.Count(); i++)
                {
                    if (m_ListPinConnected[i] == cSubInPinTgt)
                    {
                        m_ListPinConnected.RemoveAt(i);

                        if (m_ListPinConnected.Count == 0)
                        {
                            this.IsNetConnected = false;
                            m_Parent.CheckIfConnected();
                        }

                        return 1;
                    }
                }
                return -1;
            }
        }

        #endregion

        /// <summary>
        /// 参数基类
        /// </summary>
        public class Parameter : LocalTool.BaseINotify.BaseModel
        {
            /// <summary>
            /// Validator signature: it receives the proposed text and this parameter, returns
            /// whether the text is legal, and may write an adjusted string into strTrim.
            /// </summary>
            public delegate bool Func_CheckIfLegal(string strNewText, Parameter parameter, ref string strTrim);

            /// <summary>
            /// Assigned per parameter; it is null until something sets it.
            /// </summary>
            public Func_CheckIfLegal FuncCheckIfLegal;

            public string explain;

            private string unit;
            /// <summary>
            /// 参数单位
            /// </summary>
            public string Unit
            {
                get { return unit; }
                set
                {
                    unit = value;
                    OnPropertyChanged("Unit");
                }
            }

            public string initValue;
            /// <summary>
            /// 参数的上限,用str类型是因为输入框得到的值能转换后直接赋值，不需要先判断数据类型
            /// 需要注意的是这里不会负责输入框显示的内容，那是param要负责的
            /// </summary>
            public string UpperLimit;

            public string lastValue = "";//最后一个合法值
            /// <summary>
            /// 参数的下限
            /// </summary>
            public string LowerLimit;
        }
    }
}
