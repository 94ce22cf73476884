/*
 * Provides the operation toolbar. Its zoom buttons act directly on the WorkView passed in, while
 * its Undo and Redo buttons only raise events for an owner to handle. Button enabled states and
 * the zoom readout are wired once in the constructor through WPF bindings, so the shared undo
 * stack and the canvas engine drive them without further code here. The zoom methods are public
 * and do nothing while the WorkView has no Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using SaftyRelay8901.View;
using SaftyRelay8901.UndoRedo;
using SaftyRelay8901.WorkviewOperation;

namespace SaftyRelay8901
{
    /// <summary>
    /// ToolBar_Operate.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ToolBar_Operate : UserControl
    {
        #region 멤버변수
        /// <summary>
        /// WorkView that ZoomOut, ZoomIn and ViewReset act on; it is set once in the constructor.
        /// </summary>
        WorkView m_WorkView;
        // Undo Redo
        CUndoRedoStack m_cUndoRedoStack;

        #endregion 멤버변수 



        #region 열겨형 멤버
        // 델리게이트
        public delegate void EventAfter_Handler();
        #endregion 열겨형 멤버

        #region 이벤트 핸들러
        /// <summary>
        /// Raised by the Undo button, which does not touch the undo stack itself, so the subscriber
        /// decides what Undo does.
        /// </summary>
        public event EventAfter_Handler EventAfter_BtnUndoClick;
        public event EventAfter_Handler EventAfter_BtnRedoClick;
        #endregion 이벤트 핸들러

        //===================================================================================================  
        // 생성자
        public ToolBar_Operate( WorkView workView ,WorkviewOperation.CCanvasEngine cCanvasEngine)
        {
            InitializeComponent();

            // 초기화
            {
                m_WorkView = workView;
                // Undo Redo용
                m_cUndoRedoStack = WorkviewOperation.CCanvasEngine.m_cUndoRedoStack;

                // Binds Undo's IsEnabled to the stack's m_bIsEnabled_Undo flag by name. The button
                // follows later changes only if the stack raises property-change notification for
                // that flag.
                Binding undoIsEnabledBinding = new Binding("m_bIsEnabled_Undo");
                // The source is whatever object the static field holds at construction time. If
                // that field later gets a new stack, this binding keeps pointing at the old one.
                undoIsEnabledBinding.Source = WorkviewOperation.CCanvasEngine.m_cUndoRedoStack;
                btnUndo.SetBinding(IsEnabledProperty, undoIsEnabledBinding);

                Binding redoIsEnabledBinding = new Binding("m_bIsEnabled_Redo");
                redoIsEnabledBinding.Source = WorkviewOperation.CCanvasEngine.m_cUndoRedoStack;
                btnRedo.SetBinding(IsEnabledProperty, redoIsEnabledBinding);

                // 줌인 했을 때 일어나는 바인딩
                Binding zoomRateBinding = new Binding("ZoomRate");
                // The source is the engine instance passed in, not the static stack, so the
                // ZoomRate text shows this engine's zoom value.
                zoomRateBinding.Source = cCanvasEngine;
                ZoomRate.SetBinding(TextBlock.TextProperty, zoomRateBinding);
            }
        }

        //===================================================================================================  
        // 줆 아웃 버튼에 대한 핸들러 
        private void BtnZoomOut_Click(object sender, RoutedEventArgs e)
        {
            ZoomOut();
        }

        //===================================================================================================  
        // 줌 인 버튼에 대한 핸들러
        private void BtnZoomIn_Click(object sender, RoutedEventArgs e)
        {
            ZoomIn();
        }

        //===================================================================================================  
        // 줌 초기화 버튼에 대한 핸들러
        private void BtnViewReset_Click(object sender, RoutedEventArgs e)
        {
            ViewReset();
        }

        //===================================================================================================  
        // Undo 버튼에 대한 핸들러
        private void BtnUndo_Click(object sender, RoutedEventArgs e)
        {
            // Invokes the event directly, so a handler has to be attached before the first click.
            EventAfter_BtnUndoClick();
        }

        //===================================================================================================  
        // Redo 버튼에 대한 핸들러
        private void BtnRedo_Click(object sender, RoutedEventArgs e)
        {
            EventAfter_BtnRedoClick();
        }



        //===================================================================================================
        /// <summary>
        /// WorkView에서 대리자로 가져옴
        /// 버튼 마다 다른 기능을 사용함.
        /// </summary>

        public void ZoomOut()
        {
            // Zooming is skipped while the WorkView has nothing loaded as Content.
            if (m_WorkView.Content != null)
            {
                m_WorkView.ZoomOut();
            }
        }

        //===================================================================================================
        
        public void ZoomIn()
        {
            if (m_WorkView.Content != null)
            {
                m_WorkView.ZoomIn();
            }
        }

        //===================================================================================================
        
        public void ViewReset()
        {
            if (m_WorkView.Content != null)
            {
                m_WorkView.ViewDefault();
            }
        }
    }
}
