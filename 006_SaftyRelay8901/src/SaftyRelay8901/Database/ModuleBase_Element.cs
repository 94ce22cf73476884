/*
 * Defines the value and pin types a module uses to exchange data. CValue pairs a typed value with
 * a display string that is rebuilt whenever the value is set. CSubInPin and CSubOutPin are the two
 * ends of a link: an input holds at most one source output pin, while an output keeps a list of
 * target inputs. Both call back into their parent module's CheckIfConnected after a change, so its
 * connection state stays current. Pin coordinates, visibility and net images are exposed as
 * notifying properties for the canvas.
 */
using LocalTool.BaseINotify;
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
    public partial class CModuleBase
    {
        #region Value
        /// <summary>
        /// 功能块的数值类
        /// </summary>
        public class CValue : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private object _objValue;
            /// <summary>
            /// 值
            /// </summary>
            public object objValue
            {
                get { return _objValue; }
                set
                {
                    switch (type)
                    {
                        case eValueType.eUniversal:
                            ValueText = "";
                            break;
                        case eValueType.eFloat32_t:
                            ValueText = Convert.ToDouble(value).ToString();
                            break;
                        case eValueType.eBoolean:
                            ValueText = Convert.ToInt32(value).ToString();
                            break;
                        case eValueType.eInt32_t:
                            ValueText = Convert.ToInt32(value).ToString();
                            break;
                    }
                    _objValue = value;
                    OnPropertyChanged("ValueText");
                }
            }
            private string _valueText;
            public string ValueText
            {
                get { return _valueText; }
                // Keeps at most two digits after a single '.', truncating without rounding:
                // "3.14159" becomes "3.14" and "1.999" becomes "1.99", while "2.5" and "7" stay as
                // they are. Text containing more than one '.' is stored unchanged. This setter
                // raises no notification itself; the objValue setter raises it.
                set
                {
                    string[] splitText = value.Split('.');
                    if (splitText.Length == 2)
                    {
                        if (splitText[1].Length > 2)
                            _valueText = splitText[0] + "." + splitText[1].Substring(0, 2);
                        else
                            _valueText = splitText[0] + "." + splitText[1];
                    }
                    else
                        _valueText = value;
                }
            }

            //数据类型共用体自定义的变量
            public eValueType type = eValueType.eBoolean;
            public enum eValueType
            {
                eUniversal = 0,/*泛型，用来两种数据类型间转化*/
                eFloat32_t,     /**<浮点型>*/
                eBoolean,      /**<Bool量型>*/
                eInt32_t,       /**<整形>*/
            }
        }
        #endregion

        #region 引脚
        /// <summary>
        /// Common state of an input or output pin: the owning module, the pin's index in the
        /// owner's list, its current value and the canvas data used to draw its net marker.
        /// </summary>
        public class CSubPin : BaseModel
        {
            public CModuleBase m_Parent;
            /// <summary>
            /// 描述符
            /// </summary>
            public int m_index;
            private bool isNetConnected;
            /// <summary>
            /// A plain flag with no notification. The link methods of the subclasses set and clear
            /// it and then have the parent module recount its connections.
            /// </summary>
            public bool IsNetConnected { get => isNetConnected; set => isNetConnected= value; }
            public string m_title { get; set; }

            public CValue m_Value = new CValue();
            /// <summary>
            /// 值GET函数
            /// </summary>
            /// <returns></returns>
            public virtual CValue GetValue()
            {
                return m_Value;
            }
            #region UI      
            private double left;
            /// <summary>
            /// Left and Top are the pin's canvas coordinates, written by the parent's
            /// SetNetPortPosition. Unlike Width and Height, they raise change notifications.
            /// </summary>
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

            private double width;
            public double Width { get => width; set => width = value; }

            private double height;
            public double Height { get => height; set => height = value; }

            public int NetTag { get; set; }

            private bool preConnected = false;
            /// <summary>
            /// Set by the parent's BaseMouseDown when the module is pressed while this pin's net is
            /// selected.
            /// </summary>
            public bool PreConnected { get => preConnected; set => preConnected = value; }

            private Visibility netVisibility;
            public Visibility NetVisibility
            {
                get => netVisibility;
                set
                {
                    netVisibility = value;
                    OnPropertyChanged("NetVisibility");
                }
            }
            public System.Windows.Controls.TextBlock tb_ValueText = new System.Windows.Controls.TextBlock();

            /// <summary>
            /// The parent's SetNetPortPosition measures this element with TranslatePoint against
            /// mainGrid to place the pin, which requires the two to share a visual tree.
            /// </summary>
            public Image image = new Image();
            private ImageSource _netImageSource;

            public ImageSource NetImageSource
            {
                get => _netImageSource;
                set
                {
                    _netImageSource = value;
                    OnPropertyChanged("NetImageSource");
                }
            }

            #endregion
        }
        #endregion

        #region 输入输出引脚类型
        /// <summary>
        /// The input end of a link, which can have only one source output pin.
        /// </summary>
        public class CSubInPin : CSubPin
        {
            /// <summary>
            /// Each pin gets its own DropShadowEffect, so IsNetSelected recolours only this pin's
            /// shadow.
            /// </summary>
            public DropShadowEffect inPortShadow { get; private set; } = new DropShadowEffect()
            {
                Color = Color.FromRgb(255, 255, 255),
                BlurRadius = 10,
                ShadowDepth = 2,
                Direction = 225,
            };
            public CSubOutPin m_cPinConnected;
            public CSubInPin(CModuleBase parent, int index)
            {
                m_Parent = parent;
                m_index = index;
            }

            /// <summary>
            /// Rejects a second source: it shows a message box and returns -1 without changing
            /// anything. On success it returns 1 and recalculates the parent's connection state.
            /// Only this side of the link is recorded; the source pin's target list is updated by
            /// its own AddOutput.
            /// </summary>
            public int AddInput(CSubOutPin cSubOutPin)
            {
                if (m_cPinConnected != null)
                {
                    MessageBox.Show("输入引脚添加失败，该引脚已经被连接");
                    return -1;
                }
                m_cPinConnected = cSubOutPin;
                IsNetConnected = true;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// Always returns 1, even when no link exists. The source pin's target list is not
            /// touched here.
            /// </summary>
            public int RemoveInput()
            {
                m_cPinConnected = null;
                IsNetConnected = false;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// Returns the module that owns the connected output pin, or null when the pin is
            /// unlinked. SelfCheck uses this to walk upstream.
            /// </summary>
            public CModuleBase GetModuleConnected()
            {
                if (m_cPinConnected == null)
                    return null;
                return m_cPinConnected.m_Parent;
            }


            private bool isNetSelected = false;
            public bool IsNetSelected
            {
                get => isNetSelected;
                // When selected, the pin shows a blue shadow and the NetSelected image; when
                // deselected, the shadow turns transparent and the NetGray image is shown.
                // GetImage returns null for a missing name, which leaves no image.
                set
                {
                    isNetSelected = value;
                    if (value)
                    {
                        inPortShadow.Color = Color.FromRgb(1, 64, 162);
                        NetImageSource = CModuleBase.GetImage("NetSelected");
                    }
                    else
                    {
                        inPortShadow.Color = Colors.Transparent;
                        NetImageSource = CModuleBase.GetImage("NetGray");
                    }
                    OnPropertyChanged("inPortShadow");
                }
            }
        }

        /// <summary>
        /// The output end of a link, which can feed any number of input pins.
        /// </summary>
        public class CSubOutPin : CSubPin
        {
            public DropShadowEffect outPortShadow { get; private set; } = new DropShadowEffect()
            {
                Color = Color.FromRgb(255, 255, 255),
                BlurRadius = 10,
                ShadowDepth = 2,
            };
            public List<CSubInPin> m_ListPinConnected = new List<CSubInPin>();
            public CSubOutPin(CModuleBase parent, int index)
            {
                m_Parent = parent;
                m_index = index;
            }

            /// <summary>
            /// Adds without checking for duplicates, so linking the same input twice stores it
            /// twice and needs two RemoveOutput calls to clear.
            /// </summary>
            public int AddOutput(CSubInPin cSubInPinTgt)
            {
                m_ListPinConnected.Add(cSubInPinTgt);
                IsNetConnected = true;
                m_Parent.CheckIfConnected();
                return 1;
            }
            /// <summary>
            /// Removes only the first matching entry and returns 1, or returns -1 when the pin is
            /// not in the list. IsNetConnected is cleared only when the last target goes: with two
            /// targets, removing one leaves the output connected and skips the parent recount.
            /// </summary>
            public int RemoveOutput(CSubInPin cSubInPinTgt)
            {
                for (int i = 0; i < m_ListPinConnected.Count(); i++)
                {
                    if (m_ListPinConnected[i] == cSubInPinTgt)
                    {
                        m_ListPinConnected.RemoveAt(i);
                        if (m_ListPinConnected.Count == 0)
                        {
                            IsNetConnected = false;
                            m_Parent.CheckIfConnected();
                        }
                        return 1;
                    }
                }
                return -1;
            }
            private bool isNetSelected = false;
            public bool IsNetSelected
            {
                get => isNetSelected;
                // Works like the input pin's selection, but uses the right-facing NetSelectedRight
                // and NetGrayRight images.
                set
                {
                    isNetSelected = value;
                    if (value)
                    {
                        outPortShadow.Color = Color.FromRgb(1, 64, 162);
                        NetImageSource = CModuleBase.GetImage("NetSelectedRight");
                    }
                    else
                    {
                        outPortShadow.Color = Colors.Transparent;
                        NetImageSource = CModuleBase.GetImage("NetGrayRight");
                    }
                    OnPropertyChanged("outPortShadow");
                }
            }
        }
        #endregion

    }
}
