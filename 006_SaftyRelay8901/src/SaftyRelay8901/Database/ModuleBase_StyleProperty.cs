/*
 * Holds the visual state of a module: shared net images, block colours and brushes, selection
 * styling, canvas position and pin placement. Colours and gradients are read from application
 * resources when a module is created. The IsSelected setter chooses a look from both eStatus and
 * the concrete module type, then freezes the brushes and notifies every style property. Changing
 * Left or Top calls SetNetPortPosition, which places each pin at its image's position inside
 * mainGrid so the links follow the module.
 */
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace SaftyRelay8901.Database
{
    public partial class CModuleBase
    {
        #region 引用其他容器的图片(软件初始化时获取)
        //获取图片现用的容器
        private static Dictionary<string, DrawingImage> m_DicSvgImageByName = new Dictionary<string, DrawingImage>();
        /// <summary>
        /// Although this is an instance method, it replaces the static dictionary, so the images
        /// change for every module and for static GetImage calls.
        /// </summary>
        public void SetImageDictionary(Dictionary<string, DrawingImage> dicSvgImageByName)
        {
            m_DicSvgImageByName = dicSvgImageByName;
        }
        /// <summary>
        /// Returns null when name is not a key, since TryGetValue leaves res at its default. A null
        /// name makes TryGetValue throw.
        /// </summary>
        public static DrawingImage GetImage(string name)
        {
            DrawingImage res = null;
            m_DicSvgImageByName.TryGetValue(name, out res);
            return res;
        }
        #endregion

        #region 属性 - 模块图标
        private string icoName;
        public string m_IcoName
        {
            get { return icoName; }
            set
            {
                icoName = value;
                OnPropertyChanged("m_IcoName");
            }


        }

        #endregion

        #region 属性 - 功能块背景颜色

        /// <summary>
        /// These initializers run for every module instance. The resource-based ones need
        /// Application.Current and the named resources, because TryFindResource returns null for a
        /// missing key and calling ToString on null throws.
        /// </summary>
        private Color color_basicFB = (Color)ColorConverter.ConvertFromString("#D4D4D4");
        private Color color_basicLine = (Color)ColorConverter.ConvertFromString("#D4D4D4");
        private Color color_selectedFB = (Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_Selected_B").ToString());
        private Color color_selectedLine = (Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_Selected_B").ToString());
        /// <summary>
        /// Used by m_bIfAllConnected as the background of a fully connected block.
        /// </summary>
        private Color color_allConnectedFB = Colors.Yellow;

        public Thickness m_BorderThickness { get; private set; } = new Thickness(0);
        /// <summary>
        /// FBBackground is recoloured by m_bIfAllConnected and m_LinBackground, and by deselection
        /// for CMod_Line. For other blocks, selection changes FBLinearBackground and the border
        /// instead, leaving FBBackground alone.
        /// </summary>
        public SolidColorBrush FBBackground { get; private set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B2").ToString()));
        public SolidColorBrush LineBackground { get; private set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D4D4D4"));

        /// <summary>
        /// IsSelected swaps brush_basicFB and brush_selectedFB into FBLinearBackground. Each
        /// gradient runs from top to bottom, from StartPoint y 0 to EndPoint y 1.
        /// </summary>
        private LinearGradientBrush brush_basicFB = new LinearGradientBrush()
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B1").ToString()),0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B2").ToString()),1)
            }
        };
        private LinearGradientBrush brush_selectedFB = new LinearGradientBrush()
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B3").ToString()),0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B4").ToString()),1)
            }
        };
        /// <summary>
        /// Starts with the same colours as brush_basicFB, but as a separate brush object.
        /// </summary>
        public LinearGradientBrush FBLinearBackground { get; private set; } = new LinearGradientBrush()
        {
            StartPoint = new Point(0, 0),
            EndPoint = new Point(0, 1),
            GradientStops = new GradientStopCollection()
            {
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B1").ToString()),0),
                new GradientStop((Color)ColorConverter.ConvertFromString(Application.Current.TryFindResource("SaftyRelay8901_LogicBlock_B2").ToString()),1)
            }
        };

        public SolidColorBrush FBBorder { get; private set; } = new SolidColorBrush(Colors.Black);
        public SolidColorBrush FBIcoColor { get; private set; } = Brushes.White;

        /// <summary>
        /// Styling depends on eStatus. In edit mode, selecting highlights CMod_Line through
        /// LineBackground, shows the border of comment and sensor modules, and gives other blocks a
        /// 1-unit border in the selected colour plus the selected gradient; every net marker is
        /// shown. Deselecting reverses these changes but hides only the markers of connected pins,
        /// so markers of unconnected pins stay visible.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                switch (eStatus)
                {
                    case EnumStatus.eSta_Edit:
                        if (value)
                        {
                            if (this is CMod_Line)//自定义的LINE线
                            {
                                LineBackground = new SolidColorBrush(color_selectedLine);
                            }
                            else if (this is CModuleBase_Comment)
                            {
                                borderVisibility = Visibility.Visible;
                            }
                            else if (this is CModuleBase_Sensor) 
                            {
                                borderVisibility = Visibility.Visible;
                            }
                            else
                            {
                                m_BorderThickness = new Thickness(1);
                                FBBorder = new SolidColorBrush(color_selectedFB);
                                FBLinearBackground = brush_selectedFB;
                            }
                            foreach (var cInput in m_ListInput)
                            {
                                cInput.NetVisibility = Visibility.Visible;
                            }
                            foreach (var cOutput in m_ListOutput)
                            {
                                cOutput.NetVisibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (this is CMod_Line)//自定义的LINE线
                            {
                                FBBackground = new SolidColorBrush(color_basicLine);
                                LineBackground = new SolidColorBrush(color_basicLine);
                            }
                            else if (this is CModuleBase_Comment)
                            {
                                borderVisibility = Visibility.Collapsed;
                            }
                            else if (this is CModuleBase_Sensor)
                            {
                                borderVisibility = Visibility.Collapsed;
                            }
                            else
                            {
                                m_BorderThickness = new Thickness(0);
                                FBBorder = new SolidColorBrush(color_basicFB);
                                FBLinearBackground = brush_basicFB;
                            }
                            foreach (var cInput in m_ListInput)
                            {
                                if(cInput.IsNetConnected)
                                     cInput.NetVisibility = Visibility.Hidden;
                            }
                            foreach (var cOutput in m_ListOutput)
                            {
                                if (cOutput.IsNetConnected)
                                    cOutput.NetVisibility = Visibility.Hidden;
                            }
                        }
                        break;
                    // Monitor and simulate only remove the selection border; they never apply the
                    // selected look, whatever value is.
                    case EnumStatus.eSta_Monitor:
                        if (this is CModuleBase_Sensor)
                        {
                            borderVisibility = Visibility.Collapsed;
                        }
                        else if(!(this is CMod_Line))
                        {
                            m_BorderThickness = new Thickness(0);
                            FBBorder = new SolidColorBrush(color_basicFB);
                        }
                        break;
                    case EnumStatus.eSta_Simulate:
                        if (this is CModuleBase_Sensor)
                        {
                            borderVisibility = Visibility.Collapsed;
                        }
                        else if(!(this is CMod_Line))
                        {
                            m_BorderThickness = new Thickness(0);
                            FBBorder = new SolidColorBrush(color_basicFB);
                        }
                        break;
                }                   
                // Freezing runs after every branch, so any brush created above is read-only before
                // it is announced. Brushes that are already frozen are unaffected.
                FBBackground.Freeze();
                LineBackground.Freeze();
                FBBorder.Freeze();
                // All six style properties are announced whichever branch ran, so bindings reread
                // them even when they are unchanged.
                OnPropertyChanged("m_BorderThickness");
                OnPropertyChanged("borderVisibility");
                OnPropertyChanged("FBLinearBackground");
                OnPropertyChanged("LineBackground");
                OnPropertyChanged("FBBackground");
                OnPropertyChanged("FBBorder");
            }
        }
        private bool isSelected;

        /// <summary>
        /// Set only by IsSelected, which raises its change notification.
        /// </summary>
        public Visibility borderVisibility { get; private set; }

        #endregion

        #region 属性 - 位置属性
        private double left;
        public double Left
        {
            get { return left; }
            // Each move recomputes the pin positions before notifying, so pin coordinates are
            // already current when listeners react.
            set
            {
                left = value;
                SetNetPortPosition();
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
                SetNetPortPosition();
                OnPropertyChanged("Top");
            }
        }

        public RectangleGeometry rectangleGeometry;
        public double height;
        public double width;
        public double margin;

        /// <summary>
        /// Layout root that SetNetPortPosition measures the pin images against.
        /// </summary>
        public Grid mainGrid;

        /// <summary>
        /// 获取模块矩形
        /// </summary>
        /// <returns>模块矩形</returns>
        public Rect GetRect()
        {
            // Uses the rendered ActualWidth and ActualHeight rather than the width and height
            // fields, so the rectangle has zero size before layout.
            return new Rect(Left, Top, ActualWidth, ActualHeight);
        }

        /// <summary>
        /// Places every pin in canvas coordinates. For ordinary modules, a pin sits at the module's
        /// left and top plus its image's offset within mainGrid, lowered by half the image height
        /// to reach its vertical middle. For example, a module at (100, 50) with an image at (0,
        /// 20) and height 10 puts the pin at (100, 75).
        /// </summary>
        public void SetNetPortPosition()
        {
            if (m_ListInput != null)
            {
                for (int i = 0; i < m_ListInput.Count; i++)
                {
                    // A CModuleOutputPort places only pin 0, at the module's left edge and 15%
                    // down its height (height 40 gives Top + 6). The loop repeats this once per
                    // input.
                    if (this is CModuleOutputPort)
                    {
                        m_ListInput[0].Left = Left;
                        m_ListInput[0].Top = Top + height * 0.15;
                    }
                    else
                    {
                        var cTemp = m_ListInput[i].image.TranslatePoint(new Point(0, 0), mainGrid);
                        m_ListInput[i].Left = (left + cTemp.X);
                        m_ListInput[i].Top = (top + cTemp.Y + m_ListInput[i].image.Height / 2);
                    }
                }
            }
            if (m_ListOutput != null)
            {
                for (int i = 0; i < m_ListOutput.Count; i++)
                {
                    // All of a sensor's outputs go 5 units inside the right edge and 43 below the
                    // top, using the width field; Left 100 with width 60 gives Left 155.
                    if (this is CModuleBase_Sensor)
                    {
                        m_ListOutput[i].Left = Left + width - 5;
                        m_ListOutput[i].Top = Top+ 43;
                    }
                    else
                    {
                        var cTemp = m_ListOutput[i].image.TranslatePoint(new Point(0, 0), mainGrid);
                        
                        m_ListOutput[i].Left = (left + cTemp.X);
                        m_ListOutput[i].Top = (top + cTemp.Y + m_ListOutput[i].image.Height / 2);
                    }
                }
            }
        }
        #endregion

        #region 属性 - 外部动图
        private Visibility _netImageVisibility;

        public Visibility NetImageVisibility
        {
            get => _netImageVisibility;
            set
            {
                _netImageVisibility = value;
                OnPropertyChanged("NetImageVisibility");
            }
        }
        #endregion

        #region 属性 - 装载的参数
        private string _valueText;
        /// <summary>
        /// Unlike CValue.ValueText, this text is stored as given and raises its own notification.
        /// </summary>
        public string ValueText
        {
            get { return _valueText; }
            set
            {
                _valueText = value;
                OnPropertyChanged("ValueText");
            }
        }
        #endregion

        #region 属性 - 浮动动图

        /// <summary>
        /// Hidden by default. The status enter methods show it and the exit methods hide it again.
        /// </summary>
        private Visibility _ValueTextVisibility = Visibility.Hidden;
        public Visibility ValueTextVisibility
        {
            get { return _ValueTextVisibility; }
            set
            {
                _ValueTextVisibility = value;
                OnPropertyChanged("ValueTextVisibility");
            }
        }

        #endregion

        public PointCollection Points;
        public CBezier Bezier = new CBezier();
    }
}
